// Stand-in for UnityEngine.AndroidJavaClass / AndroidJavaObject: each Java class name is served by a
// C# stand-in registered for it (stubs/Android), called by method name; an unknown class or method is
// an error naming it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaException : Exception { public AndroidJavaException(string m) : base(m) { } }

    public class AndroidJavaObject : IDisposable
    {
        private static readonly Dictionary<string, object> classes = new Dictionary<string, object>();
        static AndroidJavaObject() { global::Android.AndroidDevice.RegisterAll(); }
        /// <summary>Registers the C# object that serves a Java class's static members.</summary>
        public static void Register(string javaClass, object statics) { classes[javaClass] = statics; }

        internal object target;
        internal string className;
        protected AndroidJavaObject() { }
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (className == "java.lang.String") { target = args.Length > 0 ? args[0] : ""; return; }
            object statics = Statics(className);
            MethodInfo ctor = statics.GetType().GetMethod("New");
            target = ctor != null ? ctor.Invoke(statics, Unwrap(args)) : statics;
        }
        internal AndroidJavaObject(object target) { this.target = target; className = target.GetType().Name; }

        internal static object Statics(string className)
        {
            object o;
            if (!classes.TryGetValue(className, out o)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            return o;
        }
        private static object[] Unwrap(object[] args) { return args.Select(a => a is AndroidJavaObject j ? j.target : a).ToArray(); }
        internal static object Invoke(object on, string method, object[] args)
        {
            if (on is string s && method == "toString") return s;
            object[] plain = Unwrap(args);
            // The method is found by name and argument count only, not by argument types, unlike a
            // JNI call, whose signature comes from the argument types.
            MethodInfo m = on.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == plain.Length);
            if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + method + "' in " + on.GetType().Name);
            try { return m.Invoke(on, plain); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }
        internal static T Convert<T>(object r)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return r == null ? default(T) : (T)(object)new AndroidJavaObject(r);
            if (r == null) return default(T);
            return (T)System.Convert.ChangeType(r, typeof(T));
        }
        public void Call(string method, params object[] args) { Invoke(target, method, args); }
        public T Call<T>(string method, params object[] args) { return Convert<T>(Invoke(target, method, args)); }
        public T Get<T>(string field) { return Convert<T>(target.GetType().GetProperty(field).GetValue(target)); }
        public void Set<T>(string field, T v) { target.GetType().GetProperty(field).SetValue(target, v); }
        public virtual void CallStatic(string method, params object[] args) { Invoke(Statics(className), method, args); }
        public virtual T CallStatic<T>(string method, params object[] args) { return Convert<T>(Invoke(Statics(className), method, args)); }
        public T GetStatic<T>(string field)
        {
            object s = Statics(className);
            PropertyInfo p = s.GetType().GetProperty(field);
            if (p == null) throw new AndroidJavaException("java.lang.NoSuchFieldError: " + field + " in " + className);
            return Convert<T>(p.GetValue(s));
        }
        /// <summary>
        /// Empty, so nothing is released; Unity's Dispose frees the Java reference held for the
        /// object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { this.className = className; target = Statics(className); }
    }
}
