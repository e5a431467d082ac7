// Part of the stand-in for Unity (not Unity's code): written from Unity's documented behaviour.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        // Upper bound excluded; returns minInclusive when the range is empty.
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : s_Rng.Next(minInclusive, maxExclusive);
    }
}
