// Stand-in for UnityEngine.WWW (Unity engine API), written for this port: file:// addresses are read from disk
// at once; any other address answers with an error (no network here).
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] data;

        public WWW(string url)
        {
            if (url != null && url.StartsWith("file://"))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                if (File.Exists(path)) data = File.ReadAllBytes(path);
                else error = "Couldn't open file " + path;
            }
            else error = "Cannot connect to destination host";
        }

        public string error { get; }

        public override bool keepWaiting => false;

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D();
                if (data != null) t.LoadImage(data);
                return t;
            }
        }

        public void Dispose() { }
    }
}
