// Stand-in for UnityEngine.AndroidJavaClass / AndroidJavaObject (Unity engine API), written for this port: calls go
// to C# stand-ins of the Java classes, found by [JavaClass("java.class.Name")]; an AndroidJavaObject wraps a plain
// C# object and reaches its methods and fields by reflection. Unknown classes and methods do nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Stand-in only (no Unity counterpart): marks the C# class that plays a Java class.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        public string Name { get; }
        public JavaClassAttribute(string name) { Name = name; }
    }

    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
        static readonly HashSet<string> reported = new HashSet<string>();

        internal readonly string className;
        internal readonly Type type;
        internal readonly object target;

        public AndroidJavaObject(string className, params object[] args) : this(className, true)
        {
            if (type == null) return;
            // A throwing constructor is logged here, where Unity would throw. It leaves target
            // null, so instance calls return default.
            try { target = Activator.CreateInstance(type, Unwrap(args)); }
            catch (Exception e) { Engine.Report(e.InnerException ?? e); }
        }

        protected AndroidJavaObject(string className, bool lookUp)
        {
            this.className = className;
            type = Find(className);
        }

        internal AndroidJavaObject(object target)
        {
            this.target = target;
            type = target.GetType();
            className = type.FullName;
        }

        static Type Find(string className)
        {
            if (classes.TryGetValue(className, out var t)) return t;
            t = Engine.AllTypes().FirstOrDefault(x => x.GetCustomAttribute<JavaClassAttribute>()?.Name == className);
            // Unity throws for a Java class it cannot find. Here the type stays null and every
            // call returns default.
            if (t == null) Once("[warning] AndroidJavaClass: no stand-in for Java class " + className + "; its calls do nothing");
            return classes[className] = t;
        }

        static void Once(string text)
        {
            if (reported.Add(text)) Host.Log?.Invoke(text);
        }

        public void Call(string methodName, params object[] args) { Run(target, methodName, args, false); }
        public T Call<T>(string methodName, params object[] args) { return As<T>(Run(target, methodName, args, false)); }
        public void CallStatic(string methodName, params object[] args) { Run(null, methodName, args, true); }
        public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Run(null, methodName, args, true)); }
        public T Get<T>(string fieldName) { return As<T>(Read(target, fieldName, false)); }
        public T GetStatic<T>(string fieldName) { return As<T>(Read(null, fieldName, true)); }
        public void Set<T>(string fieldName, T value) { Write(target, fieldName, value, false); }
        public void SetStatic<T>(string fieldName, T value) { Write(null, fieldName, value, true); }

        /// <summary>
        /// Empty here; Unity's Dispose releases the Java reference.
        /// </summary>
        public void Dispose() { }

        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;

        object Run(object on, string methodName, object[] args, bool isStatic)
        {
            if (type == null || (!isStatic && on == null)) return null;
            args = Unwrap(args ?? new object[0]);
            // Matches by name and argument count only, where Unity resolves a JNI signature from
            // the argument types. A miss logs once and returns default instead of throwing.
            var m = type.GetMethods(Any | (isStatic ? BindingFlags.Static : BindingFlags.Instance))
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null)
            {
                Once("[warning] AndroidJavaObject: " + className + " has no method " + methodName + " with " + args.Length + " arguments");
                return null;
            }
            var ps = m.GetParameters();
            var converted = args.Select((a, i) => Engine.ConvertArg(a, ps[i].ParameterType)).ToArray();
            return Engine.Invoke(m, on, converted);
        }

        object Read(object on, string name, bool isStatic)
        {
            if (type == null || (!isStatic && on == null)) return null;
            var flags = Any | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            var f = type.GetField(name, flags);
            if (f != null) return f.GetValue(on);
            var p = type.GetProperty(name, flags);
            if (p != null) return p.GetValue(on);
            Once("[warning] AndroidJavaObject: " + className + " has no field " + name);
            return null;
        }

        void Write(object on, string name, object value, bool isStatic)
        {
            if (type == null || (!isStatic && on == null)) return;
            var flags = Any | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            var f = type.GetField(name, flags);
            if (f != null) { f.SetValue(on, Engine.ConvertArg(Unwrap(new[] { value })[0], f.FieldType)); return; }
            var p = type.GetProperty(name, flags);
            if (p != null) p.SetValue(on, Engine.ConvertArg(Unwrap(new[] { value })[0], p.PropertyType));
        }

        static object[] Unwrap(object[] args)
        {
            return args.Select(a => a is AndroidJavaObject j ? j.target : a).ToArray();
        }

        static T As<T>(object r)
        {
            if (r == null) return default(T);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(r as AndroidJavaObject ?? new AndroidJavaObject(r));
            var c = r is T ? r : Engine.ConvertArg(r, typeof(T));
            return c is T t ? t : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
