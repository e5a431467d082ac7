// Part of the stand-in for Unity's Input System (not its code): written from its documented behaviour.
// Made with ScriptableObject.CreateInstance<InputActionAsset>(); each one made is reachable by
// UnityEngine.StandIn.InputDevice.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> m_Maps = new List<InputActionMap>();

        public InputActionAsset()
        {
            StandIn.InputDevice.Register(this);
        }

        /// <summary>
        /// Only map names match here; Unity also accepts a map's ID in place of its name.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var found = m_Maps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (found == null && throwIfNotFound)
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{this}'", nameof(nameOrId));
            return found;
        }

        // "Map/Action", or an action's name alone (the first map that has it).
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = null;
            // IDs are not looked up here, unlike Unity, where an action's ID also finds it.
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0)
                found = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            else
                foreach (var map in m_Maps)
                    if ((found = map.FindAction(actionNameOrId)) != null) break;
            if (found == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            return found;
        }

        public void Enable()
        {
            foreach (var map in m_Maps) map.Enable();
        }

        public void Disable()
        {
            foreach (var map in m_Maps) map.Disable();
        }
    }

    // Unity's setup methods for building actions in code.
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            if (asset.FindActionMap(name) != null)
                throw new InvalidOperationException($"An action map called '{name}' already exists in the asset");
            var map = new InputActionMap(asset, name);
            asset.m_Maps.Add(map);
            return map;
        }

        // Bindings are not resolved: an action's control is the device state kept for "Map/Action".
        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default,
            string binding = null, string interactions = null, string processors = null, string groups = null,
            string expectedControlLayout = null)
        {
            // The interactions, processors and groups arguments are ignored here, unlike Unity,
            // which keeps them on the action or its binding.
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Action must have name", nameof(name));
            if (map.FindAction(name) != null)
                throw new InvalidOperationException($"Cannot add action with duplicate name '{name}' to set '{map.name}'");
            var action = new InputAction(map, name, type, expectedControlLayout);
            map.m_Actions.Add(action);
            return action;
        }
    }
}
