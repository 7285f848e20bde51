// Stand-in for UnityEngine.PlayerPrefs (Unity engine API), written for this port: kept in memory, loaded from and
// saved to playerprefs.json in Application.persistentDataPath (on Save and on quit).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        internal static void LoadFrom(string folder)
        {
            values.Clear();
            file = Path.Combine(folder, "playerprefs.json");
            if (!File.Exists(file)) return;
            var s = JsonSerializer.Deserialize<Store>(File.ReadAllText(file), options) ?? new Store();
            foreach (var kv in s.ints) values[kv.Key] = kv.Value;
            foreach (var kv in s.floats) values[kv.Key] = kv.Value;
            foreach (var kv in s.strings) values[kv.Key] = kv.Value;
        }

        public static void Save()
        {
            // Until LoadFrom has set the file, Save writes nothing and values live only in memory,
            // unlike Unity, whose Save always writes to the platform's store.
            if (file == null) return;
            var s = new Store();
            foreach (var kv in values)
            {
                if (kv.Value is int i) s.ints[kv.Key] = i;
                else if (kv.Value is float f) s.floats[kv.Key] = f;
                else s.strings[kv.Key] = (string)kv.Value;
            }
            File.WriteAllText(file, JsonSerializer.Serialize(s, options));
        }

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value ?? ""; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
    }
}
