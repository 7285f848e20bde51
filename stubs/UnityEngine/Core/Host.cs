// Stand-in only (no Unity counterpart), written for this port: the host API the start and the tests use to do
// Unity's part: boot, run frames, deliver touches, keys, clicks, messages and physics contacts, print the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Host
    {
        public static Action<string> Log = Console.WriteLine;
        public static bool HasQuit { get; private set; }
        public static string ResourcesFolder { get; private set; } = "";
        public static string ActiveSceneName => Engine.activeScene;

        // Resets all engine state and loads firstScene at once (Awake/OnEnable now, Start on the first frame).
        public static void Boot(string resourcesFolder, string dataFolder, string firstScene)
        {
            Engine.Reset();
            HasQuit = false;
            ResourcesFolder = Path.GetFullPath(resourcesFolder);
            Application.persistentDataPath = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.LoadFrom(Application.persistentDataPath);
            Layouts.Read(Path.Combine(ResourcesFolder, "layouts.txt"));
            Engine.LoadSceneNow(firstScene);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !HasQuit; i++) OneFrame();
        }

        static void OneFrame()
        {
            Engine.Frame();
            Input.EndFrame();
        }

        // Touch 0 (and mouse button 0) for one frame, which it runs. After Began/Moved the touch stays (Stationary).
        public static void Touch(TouchPhase phase, float x, float y)
        {
            Input.SetTouch(phase, x, y);
            OneFrame();
        }

        public static void PressKey(KeyCode key)
        {
            Input.PressKey(key);
            OneFrame();
        }

        // Presses the Button on the named active object. Null on success, else what went wrong.
        public static string Click(string objectName)
        {
            var go = Find(objectName);
            if (go == null) return "no active object '" + objectName + "'";
            var button = go.components.FirstOrDefault(c => Engine.IsA(c, "UnityEngine.UI.Button"));
            if (button == null) return "'" + objectName + "' has no Button";
            if (button is Behaviour b && !b.isActiveAndEnabled) return "the Button of '" + objectName + "' is disabled";
            if (Engine.ReadMember(button, "interactable") is bool ok && !ok) return "the Button of '" + objectName + "' is not interactable";
            var onClick = Engine.ReadMember(button, "onClick");
            if (onClick == null) return "the Button of '" + objectName + "' has no onClick";
            var invoke = onClick.GetType().GetMethod("Invoke", Type.EmptyTypes);
            if (invoke == null) return "onClick of '" + objectName + "' cannot be invoked";
            Engine.Invoke(invoke, onClick, new object[0]);
            return null;
        }

        // GameObject.Find + SendMessage (arg null: no argument).
        public static string Send(string objectName, string method, string arg)
        {
            var go = Find(objectName);
            if (go == null) return "no active object '" + objectName + "'";
            return go.Send(method, arg, arg != null, SendMessageOptions.DontRequireReceiver) ? null : "no method " + method + " on '" + objectName + "'";
        }

        // The physics engine reports a touching b: OnTriggerEnter2D when either collider is a trigger, else
        // OnCollisionEnter2D, on the behaviours of both sides.
        public static string Contact(string a, string b)
        {
            var ga = GameObject.Find(a);
            if (ga == null) return "no active object '" + a + "'";
            var gb = GameObject.Find(b);
            if (gb == null) return "no active object '" + b + "'";
            var ca = ga.components.FirstOrDefault(c => Engine.IsA(c, "UnityEngine.Collider2D"));
            if (ca == null) return "'" + a + "' has no Collider2D";
            var cb = gb.components.FirstOrDefault(c => Engine.IsA(c, "UnityEngine.Collider2D"));
            if (cb == null) return "'" + b + "' has no Collider2D";
            bool trigger = Engine.ReadMember(ca, "isTrigger") is true || Engine.ReadMember(cb, "isTrigger") is true;
            if (trigger)
            {
                Deliver(ga, "OnTriggerEnter2D", cb);
                Deliver(gb, "OnTriggerEnter2D", ca);
                return null;
            }
            var collision = ca.GetType().Assembly.GetType("UnityEngine.Collision2D");
            if (collision == null) return "no Collision2D type";
            Deliver(ga, "OnCollisionEnter2D", Activator.CreateInstance(collision, new object[] { cb }));
            Deliver(gb, "OnCollisionEnter2D", Activator.CreateInstance(collision, new object[] { ca }));
            return null;
        }

        static void Deliver(GameObject go, string message, object arg)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Engine.CallWithArg(mb, message, arg, true);
        }

        static readonly Regex Indexed = new Regex(@"^(.*)\[(\d+)\]$");

        // GameObject.Find, where a part of the path may say which of its same-named active siblings it is: name[2].
        static GameObject Find(string path)
        {
            if (!path.Contains("]")) return GameObject.Find(path);
            IEnumerable<GameObject> found = null;
            foreach (var part in path.Trim('/').Split('/'))
            {
                var m = Indexed.Match(part);
                string name = m.Success ? m.Groups[1].Value : part;
                var named = (found == null ? Engine.objects : found.SelectMany(g => g.tr.children.Select(t => t.go)))
                    .Where(g => g.activeInHierarchy && g.nameField == name).ToList();
                found = m.Success ? named.Where(g => Place(g) == int.Parse(m.Groups[2].Value)).ToList() : named;
            }
            return found.FirstOrDefault();
        }

        // Which of its same-named active siblings an object is (from 1), 0 when it has none.
        static int Place(GameObject g)
        {
            var siblings = (g.tr.parentT == null ? Engine.objects.Where(o => o.tr.parentT == null) : g.tr.parentT.children.Select(t => t.go))
                .Where(o => o.activeInHierarchy && o.nameField == g.nameField).ToList();
            return siblings.Count > 1 ? siblings.IndexOf(g) + 1 : 0;
        }

        // The active scene's active objects, one a line, indented by depth: name[place among same-named siblings]
        // [components] "Text" sprite=... at=x,y scale=... rotation=... (a UI object's anchored position when not 0,0, then
        // scale and rotation when not the identity);
        // DontDestroyOnLoad objects after a marker line.
        public static string Tree(string objectName = null)
        {
            var sb = new StringBuilder();
            if (objectName != null)
            {
                var go = Find(objectName);
                if (go == null) return "no active object '" + objectName + "'";
                Dump(go, 0, sb);
                return sb.ToString().TrimEnd('\n');
            }
            var roots = Engine.objects.Where(g => g.tr.parentT == null).ToList();
            foreach (var g in roots.Where(g => g.sceneName != Engine.DontDestroyScene)) Dump(g, 0, sb);
            var kept = roots.Where(g => g.sceneName == Engine.DontDestroyScene && g.activeSelf).ToList();
            if (kept.Count > 0)
            {
                sb.Append("-- DontDestroyOnLoad --\n");
                foreach (var g in kept) Dump(g, 0, sb);
            }
            return sb.ToString().TrimEnd('\n');
        }

        static void Dump(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            int place = Place(go);
            sb.Append(new string(' ', depth * 2)).Append(go.nameField).Append(place > 0 ? "[" + place + "]" : "");
            var comps = go.components.Where(c => !(c is Transform)).ToList();
            if (comps.Count > 0) sb.Append(" [").Append(string.Join(", ", comps.Select(c => TypeName(c.GetType())))).Append(']');
            foreach (var c in comps)
            {
                if (Engine.IsA(c, "UnityEngine.UI.Text")) sb.Append(" \"").Append(Engine.ReadMember(c, "text")).Append('"');
                if (Engine.IsA(c, "UnityEngine.UI.Image"))
                {
                    var sprite = Engine.ReadMember(c, "sprite") as Object;
                    sb.Append(" sprite=").Append(sprite == null ? "none" : sprite.name);
                }
            }
            if (go.tr is RectTransform rt && rt.anchoredPosition != Vector2.zero)
                sb.Append(" at=").Append(rt.anchoredPosition.x.ToString("0")).Append(',').Append(rt.anchoredPosition.y.ToString("0"));
            if (go.tr.localScale != Vector3.one) sb.Append(" scale=").Append(go.tr.localScale.x.ToString("0.00"));
            if (go.tr.localRotation != Quaternion.identity) sb.Append(" rotation=").Append(go.tr.localEulerAngles.z.ToString("0"));
            sb.Append('\n');
            foreach (var t in go.tr.children.ToArray()) Dump(t.go, depth + 1, sb);
        }

        static string TypeName(Type t)
        {
            int tick = t.Name.IndexOf('`');
            return tick > 0 ? t.Name.Substring(0, tick) : t.Name;
        }

        // OnApplicationPause(true), then OnApplicationQuit on every behaviour; PlayerPrefs saved.
        public static void Quit()
        {
            if (HasQuit) return;
            var all = Engine.behaviours.Where(b => !b.destroyed && b.awakened).ToList();
            foreach (var b in all) Engine.Call(b, "OnApplicationPause", true);
            foreach (var b in all) Engine.Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
            HasQuit = true;
        }

        // Runs action framesLater frames from now (1: the next frame), before Update.
        public static void Schedule(int framesLater, Action action)
        {
            int due = Time.frameCount + framesLater - (Engine.inFrame ? 0 : 1);
            Engine.scheduled.Add(new KeyValuePair<int, Action>(due, action));
        }

        // What the Java side's UnityPlayer.UnitySendMessage does.
        public static void UnitySendMessage(string obj, string method, string arg)
        {
            var go = GameObject.Find(obj);
            if (go == null) Debug.LogError("UnitySendMessage: no active object '" + obj + "'");
            else go.Send(method, arg, true, SendMessageOptions.RequireReceiver);
        }
    }
}
