// Stand-in for Unity's scenes and prefabs (no Unity API counterpart), written for this port: reads layouts.txt
// (see shared DESIGN.md), builds scene objects and prefab assets from it, and fills the serialized fields that
// Unity would fill from the scene or prefab with blank objects, before Awake.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    internal static class Layouts
    {
        /// <summary>
        /// Nested Serializable objects, and blank children made for fields, stop at this depth
        /// here, while Unity's serializer goes ten levels deep.
        /// </summary>
        const int MaxDepth = 3;

        class Line
        {
            public string key, path;
            public string[] comps;
        }

        static readonly List<Line> lines = new List<Line>();
        static readonly List<string> keys = new List<string>();
        static readonly Dictionary<string, int> lengths = new Dictionary<string, int>();
        static readonly Dictionary<string, string> links = new Dictionary<string, string>();
        static readonly Dictionary<string, string[]> fieldComps = new Dictionary<string, string[]>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly HashSet<string> building = new HashSet<string>();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static void Clear() { prefabs.Clear(); }

        public static void Read(string file)
        {
            lines.Clear(); keys.Clear(); lengths.Clear(); links.Clear(); fieldComps.Clear(); prefabs.Clear();
            if (!File.Exists(file))
            {
                Debug.LogWarning("layouts.txt not found: " + file);
                return;
            }
            int n = 0;
            foreach (var raw in File.ReadAllLines(file))
            {
                n++;
                var l = raw.Trim();
                if (l.Length == 0 || l.StartsWith("#")) continue;
                int sep = l.IndexOf(" / ", StringComparison.Ordinal);
                if (sep > 0)
                {
                    string key = l.Substring(0, sep).Trim(), rest = l.Substring(sep + 3).Trim();
                    int colon = rest.IndexOf(':');
                    lines.Add(new Line
                    {
                        key = key,
                        path = (colon >= 0 ? rest.Substring(0, colon) : rest).Trim().Trim('/'),
                        comps = colon >= 0 ? Split(rest.Substring(colon + 1)) : new string[0]
                    });
                    if (!keys.Contains(key)) keys.Add(key);
                    continue;
                }
                int eq = l.IndexOf('='), co = l.IndexOf(':');
                if (eq > 0 && (co < 0 || eq < co))
                {
                    string k = l.Substring(0, eq).Trim(), v = l.Substring(eq + 1).Trim();
                    if (int.TryParse(v, out int len)) lengths[k] = len;
                    else links[k] = v;
                }
                else if (co > 0) fieldComps[l.Substring(0, co).Trim()] = Split(l.Substring(co + 1));
                else Debug.LogError("layouts.txt line " + n + " not understood: " + raw);
            }
        }

        static string[] Split(string s)
        {
            return s.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
        }

        // Lines for a scene or prefab: its own, else those of the first '*' pattern that matches.
        static List<Line> For(string name)
        {
            var own = lines.Where(l => l.key == name).ToList();
            if (own.Count > 0) return own;
            // The most specific pattern (the longest) serves the scene, e.g. Level91* before Level*.
            foreach (var k in keys.Where(k => k.Contains("*")).OrderByDescending(k => k.Length))
                if (Regex.IsMatch(name, "^" + Regex.Escape(k).Replace("\\*", ".*") + "$"))
                    return lines.Where(l => l.key == k).ToList();
            return own;
        }

        public static int SceneIndex(string name)
        {
            return keys.Where(k => !k.Contains("/") && !k.Contains("*")).ToList().IndexOf(name);
        }

        public static List<GameObject> BuildScene(string name)
        {
            var ls = For(name);
            if (ls.Count == 0) Debug.LogWarning("layouts.txt: no objects for scene " + name);
            Engine.suspend++;
            try { return Build(ls); }
            finally { Engine.suspend--; }
        }

        // The prefab asset at a Resources path (built once), or null when layouts.txt has none.
        public static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out var p) && p != null) return p;
            var ls = For(path);
            if (ls.Count == 0) return null;
            if (!building.Add(path))
            {
                Debug.LogError("layouts.txt: prefab " + path + " refers to itself");
                return null;
            }
            Engine.assetMode++;
            Engine.suspend++;
            try
            {
                var roots = Build(ls);
                if (roots.Count > 1) Debug.LogWarning("layouts.txt: prefab " + path + " has more than one root; the first is used");
                p = roots[0];
            }
            finally { Engine.assetMode--; Engine.suspend--; building.Remove(path); }
            return prefabs[path] = p;
        }

        static List<GameObject> Build(List<Line> ls)
        {
            var made = new Dictionary<string, GameObject>();
            var roots = new List<GameObject>();
            var comps = new List<Component>();
            var assignments = new List<KeyValuePair<GameObject, string>>();
            foreach (var l in ls)
            {
                GameObject go = null;
                string sofar = null;
                foreach (var part in l.path.Split('/'))
                {
                    sofar = sofar == null ? part : sofar + "/" + part;
                    if (!made.TryGetValue(sofar, out var next))
                    {
                        next = NewChild(go, part);
                        if (go == null) roots.Add(next);
                        made[sofar] = next;
                    }
                    go = next;
                }
                foreach (var cn in l.comps)
                {
                    if (cn == "inactive")
                    {
                        go.activeSelfField = false;  // saved inactive in the scene or prefab
                        continue;
                    }
                    if (cn.StartsWith("tag="))
                    {
                        go.tag = cn.Substring(4);
                        continue;
                    }
                    if (cn.Contains("="))
                    {
                        assignments.Add(new KeyValuePair<GameObject, string>(go, cn));
                        continue;
                    }
                    var t = FindType(cn);
                    if (t == null)
                    {
                        Debug.LogError("layouts.txt: unknown component " + cn + " on " + l.key + " / " + l.path);
                        continue;
                    }
                    var c = go.AddComponent(t);
                    if (c != null && !(c is Transform)) comps.Add(c);
                }
            }
            // Fields link to what the same scene or prefab holds, as its references in Unity would.
            var outer = built;
            built = roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(x => x.gameObject).ToList();
            try
            {
                foreach (var a in assignments) Assign(a.Key, a.Value);
                foreach (var c in comps) FillFields(c, c.go, 0);
            }
            finally { built = outer; }
            return roots;
        }

        // "field=value" on an object's line, what the inspector gives a field of one of its components: the object of
        // the scene or prefab of that name, the numbers of a Vector2, or for an event the method of that name (on an
        // object of the scene or prefab) that it calls
        static void Assign(GameObject go, string assignment)
        {
            int eq = assignment.IndexOf('=');
            string field = assignment.Substring(0, eq).Trim(), value = assignment.Substring(eq + 1).Trim();
            foreach (var c in go.components)
            {
                var f = Object.AllFields(c.GetType()).FirstOrDefault(x => x.Name == field);
                if (f == null) continue;
                if (f.GetValue(c) is Events.UnityEventBase e)
                {
                    var args = e.GetType().GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
                    var target = built.SelectMany(g => g.components).FirstOrDefault(x => x.GetType().GetMethod(value, args) != null);
                    if (target == null) break;
                    e.persistent.Add(new KeyValuePair<Object, MethodInfo>(target, target.GetType().GetMethod(value, args)));
                }
                else if (f.FieldType == typeof(Vector2))
                {
                    var n = value.Split(' ').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    f.SetValue(c, new Vector2(n[0], n[1]));
                }
                else f.SetValue(c, Existing(f.FieldType, value));
                return;
            }
            Debug.LogError("layouts.txt: " + assignment + " on " + go.name + " not understood");
        }

        static GameObject NewChild(GameObject parent, string name)
        {
            var g = new GameObject(name);
            if (parent != null)
            {
                if (parent.tr is RectTransform) g.UseRectTransform();
                g.tr.SetParent(parent.tr, false);
            }
            return g;
        }

        public static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out var t)) return t;
            var all = Engine.AllTypes().Where(x => typeof(Component).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition).ToList();
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name);
            return typeCache[name] = t;
        }

        // ---- serialized fields ----
        static bool Has(MemberInfo m, string attribute)
        {
            return m.CustomAttributes.Any(a => a.AttributeType.Name == attribute || a.AttributeType.Name == attribute + "Attribute");
        }

        // Fields Unity serializes: public or [SerializeField], not static/const/readonly/[NonSerialized]/[HideInInspector],
        // declared on the class or its bases up to MonoBehaviour.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !Engine.IsCoreType(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || Has(f, "SerializeField")) && !Has(f, "HideInInspector"))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool Lookup<T>(Dictionary<string, T> d, Type type, string field, out T value)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                string n = t.Name;
                int tick = n.IndexOf('`');
                if (tick > 0) n = n.Substring(0, tick);
                if (d.TryGetValue(n + "." + field, out value)) return true;
            }
            value = default(T);
            return false;
        }

        static List<GameObject> built = new List<GameObject>();

        // An object that layouts.txt gave the scene or prefab being built (not a blank made for a field): by the
        // field's name, or the only one carrying the component.
        static object Existing(Type t, string name)
        {
            var all = built;
            var named = all.FirstOrDefault(g => string.Equals(g.name, name, StringComparison.OrdinalIgnoreCase));
            if (t == typeof(GameObject)) return named;
            if (typeof(Transform).IsAssignableFrom(t)) return named?.GetComponent(t);
            if (named != null && named.GetComponent(t) != null) return named.GetComponent(t);
            var carriers = all.Select(g => g.GetComponent(t)).Where(c => c != null).ToList();
            return carriers.Count == 1 ? carriers[0] : null;
        }

        static void FillFields(object target, GameObject owner, int depth)
        {
            // Engine components (the stand-in's own) keep their fields empty unless layouts.txt names them.
            bool engine = target.GetType().Assembly == typeof(Layouts).Assembly;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                if (engine && !Lookup(fieldComps, target.GetType(), f.Name, out _) && !Lookup(lengths, target.GetType(), f.Name, out _)
                    && !Lookup(links, target.GetType(), f.Name, out _)) continue;
                var v = Value(f.FieldType, f.Name, target.GetType(), owner, depth);
                if (v != null) f.SetValue(target, v);
            }
        }

        static object Value(Type t, string name, Type holder, GameObject owner, int depth)
        {
            if (t == typeof(string)) return "";
            Lookup(fieldComps, holder, name, out var extras);
            if (Lookup(links, holder, name, out var link) && typeof(Object).IsAssignableFrom(t))
            {
                var asset = Resources.Load(link, t);
                if (asset == null) Debug.LogError("layouts.txt: " + holder.Name + "." + name + " = " + link + ": not found");
                return asset;
            }
            bool counted = Lookup(lengths, holder, name, out int n);
            bool isList = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
            // "<Type>.<field> = 0": what the scene or prefab holds, else left empty (no blank), as in a prefab.
            if (counted && n == 0 && !t.IsArray && !isList) return typeof(Object).IsAssignableFrom(t) ? Existing(t, name) : null;
            if (t.IsArray)
            {
                var et = t.GetElementType();
                var a = Array.CreateInstance(et, n);
                for (int i = 0; i < n; i++)
                {
                    var e = Element(et, name + i, owner, extras, depth);
                    if (e != null) a.SetValue(e, i);
                }
                return a;
            }
            if (isList)
            {
                var et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                for (int i = 0; i < n; i++)
                    list.Add(Element(et, name + i, owner, extras, depth) ?? (et.IsValueType ? Activator.CreateInstance(et) : null));
                return list;
            }
            return Element(t, name, owner, extras, depth);
        }

        static object Element(Type t, string name, GameObject owner, string[] extras, int depth)
        {
            if (t == typeof(string)) return "";
            if (typeof(Object).IsAssignableFrom(t)) return Blank(t, name, owner, extras, depth);
            if (t.IsClass && !t.IsAbstract && Engine.IsEvent(t)) return Activator.CreateInstance(t);
            if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true
                && t.GetConstructor(Type.EmptyTypes) != null && depth < MaxDepth)
            {
                var o = Activator.CreateInstance(t);
                FillFields(o, owner, depth + 1);
                return o;
            }
            return null;
        }

        // A blank child named after the field carrying the field's component (and the extras layouts.txt names),
        // or a blank asset for asset types.
        static object Blank(Type t, string name, GameObject owner, string[] extras, int depth)
        {
            bool isGo = t == typeof(GameObject), isComp = typeof(Component).IsAssignableFrom(t);
            if (!isGo && !isComp) return Resources.Blank(t, name);
            var existing = extras == null ? Existing(t, name) : null;
            if (existing != null) return existing;
            if (depth >= MaxDepth) return null;
            bool isTransform = typeof(Transform).IsAssignableFrom(t);
            bool canAdd = isComp && !isTransform && !t.IsAbstract && !Engine.IsCoreType(t);
            if (isComp && !isTransform && !canAdd && extras == null) return null;
            var child = NewChild(owner, name);
            if (t == typeof(RectTransform)) child.AddComponent<RectTransform>();
            var added = new List<Component>();
            if (canAdd) added.Add(child.AddComponent(t));
            foreach (var e in extras ?? new string[0])
            {
                var et = FindType(e);
                if (et == null) Debug.LogError("layouts.txt: unknown component " + e + " for field " + name);
                else if (!child.components.Any(c => c.GetType() == et)) added.Add(child.AddComponent(et));
            }
            foreach (var c in added.Where(c => c != null && !(c is Transform))) FillFields(c, child, depth + 1);
            if (isGo) return child;
            if (isTransform) return child.tr;
            return added.FirstOrDefault(c => c != null && t.IsInstanceOfType(c)) ?? child.GetComponent(t);
        }
    }
}
