// Stand-in for UnityEngine.GameObject (Unity engine API), written for this port: active state, tags, components,
// lookups among the live objects and SendMessage by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfField = true;
        internal bool isAsset;     // a prefab or Resources asset: outside the scene, never gets messages
        internal string sceneName; // for root objects: the scene they belong to

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            nameField = name;
            isAsset = Engine.assetMode > 0;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            if (!isAsset)
            {
                sceneName = Engine.activeScene;
                Engine.objects.Add(this);
            }
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && !isAsset && activeSelfField && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }  // Unity's old name
        public Scene scene => new Scene(tr.root.go.sceneName);

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        public bool CompareTag(string t) { return tag == t; }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) UseRectTransform();
                return tr;
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.Name + " to '" + nameField + "'");
                return null;
            }
            // Of RequireComponent, only a RectTransform requirement has any effect here, by
            // swapping the Transform. Unity also adds every other component type that a
            // RequireComponent attribute names, and this stub does not.
            if (WantsRect(type) && !(tr is RectTransform)) UseRectTransform();
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (Exception e)
            {
                Engine.Report(e.InnerException ?? e);
                return null;
            }
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb && !isAsset)
            {
                Engine.behaviours.Add(mb);
                if (Engine.suspend == 0 && activeInHierarchy) Engine.Wake(mb);
            }
            return c;
        }

        // UI types live on RectTransforms (Unity swaps the Transform when one is added).
        internal static bool WantsRect(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.Namespace == "UnityEngine.UI" || t.FullName == "UnityEngine.Canvas" || t.FullName == "UnityEngine.CanvasGroup") return true;
            foreach (var a in type.GetCustomAttributes(true))
            {
                if (a.GetType().Name != "RequireComponent" && a.GetType().Name != "RequireComponentAttribute") continue;
                foreach (var f in a.GetType().GetFields())
                    if (f.GetValue(a) as Type == typeof(RectTransform)) return true;
                foreach (var p in a.GetType().GetProperties())
                    if (p.PropertyType == typeof(Type) && p.GetValue(a) as Type == typeof(RectTransform)) return true;
            }
            return false;
        }

        internal void UseRectTransform()
        {
            var old = tr;
            var rt = new RectTransform();
            rt.go = this;
            rt.lp = old.lp; rt.lr = old.lr; rt.ls = old.ls;
            rt.parentT = old.parentT;
            rt.children = old.children;
            foreach (var c in rt.children) c.parentT = rt;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            components[components.IndexOf(old)] = rt;
            tr = rt;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = new List<T>();
            Gather(this, includeInactive, all, true);
            return all.Count > 0 ? all[0] : default(T);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var all = new List<Component>();
            Gather(this, includeInactive, all, false);
            return all.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var all = new List<T>();
            Gather(this, includeInactive, all, false);
            return all.ToArray();
        }

        static void Gather<T>(GameObject g, bool includeInactive, List<T> into, bool firstOnly)
        {
            if (!includeInactive && !g.activeInHierarchy && !g.isAsset) return;
            foreach (var c in g.components)
            {
                if (c is T t) { into.Add(t); if (firstOnly) return; }
            }
            foreach (var ch in g.tr.children)
            {
                Gather(ch.go, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        public T GetComponentInParent<T>()
        {
            // The walk does not look at active state, so it can return a component on an inactive
            // object or ancestor. Unity's overload without includeInactive returns only components
            // on active objects.
            for (var t = tr; t != null; t = t.parentT)
            {
                var c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            var all = new List<T>();
            // This collects from inactive objects as well, while Unity's GetComponentsInParent
            // without includeInactive leaves them out.
            for (var t = tr; t != null; t = t.parentT) all.AddRange(t.go.GetComponents<T>());
            return all.ToArray();
        }

        // ---- lookups among the live, active objects ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var g in Engine.objects.ToArray())
            {
                if (!g.activeInHierarchy || g.nameField != parts[parts.Length - 1]) continue;
                var t = g.tr;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parentT;
                    ok = t != null && t.go.nameField == parts[i];
                }
                if (ok && (!rooted || t.parentT == null)) return g;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined simply matches nothing here, giving an empty array, and
            // null from FindWithTag. Unity throws for an undefined tag.
            return Engine.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { Send(methodName, value, value != null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, value != null, options); }

        public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options); }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (var g in GetComponentsInChildren<Transform>().Select(t => t.go))
                any |= g.Send(methodName, value, value != null, SendMessageOptions.DontRequireReceiver);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // Calls methodName (public or private, 0 or 1 parameter) on every MonoBehaviour of this object.
        internal bool Send(string methodName, object value, bool hasArg, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    any |= Engine.CallWithArg(mb, methodName, value, hasArg);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            return any;
        }
    }
}
