// Stand-in for the Android ad SDK class com.offsdkcallabuse.UnityCallOffAbuse (banners, full-screen
// ads, rewarded videos, the video icon, toasts), reached through UnityEngine.AndroidJavaClass. An ad
// service is not rebuilt: it logs and remembers what it is asked to show, and a rewarded video
// "plays" and, one frame later, answers handleResult("1") to the handle object.
using UnityEngine;

namespace AndroidSdk
{
    [JavaClass("com.offsdkcallabuse.UnityCallOffAbuse")]
    public static class UnityCallOffAbuse
    {
        public static string HandleName;
        public static string Banner;
        public static string VideoIcon;
        public static Rect VideoIconRect;

        private static void Log(string what)
        {
            Debug.Log("[ad sdk] " + what);
        }

        public static void init(object activity) { Log("init"); }
        public static void setHandleName(object activity, string name) { HandleName = name; }
        public static void showBanner(object activity, string position) { Banner = position; Log("banner shown at " + position); }
        public static void closeBannerAd(object activity) { Banner = null; Log("banner closed"); }
        public static void shareFb(object activity) { Log("share"); }
        public static void showFullAd(object activity, string type) { Log("full-screen ad " + type); }
        public static void showExitDialog(object activity, string msg) { Log("exit dialog: " + msg); }
        public static void toast(string msg) { Log("toast: " + msg); }
        public static void showAlertDialog(string msg) { Log("alert: " + msg); }

        public static void showVideo(object activity, string type)
        {
            Log("rewarded video " + type + " plays");
            string handle = HandleName;
            Host.Schedule(1, () => Host.UnitySendMessage(handle, "handleResult", "1"));
        }

        // The icon covers x..x+w, y..y+h in screen pixels.
        public static void showVideoIcon(string name, string position, int x, int y, int w, int h, bool animation)
        {
            VideoIcon = name;
            VideoIconRect = new Rect(x, y, w, h);
            Log("video icon " + name + " at " + VideoIconRect);
        }

        public static void hiddenVideoIcon()
        {
            VideoIcon = null;
            Log("video icon hidden");
        }

        public static bool checkVideoIconClick(float x, float y)
        {
            Rect r = VideoIconRect;
            return VideoIcon != null && x >= r.x && x <= r.x + r.width && y >= r.y && y <= r.y + r.height;
        }
    }
}
