// Part of the stand-in for Unity (not Unity's code): the legacy input manager, fed by
// UnityEngine.StandIn.InputDevice.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        // The frame in which each key counts as having gone down.
        internal static readonly Dictionary<KeyCode, int> DownFrame = new Dictionary<KeyCode, int>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        // True only during the frame after the key went down (a key pressed between frames is
        // "down" in the next frame stepped).
        public static bool GetKeyDown(KeyCode key) => DownFrame.TryGetValue(key, out int f) && f == Time.frameCount;

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        // The value set by the device, without Unity's keyboard smoothing; 0 for an axis never set.
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float v) ? v : 0f;
    }
}
