// Stand-in for the Android class com.unity3d.player.UnityPlayer: its currentActivity is a plain
// object holding the launch intent (the start fills it from --notify, as a phone does when a
// notification launches the game).
using System.Collections.Generic;
using UnityEngine;

namespace AndroidSdk
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public static class UnityPlayer
    {
        public static Activity currentActivity = new Activity();
    }

    public class Activity
    {
        public readonly Intent intent = new Intent();
        private readonly object window = new object();

        public Intent getIntent() { return intent; }
        public object getWindow() { return window; }
    }

    public class Intent
    {
        public readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public string getStringExtra(string name)
        {
            string value;
            return extras.TryGetValue(name, out value) ? value : null;
        }
    }
}
