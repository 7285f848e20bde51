// Stand-in for UnityEngine (Unity engine API), written for this port: the engine's internal bookkeeping
// (live objects, lifecycle messages, the frame loop, coroutines, invokes, destroys, scene loads). No Unity counterpart.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>
        /// Every frame advances by this fixed step, whatever the wall-clock time; Unity measures
        /// deltaTime from real elapsed time.
        /// </summary>
        public const float Step = 1f / 60f;
        public const string DontDestroyScene = "DontDestroyOnLoad";

        public static readonly List<GameObject> objects = new List<GameObject>();        // live scene objects, creation order
        public static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); // live scene behaviours, creation order
        public static readonly List<Coroutine> coroutines = new List<Coroutine>();
        public static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        public static readonly List<Object> pendingDestroy = new List<Object>();
        public static readonly List<KeyValuePair<double, Object>> delayedDestroy = new List<KeyValuePair<double, Object>>();
        public static readonly List<KeyValuePair<int, Action>> scheduled = new List<KeyValuePair<int, Action>>();
        public static string activeScene = "";
        public static string pendingScene;
        public static int suspend;    // > 0: lifecycle messages held back (building a layout)
        public static int assetMode;  // > 0: new GameObjects are assets (prefabs), outside the scene
        public static bool inFrame;
        public static int nextId;

        public class InvokeEntry
        {
            public MonoBehaviour owner; public string method; public double due; public float rate; public bool repeat;
        }

        // ---- reflection helpers ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        public static bool IsCoreType(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }

        // A message method declared on the type or its bases (public or private), taking argc parameters (-1: 0 or 1).
        public static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methodCache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (argc < 0 ? n <= 1 : n == argc) { found = m; break; }
                }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        public static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (Exception e) { Report(e); }
            return null;
        }

        // Calls a lifecycle message if the behaviour declares it; exceptions are logged, as Unity does.
        public static object Call(Object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            return m == null ? null : Invoke(m, target, args);
        }

        // Calls name on a behaviour with 0 or 1 parameter, passing arg when it takes one. False: no such method.
        public static bool CallWithArg(object target, string name, object arg, bool hasArg)
        {
            var m = (hasArg ? FindMethod(target.GetType(), name, 1) : null) ?? FindMethod(target.GetType(), name, 0) ?? FindMethod(target.GetType(), name, 1);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? new object[0] : new[] { ConvertArg(arg, ps[0].ParameterType) };
            Invoke(m, target, args);
            return true;
        }

        public static object ConvertArg(object arg, Type to)
        {
            if (arg == null) return to.IsValueType ? Activator.CreateInstance(to) : null;
            if (to.IsInstanceOfType(arg)) return arg;
            try
            {
                if (to.IsEnum) return arg is string s ? Enum.Parse(to, s, true) : Enum.ToObject(to, arg);
                if (arg is IConvertible) return Convert.ChangeType(arg, to, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception) { }
            return arg;
        }

        public static void Report(Exception e)
        {
            string frame = (e.StackTrace ?? "").Split('\n')[0].Trim();
            if (frame.StartsWith("at ")) frame = frame.Substring(3);
            // Only the top stack frame is kept in the message; Unity logs the whole stack trace.
            Debug.LogError(e.GetType().Name + ": " + e.Message + (frame.Length > 0 ? " at " + frame : ""));
        }

        // Reads a field or property by name (used for stand-in UI types without a compile-time dependency).
        public static object ReadMember(object target, string name)
        {
            var t = target.GetType();
            var p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(target);
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return f?.GetValue(target);
        }

        // UnityEvent and its subclasses (also ones nested in other namespaces, like Button.ButtonClickedEvent).
        public static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.Namespace == "UnityEngine.Events") return true;
            return false;
        }

        public static bool IsA(object o, string fullName)
        {
            for (var t = o?.GetType(); t != null; t = t.BaseType)
                if (t.FullName == fullName) return true;
            return false;
        }

        // Every type of the loaded assemblies that use the stand-ins (loading the ones beside us once, since a
        // test may boot before touching a game type).
        static bool loadedBeside;
        public static IEnumerable<Type> AllTypes()
        {
            if (!loadedBeside)
            {
                loadedBeside = true;
                var names = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
                foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try
                    {
                        var an = AssemblyName.GetAssemblyName(file);
                        if (!names.Contains(an.Name)) Assembly.Load(an);
                    }
                    catch (Exception) { }
                }
            }
            var mine = typeof(Engine).Assembly;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != mine && !a.GetReferencedAssemblies().Any(n => n.Name == mine.GetName().Name)) continue;
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types) yield return t;
            }
        }

        // ---- lifecycle ----
        public static void Activate(GameObject go)
        {
            if (suspend > 0 || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
                if (!go.activeInHierarchy) return;
            }
            foreach (var t in go.tr.children.ToArray()) Activate(t.gameObject);
        }

        // Awake once; OnEnable when enabled and active.
        public static void Wake(MonoBehaviour mb)
        {
            if (!mb.awakened) { mb.awakened = true; Call(mb, "Awake"); }
            if (mb.enabledField && !mb.enabledState && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enabledState = true;
                Call(mb, "OnEnable");
            }
        }

        public static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) Disable(mb, true);
            foreach (var t in go.tr.children.ToArray()) Deactivate(t.gameObject);
        }

        public static void Disable(MonoBehaviour mb, bool stopCoroutines)
        {
            if (stopCoroutines) StopCoroutines(mb, null, null);
            if (mb.enabledState) { mb.enabledState = false; Call(mb, "OnDisable"); }
        }

        public static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed || o.dying) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                if (go.destroyed || go.dying) return;
                var p = go.tr.parentT;
                if (p != null) p.children.Remove(go.tr);
                Kill(go);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                c.dying = true;
                if (c is MonoBehaviour mb) End(mb);
                c.destroyed = true;
                c.go?.components.Remove(c);
            }
            else o.destroyed = true;
        }

        // OnDisable, OnDestroy (only after Awake, as in Unity); drops its coroutines and invokes.
        static void End(MonoBehaviour mb)
        {
            Disable(mb, true);
            invokes.RemoveAll(i => i.owner == mb);
            if (mb.awakened) Call(mb, "OnDestroy");
            StopCoroutines(mb, null, null);
        }

        static void Kill(GameObject go)
        {
            go.dying = true;
            foreach (var c in go.components.ToArray())
            {
                c.dying = true;
                if (c is MonoBehaviour mb) End(mb);
            }
            foreach (var t in go.tr.children.ToArray()) Kill(t.gameObject);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- coroutines ----
        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var co = new Coroutine { owner = owner, root = routine, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        public static void StopCoroutines(MonoBehaviour owner, string method, object which)
        {
            foreach (var co in coroutines)
            {
                if (co.owner != owner || co.done) continue;
                if (method != null && co.method != method) continue;
                if (which != null && !ReferenceEquals(which, co) && !ReferenceEquals(which, co.root)) continue;
                co.done = true;
            }
        }

        // Runs the coroutine until its next wait.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner.destroyed) { co.done = true; return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator inner) { co.stack.Push(inner); continue; }  // nested routine, CustomYieldInstruction
                co.wait = y;
                co.readyFrame = inFrame ? Time.frameCount + 1 : Time.frameCount;
                if (y is WaitForEndOfFrame) co.readyFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.until = Time.timeD + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.done || Time.frameCount < co.readyFrame) return false;
            if (co.wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.wait is WaitForSeconds) return Time.timeD + 1e-5 >= co.until;
            if (co.wait is Coroutine other) return other.done;
            // Any other yielded value, null included, resumes at the first coroutine pass from
            // readyFrame on; Unity would keep waiting on an AsyncOperation until it finished.
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            int n = coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                var co = coroutines[i];
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        // ---- the frame ----
        public static void Frame()
        {
            inFrame = true;
            Time.deltaTime = Step * Time.timeScale;
            Time.unscaledDeltaTime = Step;
            behaviours.RemoveAll(b => b.destroyed);

            for (int i = 0; i < behaviours.Count; i++)  // Start before the first Update (also for ones made in Start)
            {
                var mb = behaviours[i];
                if (mb.started || !mb.awakened || !mb.enabledState || mb.destroyed) continue;
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
            }

            var due = scheduled.Where(s => s.Key <= Time.frameCount).ToList();
            scheduled.RemoveAll(s => s.Key <= Time.frameCount);
            foreach (var s in due)
            {
                try { s.Value(); } catch (Exception e) { Report(e); }
            }

            // FixedUpdate runs exactly once per frame here; Unity runs it once per fixed timestep,
            // which can be zero or several times in one frame.
            if (Time.timeScale > 0) Message("FixedUpdate");  // no physics steps while time stands still, as in Unity
            Message("Update");
            RunCoroutines(false);
            RunInvokes();
            Message("LateUpdate");

            RunCoroutines(true);
            foreach (var d in delayedDestroy.Where(d => d.Key <= Time.timeD + 1e-5).ToList())
            {
                delayedDestroy.Remove(d);
                pendingDestroy.Add(d.Value);
            }
            FlushDestroys();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name);
            }
            coroutines.RemoveAll(c => c.done);

            // Both clocks advance by the fixed step, not by real elapsed time: with timeScale 0.5
            // a frame adds about 0.0083 to Time.time and 0.0167 to the unscaled clock.
            Time.timeD += Time.deltaTime;
            Time.unscaledTimeD += Step;
            Time.frameCount++;
            inFrame = false;
        }

        // The project's script execution order: lower [DefaultExecutionOrder] first, the rest in creation order.
        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();

        static int Order(MonoBehaviour mb)
        {
            var t = mb.GetType();
            if (!orders.TryGetValue(t, out int o)) orders[t] = o = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return o;
        }

        static void Message(string name)
        {
            foreach (var mb in behaviours.OrderBy(Order).ToList())
            {
                if (mb.started && mb.enabledState && !mb.destroyed) Call(mb, name);
            }
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > Time.timeD + 1e-5 || !invokes.Contains(inv)) continue;
                if (inv.repeat) inv.due += Math.Max(inv.rate, 1e-4); else invokes.Remove(inv);
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                var m = FindMethod(inv.owner.GetType(), inv.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Invoke(m, inv.owner, new object[0]);
            }
        }

        public static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        // ---- scenes ----
        public static void LoadSceneNow(string name)
        {
            foreach (var root in objects.Where(g => g.tr.parentT == null && g.sceneName != DontDestroyScene).ToArray())
                DestroyNow(root);
            activeScene = name;
            Time.levelLoadTime = Time.timeD;
            var roots = Layouts.BuildScene(name);
            foreach (var r in roots) Activate(r);
        }

        public static void Reset()
        {
            foreach (var root in objects.Where(g => g.tr.parentT == null).ToArray()) DestroyNow(root);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            delayedDestroy.Clear();
            scheduled.Clear();
            pendingScene = null;
            suspend = 0;
            assetMode = 0;
            inFrame = false;
            activeScene = "";
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            Application.Reset();
        }
    }
}
