// Part of the stand-in for Unity (not Unity's code): a screen of fixed pixel size, 1920x1080.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
    }
}
