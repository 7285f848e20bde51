// Stand-in for UnityEngine.Screen (Unity engine API), written for this port: a fixed 1080x1920 portrait phone.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420;
        public static int sleepTimeout { get; set; } = -2;
    }
}
