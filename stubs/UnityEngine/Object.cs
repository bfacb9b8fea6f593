// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour and the serialization attributes). Nothing is drawn; the
// objects, their components and Unity's messages run as the engine runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;
        public virtual string name { get { return _name; } set { _name = value; } }
        public HideFlags hideFlags { get; set; }
        internal Object CloneRaw() { return (Object)MemberwiseClone(); }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && !this); }
        /// <summary>
        /// Instance IDs here are runtime hash codes, which two live objects can share, unlike
        /// Unity's instance IDs, which are unique among loaded objects.
        /// </summary>
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public int GetInstanceID() { return GetHashCode(); }
        /// <summary>
        /// The type appears by its short name here, while Unity's ToString gives the full name with
        /// its namespace, so log text differs.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object o) { Destroy(o, 0f); }
        public static void Destroy(Object o, float t) { if (o) Engine.ScheduleDestroy(o, t); }
        public static void DestroyImmediate(Object o) { if (o) Engine.DestroyNow(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o is Component c ? c.gameObject : o as GameObject;
            if (go) go.transform.root.gameObject.scene = Engine.DontDestroyScene;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type t) { return FindObjectsOfType(t).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type t)
        {
            var all = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (t.IsInstanceOfType(go)) all.Add(go);
                foreach (Component c in go.components) if (t.IsInstanceOfType(c)) all.Add(c);
            }
            return all.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Clone(original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)Engine.Clone(original, parent, false, true, position, rotation);
            return copy;
        }
        public static Object Instantiate(Object original) { return Engine.Clone(original, null, false); }
    }

    [Flags] public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal SceneManagement.Scene scene;
        internal bool isAsset;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] types) : this(name, true) { foreach (Type t in types) AddComponent(t); }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            AddComponentRaw(new Transform());
            if (register) Engine.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public SceneManagement.Scene sceneOf { get { return scene; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy { get { return activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            Engine.ActivationChanged(this, was);
        }

        internal Component AddComponentRaw(Component c)
        {
            c.gameObjectValue = this;
            c.name = name;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            // A UI object's RectTransform takes the place of its Transform, as in Unity.
            if (t == typeof(RectTransform) && !(transform is RectTransform))
            {
                Transform old = transform;
                var rect = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale, parentValue = old.parentValue, children = old.children, gameObjectValue = this, name = name };
                if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rect;
                foreach (Transform child in old.children) child.parentValue = rect;
                components[0] = rect;
            }
            if (t == typeof(RectTransform)) return transform;
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(t, true);
            AddComponentRaw(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t) { return components.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && !o)) return c;
            }
            return default(T);
        }
        /// <summary>
        /// A tag that is not defined simply compares false in this stub, unlike Unity, which
        /// reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string method) { SendMessage(method, null); }
        public void SendMessage(string method, object value)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb) Engine.Call(mb, method, value);
        }
        public void BroadcastMessage(string method) { foreach (var mb in GetComponentsInChildren<MonoBehaviour>()) Engine.Call(mb, method, null); }

        /// <summary>
        /// The name must match whole here, so a path with slashes finds nothing, unlike Unity,
        /// where GameObject.Find follows such a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) { return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name); }
        public static GameObject FindWithTag(string tag) { return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;
        public GameObject gameObject { get { return gameObjectValue; } }
        public Transform transform { get { return gameObjectValue.transform; } }
        public override string name { get { return gameObjectValue != null ? gameObjectValue.name : base.name; } set { if (gameObjectValue != null) gameObjectValue.name = value; else base.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
        public Component GetComponent(string t) { return gameObject.GetComponent(t); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
        public void SendMessage(string method) { gameObject.SendMessage(method); }
        public void SendMessage(string method, object value) { gameObject.SendMessage(method, value); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy && mb.awoken)
                    Engine.Call(mb, value ? "OnEnable" : "OnDisable", null);
            }
        }
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
            return Engine.StartCoroutine(this, routine);
        }
        public Coroutine StartCoroutine(string method) { return StartCoroutine((IEnumerator)Engine.Call(this, method, null)); }
        public void StopCoroutine(Coroutine c) { if (c != null) c.stopped = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines) if (c.root == routine) c.stopped = true; }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines) c.stopped = true; }
        public void Invoke(string method, float time) { InvokeRepeating(method, time, -1); }
        public void InvokeRepeating(string method, float time, float repeat)
        {
            Coroutine c = StartCoroutine(Engine.InvokeLater(this, method, Mathf.Max(time, 0.0001f), repeat));
            if (c != null) { c.isInvoke = true; c.method = method; }
        }
        public void CancelInvoke() { foreach (Coroutine c in coroutines) if (c.isInvoke) c.stopped = true; }
        public void CancelInvoke(string method) { foreach (Coroutine c in coroutines) if (c.isInvoke && c.method == method) c.stopped = true; }
        public bool IsInvoking(string method) { return coroutines.Any(c => c.isInvoke && c.method == method && !c.stopped && !c.done); }
        public static void print(object message) { Debug.Log(message); }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
    /// <summary>
    /// These inspector attributes drop their arguments in this stub, while Unity keeps them in
    /// public fields such as header, min, max and tooltip.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
        public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
