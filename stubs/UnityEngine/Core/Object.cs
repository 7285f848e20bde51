// Stand-in for UnityEngine.Object (Unity engine API), written for this port: names, ids, destroy at the frame's
// end, Instantiate as a deep copy of the object tree, and Unity's "a destroyed object equals null".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string nameField = "";
        internal int id;
        internal bool destroyed;
        internal bool dying;

        public Object()
        {
            id = ++Engine.nextId;
        }

        public string name
        {
            get { return this is Component c && c.go != null ? c.go.nameField : nameField; }
            set { if (this is Component c && c.go != null) c.go.nameField = value; else nameField = value; }
        }

        /// <summary>
        /// Ids come from one increasing counter shared by every object, clones included, unlike
        /// Unity, where objects created at run time get negative ids.
        /// </summary>
        public int GetInstanceID() { return id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode() { return id; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed;
            bool bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        // ---- destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0) Engine.delayedDestroy.Add(new KeyValuePair<double, Object>(Time.timeD + t, obj));
            else if (!Engine.pendingDestroy.Contains(obj)) Engine.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go == null || go.isAsset) return;
            // This moves the root of any object's hierarchy to the kept scene; Unity acts only on
            // root objects or their components and, for a child, just logs a warning.
            go.tr.root.gameObject.sceneName = Engine.DontDestroyScene;
        }

        // ---- find ----
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        // ---- instantiate ----
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, true, position, rotation);
        }

        // Copies the whole GameObject tree of original: every object and component is field-copied, and
        // references that point inside the copied tree are pointed at the copies (also in lists and arrays).
        static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                // An object outside a GameObject gets a shallow field copy, so lists and other
                // reference fields stay shared with the original, unlike Unity, whose Instantiate
                // copies through serialization and gives the clone its own serialized data.
                var copy = (Object)original.MemberwiseClone();
                copy.id = ++Engine.nextId;
                copy.nameField = original.nameField + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var gos = new List<GameObject>();
            Collect(srcGo, gos);
            foreach (var g in gos)
            {
                map[g] = g.MemberwiseClone();
                foreach (var c in g.components) map[c] = c.MemberwiseClone();
            }
            foreach (var o in map.Values.ToList()) Remap(o, map, 0);

            var root = (GameObject)map[srcGo];
            foreach (var g in gos)
            {
                var n = (GameObject)map[g];
                n.id = ++Engine.nextId;
                n.isAsset = false;
                n.sceneName = Engine.activeScene;
                Engine.objects.Add(n);
                foreach (var c in n.components)
                {
                    c.id = ++Engine.nextId;
                    if (c is MonoBehaviour mb)
                    {
                        mb.awakened = mb.started = mb.enabledState = false;
                        Engine.behaviours.Add(mb);
                    }
                }
            }
            root.nameField = srcGo.nameField + "(Clone)";
            var srcT = srcGo.tr;
            var t = root.tr;
            t.parentT = null;
            if (parent == null && !setPose)
            {
                t.localPosition = srcT.position;
                t.localRotation = srcT.rotation;
                t.localScale = srcT.lossyScale;
            }
            if (parent != null) t.SetParent(parent, worldStays);
            if (setPose)
            {
                t.position = pos;
                t.rotation = rot;
            }
            Engine.Activate(root);
            return original is Component ? (Object)map[original] : root;
        }

        static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var c in g.tr.children) Collect(c.gameObject, into);
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] AllFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[type] = list.ToArray();
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static void Remap(object target, Dictionary<object, object> map, int depth)
        {
            foreach (var f in AllFields(target.GetType()))
            {
                var v = f.GetValue(target);
                if (v == null) continue;
                var nv = MapValue(v, map, depth);
                if (!ReferenceEquals(nv, v)) f.SetValue(target, nv);
            }
        }

        static object MapValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
            var t = v.GetType();
            if (v is string || v is Delegate || t.IsValueType) return v;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                if (!t.GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++)
                        if (copy.GetValue(i) != null) copy.SetValue(MapValue(copy.GetValue(i), map, depth), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) list.Add(e == null ? null : MapValue(e, map, depth));
                return list;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
                return Activator.CreateInstance(t, v);
            if (v is Events.UnityEventBase ev)  // listeners added at run time are not copied, persistent calls are
            {
                var copy = (Events.UnityEventBase)Activator.CreateInstance(t);
                foreach (var call in ev.persistent)
                    copy.persistent.Add(new KeyValuePair<Object, MethodInfo>((Object)MapValue(call.Key, map, depth), call.Value));
                return copy;
            }
            // Nested serializable classes are copied to three levels only, and deeper ones stay
            // shared with the original, while Unity's serializer goes to a depth of ten.
            if (depth < 3 && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true)
            {
                var copy = memberwise.Invoke(v, null);
                Remap(copy, map, depth + 1);
                return copy;
            }
            return v;
        }
    }
}
