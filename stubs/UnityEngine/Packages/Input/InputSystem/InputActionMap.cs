// Part of the stand-in for Unity's Input System (not its code): written from its documented behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionMap
    {
        internal readonly List<InputAction> m_Actions = new List<InputAction>();

        internal InputActionMap(InputActionAsset asset, string name)
        {
            this.asset = asset;
            this.name = name;
        }

        public string name { get; }
        public InputActionAsset asset { get; }

        // True when any of its actions is enabled.
        public bool enabled => m_Actions.Exists(a => a.enabled);

        // By name, ignoring case.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var found = m_Actions.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (found == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'", nameof(actionNameOrId));
            return found;
        }

        public void Enable()
        {
            for (int i = 0; i < m_Actions.Count; i++) m_Actions[i].Enable();
        }

        public void Disable()
        {
            for (int i = 0; i < m_Actions.Count; i++) m_Actions[i].Disable();
        }

        public override string ToString() => name;
    }
}
