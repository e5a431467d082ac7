// Part of the stand-in for Unity (not Unity's code): the host's side of the input devices.
// Legacy keys, mouse buttons and axes feed UnityEngine.Input; actions are addressed by
// "Map/Action" and reach the matching action of every InputActionAsset created so far.
// Callbacks of the Input System run at once, inside the host call.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace UnityEngine.StandIn
{
    public static class InputDevice
    {
        // Each action path's control value (a float for buttons, a Vector2 for sticks); kept while
        // the actions are disabled, so enabling a Value action while its control is held starts it.
        static readonly Dictionary<string, object> s_ActionValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        static readonly List<InputActionAsset> s_Assets = new List<InputActionAsset>();

        // Stand-in host call.
        public static void PressKey(KeyCode key)
        {
            if (Input.Held.Add(key)) Input.DownFrame[key] = Time.frameCount + 1;
        }

        // Stand-in host call.
        public static void ReleaseKey(KeyCode key) => Input.Held.Remove(key);

        // Stand-in host call.
        public static void PressMouseButton(int button) => PressKey(KeyCode.Mouse0 + button);

        // Stand-in host call.
        public static void ReleaseMouseButton(int button) => ReleaseKey(KeyCode.Mouse0 + button);

        // Stand-in host call.
        public static void SetAxis(string name, float value) => Input.Axes[name] = value;

        // Stand-in host call: a button's control goes down (value 1).
        public static void PressAction(string mapSlashAction) => SetControl(mapSlashAction, 1f);

        // Stand-in host call: a button's control comes up (value 0).
        public static void ReleaseAction(string mapSlashAction) => SetControl(mapSlashAction, 0f);

        // Stand-in host call: a stick's value; Vector2.zero is its rest.
        public static void SetActionValue(string mapSlashAction, Vector2 value) => SetControl(mapSlashAction, value);

        internal static void Register(InputActionAsset asset) => s_Assets.Add(asset);

        internal static object ControlValue(string path) => s_ActionValues.TryGetValue(path, out var v) ? v : null;

        static void SetControl(string path, object value)
        {
            if (path == null || path.IndexOf('/') < 0)
                throw new ArgumentException("Expected an action path \"Map/Action\", got \"" + path + "\".");
            s_ActionValues[path] = value;
            foreach (var asset in s_Assets.ToArray())
            {
                if (asset == null) continue; // destroyed
                asset.FindAction(path)?.OnControlChanged(value);
            }
        }
    }
}
