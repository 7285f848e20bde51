using System.IO;
using UnityEngine;

namespace Utils
{
    public static class ImageUtil
    {
        /// <summary>
        /// The button background of a colour: sprite Images/btn_&lt;colour&gt; (e.g. Images/btn_orange).
        /// </summary>
        public static Sprite GetButtonImage(ButtonImageType type)
        {
            return Resources.Load<Sprite>("Images/btn_" + type.ToString().ToLower());
        }

        // The screenshot of a level's last play, won or lost, among the passed-level images.
        public static string GetPassedScreenshotFilePath(bool isWin, int level)
        {
            return Reg.passedImgSavedPath + (isWin ? "win_" : "lose_") + level + ".png";
        }

        // The recording of the last play.
        public static string GetVideoFilePath()
        {
            return Reg.videoSavedPath + "play.mp4";
        }

        public static string GetImageCachePath(string name)
        {
            return Reg.imgCachePath + name;
        }

        public static Texture2D LoadImageFromFile(string path)
        {
            var texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(path));
            return texture;
        }
    }
}
