// Stand-in for UnityEngine.Video (Unity engine API), written for this port. VideoPlayer decodes nothing:
// Prepare completes on the next frame, then playing advances `time` with the frames up to a clip
// length of 10 s (or the "length <seconds>" line of a file at `url`, as the screen recorder stand-in writes
// one), where loopPointReached fires. It is a MonoBehaviour here (a Behaviour in Unity) so
// the engine's frame loop drives it through Update. Time runs unscaled, as Unity's default DSP clock.
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine.Video
{
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public string url;
        public RenderTexture targetTexture;

        double clipLength = 10.0;
        bool preparing, prepared, playing, paused;
        int prepareFrame;
        double position;

        public bool isPrepared => prepared;
        public bool isPlaying => playing && !paused;
        public float frameRate => 30f;
        public ulong frameCount => (ulong)(clipLength * frameRate);

        public double time
        {
            get => position;
            set => position = System.Math.Clamp(value, 0, clipLength);
        }

        public void Prepare()
        {
            if (prepared || preparing)
                return;
            preparing = true;
            prepareFrame = Time.frameCount;
            string length = File.Exists(url ?? "") ? File.ReadAllLines(url).FirstOrDefault(l => l.StartsWith("length ")) : null;
            clipLength = length != null ? double.Parse(length.Substring("length ".Length), CultureInfo.InvariantCulture) : 10.0;
        }

        // playing an unprepared player prepares it first
        public void Play()
        {
            playing = true;
            paused = false;
            Prepare();
        }

        public void Pause()
        {
            if (playing)
                paused = true;
        }

        void Update()
        {
            if (prepared && playing && !paused)
            {
                position += Time.unscaledDeltaTime;
                if (position >= clipLength)
                {
                    position = clipLength;
                    playing = false;
                    loopPointReached?.Invoke(this);
                }
            }
            if (preparing && Time.frameCount > prepareFrame)
            {
                preparing = false;
                prepared = true;
                prepareCompleted?.Invoke(this);
            }
        }
    }
}
