// Stand-in for the phone's screen recorder (a native class of the game's Android side, reached through
// UnityEngine.AndroidJavaClass by PlatformUtils). Nothing is filmed: startRecord notes the file and the time,
// stopRecord writes a plain file there holding what was recorded ("level <id>" and "length <seconds>" lines,
// the seconds of unscaled time between the two), which the VideoPlayer and community stand-ins read.
using System.Globalization;
using System.IO;
using UnityEngine;

namespace AndroidSdk
{
    [JavaClass("com.screenrecord.ScreenRecorder")]
    public static class ScreenRecorder
    {
        private static string file;
        private static int level;
        private static float startTime;

        public static void startRecord(string path, int levelId)
        {
            file = path;
            level = levelId;
            startTime = Time.unscaledTime;
            Debug.Log("[screen recorder] recording level " + levelId + " to " + path);
        }

        // Answers whether a recording was written.
        public static bool stopRecord()
        {
            if (file == null)
                return false;
            float length = Time.unscaledTime - startTime;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "level " + level + "\nlength " + length.ToString(CultureInfo.InvariantCulture) + "\n");
            Debug.Log("[screen recorder] " + length.ToString("0.00", CultureInfo.InvariantCulture) + " s written to " + file);
            file = null;
            return true;
        }
    }
}
