// Stand-in for UnityEngine (Unity engine API), written for this port: Random, a seeded System.Random so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(12345);

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // float range: both ends inclusive
        public static float value => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        public static float Range(float min, float max) => min + (max - min) * value;

        // int range: max exclusive (min when the range is empty)
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;

        public static float RandomRange(float min, float max) => Range(min, max);
        public static int RandomRange(int min, int max) => Range(min, max);
    }
}
