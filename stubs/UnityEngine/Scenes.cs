// Stand-in for UnityEngine.SceneManagement: a scene loads by running the layout the host registered
// for its name; Single unloads the others (objects kept by DontDestroyOnLoad stay).
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;
        private readonly string _name;
        internal Scene(int handle, string name) { this.handle = handle; _name = name; }
        public string name { get { return _name; } }
        /// <summary>
        /// Gives the load handle, unlike Unity, where buildIndex is the scene's place in the build
        /// settings.
        /// </summary>
        public int buildIndex { get { return handle; } }
        public bool isLoaded { get { return Engine.loadedScenes.Contains(this); } }
        public bool IsValid() { return handle != 0; }
        public GameObject[] GetRootGameObjects() { Scene s = this; return Engine.SceneObjects().Where(g => g.scene == s && g.transform.parent == null).ToArray(); }
        public bool Equals(Scene o) { return handle == o.handle; }
        public override bool Equals(object o) { return o is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static int sceneCount { get { return Engine.loadedScenes.Count; } }
        public static Scene GetActiveScene() { return Engine.activeScene; }
        public static Scene GetSceneAt(int i) { return Engine.loadedScenes[i]; }
        public static Scene GetSceneByName(string n) { return Engine.loadedScenes.FirstOrDefault(s => s.name == n); }
        /// <summary>
        /// Always returns true and raises no activeSceneChanged, unlike Unity, which refuses a
        /// scene that is not loaded and raises that event.
        /// </summary>
        public static bool SetActiveScene(Scene s) { Engine.activeScene = s; return true; }
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) { Engine.QueueLoad(name, mode); }
        public static AsyncOperation LoadSceneAsync(string name) { return Engine.QueueLoad(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) { return Engine.QueueLoad(name, mode); }
        public static AsyncOperation UnloadSceneAsync(string name) { return UnloadSceneAsync(GetSceneByName(name)); }
        public static AsyncOperation UnloadSceneAsync(Scene s)
        {
            var op = new AsyncOperation();
            Engine.Later(() => { if (s.isLoaded) Engine.UnloadNow(s); op.isDone = true; op.progress = 1; });
            return op;
        }
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) { Time.levelLoadTime = Time.time; if (sceneLoaded != null) sceneLoaded(s, m); }
        internal static void RaiseUnloaded(Scene s) { if (sceneUnloaded != null) sceneUnloaded(s); }
        /// <summary>Drops every subscriber, for a new run in the same process.</summary>
        public static void ResetEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);

    [Serializable]
    public class UnityEvent
    {
        private System.Collections.Generic.List<UnityAction> listeners = new System.Collections.Generic.List<UnityAction>();
        public void AddListener(UnityAction a) { listeners.Add(a); }
        public void RemoveListener(UnityAction a) { listeners.Remove(a); }
        public void RemoveAllListeners() { listeners.Clear(); }
        /// <summary>
        /// Counts listeners added at run time, unlike Unity, which counts only persistent listeners
        /// set in the editor.
        /// </summary>
        public int GetPersistentEventCount() { return listeners.Count; }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }
    [Serializable]
    public class UnityEvent<T0>
    {
        private System.Collections.Generic.List<UnityAction<T0>> listeners = new System.Collections.Generic.List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
        public void RemoveListener(UnityAction<T0> a) { listeners.Remove(a); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 v) { foreach (UnityAction<T0> a in listeners.ToArray()) a(v); }
    }
}
