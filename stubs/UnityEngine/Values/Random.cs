// Part of the stand-in for Unity (not Unity's code): written from Unity's documented behaviour.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // Upper bound excluded; returns minInclusive when the range is empty.
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : s_Rng.Next(minInclusive, maxExclusive);

        // Both bounds included.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * (float)(s_Rng.Next(0, (1 << 24) + 1) / (double)(1 << 24));

        public static float value => Range(0f, 1f);
    }
}
