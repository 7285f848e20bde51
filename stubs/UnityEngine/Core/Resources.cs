// Stand-in for UnityEngine.Resources and UnityEngine.TextAsset (Unity engine API), written for this port:
// TextAssets are files of the resources folder; GameObjects and components are the prefabs that layouts.txt
// describes (else a blank object); other assets (Sprite, AudioClip, ...) are blank placeholders named after the path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string content;
        byte[] data;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            content = text ?? "";
            data = Encoding.UTF8.GetBytes(content);
        }

        internal TextAsset(string text, byte[] bytes)
        {
            content = text;
            data = bytes;
        }

        public string text => content;
        public byte[] bytes => data;

        public override string ToString() { return content; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + "|" + path;
            if (cache.TryGetValue(key, out var hit) && hit != null) return hit;
            Object found = null;
            if (type == typeof(TextAsset) || type == typeof(Object)) found = LoadText(path);
            if (found == null && type == typeof(Object)) found = Layouts.Prefab(path);
            else if (found == null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                var go = Layouts.Prefab(path);
                // When no prefab is found, this stub builds a blank object named after the path's
                // last part and adds the component; Unity returns null for a path it cannot find.
                if (go == null)
                {
                    Engine.assetMode++;
                    try { go = new GameObject(LastPart(path)); }
                    finally { Engine.assetMode--; }
                    if (type != typeof(GameObject) && !type.IsAbstract) go.AddComponent(type);
                }
                found = type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            else if (found == null && type != typeof(TextAsset)) found = Blank(type, LastPart(path));
            if (found != null) cache[key] = found;
            return found;
        }

        /// <summary>
        /// Does nothing here; Unity's version frees unreferenced assets and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        internal static void Reset() { cache.Clear(); Layouts.Clear(); }

        internal static string LastPart(string path) { return path.Substring(path.LastIndexOf('/') + 1); }

        // <path>.<any extension> under the resources folder.
        static TextAsset LoadText(string path)
        {
            string folder = Host.ResourcesFolder;
            if (string.IsNullOrEmpty(folder)) return null;
            string dir = Path.GetDirectoryName(Path.Combine(folder, path));
            if (!Directory.Exists(dir)) return null;
            string last = LastPart(path);
            var file = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == last && !f.EndsWith(".meta"))
                .OrderBy(f => f).FirstOrDefault();
            if (file == null) return null;
            return new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file)) { nameField = last };
        }

        // A blank asset of the type (Sprite, AudioClip, Material, ...) with the given name; null for abstract types.
        internal static Object Blank(Type type, string name)
        {
            if (type.IsAbstract || type == typeof(Object) || !typeof(Object).IsAssignableFrom(type)
                || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (Exception) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); o.id = ++Engine.nextId; o.nameField = ""; }
            o.nameField = name;
            return o;
        }
    }
}
