using UnityEngine;

namespace Utils
{
    /// <summary>
    /// The screen's size in pixels (1080 by 1920 here); the level cells take its height-to-width ratio.
    /// </summary>
    public static class Size
    {
        public static int width { get { return Screen.width; } }

        public static int height { get { return Screen.height; } }
    }
}
