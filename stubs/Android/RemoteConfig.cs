// Stand-in for the phone side's remote config (values the game's server sends the device; not rebuilt),
// reached through UnityEngine.AndroidJavaClass. It answers what this device was sent, read from
// remote_config.json in the data folder:
//   {"config": { ConfigController's keys, e.g. "continue_page": {"beginLevel": 5} },
//    "hide_stickman_stage": true, "hide_fly_pig": true}
// No file (nothing was sent) answers no config and both switches off, so the game keeps its defaults.
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace AndroidSdk
{
    [JavaClass("com.unity3d.player.RemoteConfig")]
    public static class RemoteConfig
    {
        private static JsonNode Sent()
        {
            string file = Path.Combine(Application.persistentDataPath, "remote_config.json");
            return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : null;
        }

        public static string getConfigString()
        {
            JsonNode config = Sent()?["config"];
            return config == null ? "" : config.ToJsonString();
        }

        public static bool getSwitch(string name)
        {
            JsonNode value = Sent()?[name];
            return value != null && value.GetValue<bool>();
        }
    }
}
