// Stand-in for the Unity player loop: the one frame-loop entry (Engine.Frame / Engine.Run) that the
// host and the tests call, with Unity's messages, coroutines, scene loading from registered layouts,
// destruction at the end of the frame, Instantiate's deep copy and the fixed physics step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>A frame's time: the game's Application.targetFrameRate, or 30 a second (a phone's default).</summary>
        public static float FrameTime { get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); } }
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> layouts = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<Object>> assetBuilders = new Dictionary<string, Func<Object>>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<Action> pendingLoads = new List<Action>();
        private static readonly List<Action> nextFrame = new List<Action>();
        private static List<GameObject> deferred;
        private static int assetDepth;
        private static float fixedAccumulator;
        internal static readonly List<Scene> loadedScenes = new List<Scene>();
        internal static Scene activeScene, loadingScene;
        internal static readonly Scene DontDestroyScene = new Scene(-1, "DontDestroyOnLoad");
        private static int sceneHandles;
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void RegisterScene(string name, Action build) { layouts[name] = build; }
        public static void RegisterAsset(string name, Func<Object> build) { assetBuilders[name] = build; }
        public static bool HasAsset(string name) { return assetBuilders.ContainsKey(name); }
        public static Object Asset(string name)
        {
            Object o;
            if (assets.TryGetValue(name, out o)) return o;
            Func<Object> build;
            if (!assetBuilders.TryGetValue(name, out build)) return null;
            assetDepth++;
            try { o = build(); } finally { assetDepth--; }
            assets[name] = o;
            return o;
        }
        /// <summary>Builds a prefab: its objects stay out of every scene and are not awoken.</summary>
        public static T Prefab<T>(Func<T> build) where T : Object
        {
            assetDepth++;
            try { return build(); } finally { assetDepth--; }
        }
        public static void Later(Action a) { nextFrame.Add(a); }

        internal static void Register(GameObject go)
        {
            if (assetDepth > 0) { go.isAsset = true; return; }
            go.scene = loadingScene.IsValid() ? loadingScene : activeScene;
            objects.Add(go);
            if (deferred != null) deferred.Add(go);
        }
        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed && !g.isAsset).ToArray(); }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || c.gameObject.isAsset || (deferred != null && deferred.Contains(c.gameObject))) return;
            if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy && !mb.enableCalled) { mb.enableCalled = true; Call(mb, "OnEnable", null); }
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            if (go.isAsset || (deferred != null && deferred.Contains(go))) return;
            bool now = go.activeInHierarchy;
            if (was == now) return;
            var list = new List<MonoBehaviour>();
            CollectBehaviours(go, list);
            foreach (MonoBehaviour mb in list)
            {
                if (now && mb.gameObject.activeInHierarchy) Wake(mb);
                else if (!now && mb.enableCalled)
                {
                    mb.enableCalled = false;
                    foreach (Coroutine c in mb.coroutines) c.stopped = true;
                    Call(mb, "OnDisable", null);
                }
            }
        }
        private static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
        {
            list.AddRange(go.components.OfType<MonoBehaviour>().Where(m => !m.destroyed));
            foreach (Transform t in go.transform.children.ToArray()) CollectBehaviours(t.gameObject, list);
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static MethodInfo Find(Type t, string name)
        {
            MethodInfo m;
            if (methods.TryGetValue((t, name), out m)) return m;
            for (Type k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
            return methods[(t, name)] = m;
        }

        /// <summary>Calls a Unity message by name; an exception is logged, as the player does.</summary>
        public static object Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                // Awake, OnEnable and Start are all run as coroutines when they return an
                // IEnumerator, while Unity runs only Start that way.
                if (r is IEnumerator e && (name == "Start" || name == "OnEnable" || name == "Awake")) mb.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException); return null; }
        }
        public static void Guard(Action a) { try { a(); } catch (Exception ex) { LogException(ex); } }
        internal static void LogException(Exception ex) { Exceptions.Add(ex); Debug.LogException(ex); }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine, startedFrame = Time.frameCount };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            Step(c);
            return c;
        }
        internal static IEnumerator InvokeLater(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (time > 0) yield return new WaitForSeconds(time);
            do
            {
                Call(mb, method, null);
                if (repeat >= 0) yield return new WaitForSeconds(repeat);
            } while (repeat >= 0);
        }
        private static bool Waiting(Coroutine c)
        {
            object w = c.waitingOn;
            if (w == null) return false;
            if (w is WaitForSeconds ws) return Time.time < c.resumeAt;
            if (w is CustomYieldInstruction cy) return cy.keepWaiting;
            if (w is Coroutine other) return !other.done;
            if (w is AsyncOperation op) return !op.isDone;
            return false;
        }
        private static void Step(Coroutine c)
        {
            try
            {
                while (!c.stopped && c.stack.Count > 0)
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext()) { c.stack.Pop(); continue; }
                    object y = top.Current;
                    c.waitingOn = y; c.atEndOfFrame = false;
                    if (y is IEnumerator nested) { c.waitingOn = null; c.stack.Push(nested); continue; }
                    if (y is WaitForSeconds ws) c.resumeAt = Time.time + ws.seconds;
                    else if (y is WaitForEndOfFrame) c.atEndOfFrame = true;
                    return;
                }
            }
            catch (Exception ex) { LogException(ex); c.stopped = true; }
            c.done = true;
        }
        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (GameObject go in SceneObjects())
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    foreach (Coroutine c in mb.coroutines.ToArray())
                    {
                        if (c.done || c.stopped || mb.destroyed || c.atEndOfFrame != endOfFrame || c.startedFrame == Time.frameCount && !endOfFrame) continue;
                        if (!Waiting(c)) Step(c);
                    }
                    mb.coroutines.RemoveAll(c => c.done || c.stopped);
                }
        }

        // ---- frames ----
        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Frame();
        }
        /// <summary>Runs frames until the condition holds or the time runs out; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (float t = 0; t < maxSeconds; t += FrameTime) { if (condition()) return true; Frame(); }
            return condition();
        }

        public static void Frame()
        {
            foreach (Action load in pendingLoads.ToArray()) { pendingLoads.Remove(load); load(); }
            foreach (Action a in nextFrame.ToArray()) { nextFrame.Remove(a); Guard(a); }
            Time.Advance(FrameTime);
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour mb in live)
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled && !mb.destroyed) { mb.started = true; Call(mb, "Start", null); }
            fixedAccumulator += Time.deltaTime;
            // There is no cap on fixed steps per frame, unlike Unity's Time.maximumDeltaTime. At
            // 30 frames a second with fixedDeltaTime 0.02, the first frame's 0.0333 gives one step
            // and leaves 0.0133; the second frame brings it to 0.0467, which gives two steps.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "FixedUpdate", null);
                Physics.Simulate(Time.fixedDeltaTime);
            }
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "Update", null);
            Web.Pump();
            RunCoroutines(false);
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "LateUpdate", null);
            RunCoroutines(true);
            // OnGUI runs once a frame here; Unity may call it several times a frame, once for each
            // GUI event such as layout and repaint.
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "OnGUI", null);
            Input.EndFrame();
            ProcessDestroys();
        }
        private static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects()) if (go.activeInHierarchy) list.AddRange(go.components.OfType<MonoBehaviour>().Where(m => !m.destroyed));
            return list;
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object o, float t) { pendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
        private static void ProcessDestroys()
        {
            foreach (var p in pendingDestroy.ToArray())
                if (p.Value <= Time.time) { pendingDestroy.Remove(p); if (p.Key) DestroyNow(p.Key); }
            objects.RemoveAll(g => g.destroyed);
        }
        internal static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                go.transform.destroyed = true;
                go.destroyed = true;
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb)
                {
                    foreach (Coroutine co in mb.coroutines) co.stopped = true;
                    if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable", null); }
                    if (mb.awoken) Call(mb, "OnDestroy", null);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, bool setPose = false, Vector3 pos = default(Vector3), Quaternion rot = default(Quaternion))
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null) { Object copy = original.CloneRaw(); copy.name = original.name + "(Clone)"; return copy; }
            var map = new Dictionary<object, object>();
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (object v in map.Values) if (v is Component c) RemapFields(c, map);
            var created = map.Values.OfType<GameObject>().ToList();
            bool outerDeferred = deferred != null;
            if (!outerDeferred) deferred = new List<GameObject>();
            foreach (GameObject g in created) Register(g);
            if (parent != null) root.transform.SetParent(parent, worldStays);
            if (setPose) { root.transform.position = pos; root.transform.rotation = rot; }
            if (!outerDeferred) { List<GameObject> list = deferred; deferred = null; if (assetDepth == 0) WakeAll(list); }
            return original is Component ? (Object)map[original] : root;
        }
        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false);
            go.components.Clear();
            go.activeSelfValue = src.activeSelfValue; go.tag = src.tag; go.layer = src.layer;
            map[src] = go;
            foreach (Component c in src.components)
            {
                Component copy = (Component)c.CloneRaw();
                copy.gameObjectValue = go;
                if (copy is MonoBehaviour mb) { mb.coroutines = new List<Coroutine>(); mb.awoken = mb.started = mb.enableCalled = false; }
                if (copy is Transform t) { t.children = new List<Transform>(); t.parentValue = null; }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.parentValue = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static FieldInfo[] Fields(Type t)
        {
            FieldInfo[] f;
            if (fieldCache.TryGetValue(t, out f)) return f;
            var list = new List<FieldInfo>();
            for (Type k = t; k != null && k != typeof(Component) && k != typeof(Behaviour) && k != typeof(MonoBehaviour) && k != typeof(Transform) && k != typeof(object); k = k.BaseType)
                list.AddRange(k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[t] = list.ToArray();
        }
        /// <summary>
        /// Every instance field below the Unity base classes is remapped, serialized or not, and
        /// delegates whose target was copied are rebound to the copy, whereas Unity's Instantiate
        /// carries over only serialized fields.
        /// </summary>
        private static void RemapFields(object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object v = f.GetValue(target);
                if (v == null || f.IsInitOnly && !(v is IList)) continue;
                object r = Remap(v, map, 0);
                if (!ReferenceEquals(r, v) && !f.IsInitOnly) f.SetValue(target, r);
            }
        }
        private static object Remap(object v, Dictionary<object, object> map, int depth)
        {
            object m;
            if (v is Object) return map.TryGetValue(v, out m) ? m : v;
            if (v is Delegate d) return d.Target != null && map.TryGetValue(d.Target, out m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : v;
            // Plain objects nested more than three levels deep are returned as they are, so
            // references to copied objects further down still point at the originals.
            if (v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || depth > 3) return v;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) { object e = copy.GetValue(i); if (e != null) copy.SetValue(Remap(e, map, depth + 1), i); }
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) copy.Add(e == null ? null : Remap(e, map, depth + 1));
                return copy;
            }
            if (!v.GetType().IsValueType && v.GetType().IsSerializable && !(v is Delegate) && v.GetType().Namespace?.StartsWith("System") != true)
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                foreach (FieldInfo f in Fields(copy.GetType()))
                {
                    object e = f.GetValue(copy);
                    if (e != null && !f.IsInitOnly) f.SetValue(copy, Remap(e, map, depth + 1));
                }
                return copy;
            }
            return v;
        }
        private static void WakeAll(List<GameObject> list)
        {
            var mbs = new List<MonoBehaviour>();
            foreach (GameObject g in list) if (!g.destroyed && g.activeInHierarchy) mbs.AddRange(g.components.OfType<MonoBehaviour>());
            foreach (MonoBehaviour mb in mbs) if (!mb.destroyed && mb.gameObject.activeInHierarchy && !mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
            foreach (MonoBehaviour mb in mbs) if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb.enableCalled) { mb.enableCalled = true; Call(mb, "OnEnable", null); }
        }

        // ---- scenes ----
        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            if (!layouts.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            var op = new AsyncOperation();
            // The whole load happens at the start of the next Frame, and allowSceneActivation is
            // never read, so a load cannot be held back by setting it false as Unity allows.
            pendingLoads.Add(() => { LoadNow(name, mode); op.isDone = true; op.progress = 1f; op.RaiseCompleted(); });
            return op;
        }
        public static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (Scene s in loadedScenes.ToArray()) UnloadNow(s);
            var scene = new Scene(++sceneHandles, name);
            loadedScenes.Add(scene);
            if (mode == LoadSceneMode.Single || !activeScene.IsValid()) activeScene = scene;
            loadingScene = scene;
            deferred = new List<GameObject>();
            try { layouts[name](); }
            finally { loadingScene = default(Scene); }
            List<GameObject> built = deferred; deferred = null;
            WakeAll(built);
            SceneManager.RaiseLoaded(scene, mode);
        }
        internal static void UnloadNow(Scene s)
        {
            foreach (GameObject go in objects.Where(g => g.scene == s && g.transform.parentValue == null && !g.destroyed).ToArray()) DestroyNow(go);
            objects.RemoveAll(g => g.destroyed);
            loadedScenes.Remove(s);
            if (activeScene == s) activeScene = loadedScenes.FirstOrDefault();
            SceneManager.RaiseUnloaded(s);
        }

        /// <summary>Forgets every object, scene and time, for a new run in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) go.destroyed = true;
            objects.Clear(); assets.Clear(); pendingDestroy.Clear(); pendingLoads.Clear(); nextFrame.Clear(); loadedScenes.Clear(); Exceptions.Clear();
            activeScene = default(Scene); deferred = null; fixedAccumulator = 0;
            Time.Reset();
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal bool atEndOfFrame, done, stopped, isInvoke;
        internal int startedFrame;
        internal string method;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Waiting does not check this type, so a coroutine that yields it resumes in the next frame's
    /// Update pass rather than after the next FixedUpdate as in Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        private readonly float until;
        public WaitForSecondsRealtime(float t) { waitTime = t; until = Time.realtimeSinceStartup + t; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> p) { predicate = p; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> p) { predicate = p; }
        public override bool keepWaiting { get { return predicate(); } }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void RaiseCompleted() { if (completed != null) completed(this); }
    }
}
