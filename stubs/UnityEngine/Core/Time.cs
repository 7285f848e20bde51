// Stand-in for UnityEngine.Time (Unity engine API), written for this port: a fixed step of 1/60 s a frame;
// scaled time advances by step * timeScale, unscaled and realtime by the step, so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD, levelLoadTime;
        static float scale = 1;

        public static float time => (float)timeD;
        public static float deltaTime { get; internal set; } = Engine.Step;
        public static float unscaledTime => (float)unscaledTimeD;
        public static float unscaledDeltaTime { get; internal set; } = Engine.Step;
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static float timeSinceLevelLoad => (float)(timeD - levelLoadTime);
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = Engine.Step;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0 ? 0 : value; }
        }

        internal static void Reset()
        {
            timeD = unscaledTimeD = levelLoadTime = 0;
            scale = 1;
            deltaTime = unscaledDeltaTime = fixedDeltaTime = Engine.Step;
            frameCount = 0;
        }
    }
}
