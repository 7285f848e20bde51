// Stand-in for UnityEngine.Application (Unity engine API), written for this port: paths from the
// host's boot, an Android player, Quit handed to the host, OpenURL logged.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11, IPhonePlayer = 8 }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = "";
        public static string dataPath => Host.ResourcesFolder;
        public static string temporaryCachePath => Path.Combine(persistentDataPath, "cache");
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static string version => "1.0";
        public static string identifier => "com.game.linepuzzle";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static void Quit() { Host.Quit(); }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        internal static void Reset()
        {
            targetFrameRate = -1;
            runInBackground = false;
        }
    }
}
