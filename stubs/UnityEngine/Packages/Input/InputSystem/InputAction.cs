// Part of the stand-in for Unity's Input System (not its code): written from its documented behaviour.
using System;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    // Its control is the device state that UnityEngine.StandIn.InputDevice keeps for "Map/Action".
    // Button: started and performed on press, canceled on release. Value: started and performed when
    // the control leaves rest, performed on each further change, canceled at rest. PassThrough:
    // performed on every change. Disabling an action in progress cancels it; enabling a Value action
    // whose control is not at rest starts it (Unity's initial state check, which buttons skip).
    public class InputAction
    {
        readonly string m_Name;
        readonly InputActionType m_Type;
        readonly InputActionMap m_Map;
        object m_Value;

        internal InputAction(InputActionMap map, string name, InputActionType type, string expectedControlType)
        {
            m_Map = map;
            m_Name = name;
            m_Type = type;
            this.expectedControlType = expectedControlType;
        }

        public string name => m_Name;
        public string expectedControlType { get; set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool enabled => phase != InputActionPhase.Disabled;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        string Path => m_Map.name + "/" + m_Name;
        bool InProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        public void Enable()
        {
            if (enabled) return;
            phase = InputActionPhase.Waiting;
            m_Value = null;
            object control = StandIn.InputDevice.ControlValue(Path);
            if (m_Type == InputActionType.Value && IsActuated(control)) OnControlChanged(control);
        }

        public void Disable()
        {
            if (!enabled) return;
            if (InProgress) Fire(InputActionPhase.Canceled, null);
            phase = InputActionPhase.Disabled;
            m_Value = null;
        }

        internal void OnControlChanged(object value)
        {
            if (!enabled) return;
            bool actuated = IsActuated(value);
            if (m_Type == InputActionType.PassThrough)
            {
                Fire(InputActionPhase.Performed, value);
                return;
            }
            if (actuated && phase == InputActionPhase.Waiting)
            {
                Fire(InputActionPhase.Started, value);
                if (phase == InputActionPhase.Started) Fire(InputActionPhase.Performed, value);
            }
            else if (actuated && InProgress)
            {
                if (m_Type == InputActionType.Value && !Equals(value, m_Value)) Fire(InputActionPhase.Performed, value);
            }
            else if (!actuated && InProgress)
            {
                Fire(InputActionPhase.Canceled, value);
            }
        }

        // A handler may disable the action; the caller checks the phase afterwards.
        void Fire(InputActionPhase newPhase, object value)
        {
            phase = newPhase;
            m_Value = newPhase == InputActionPhase.Canceled ? null : value;
            var handler = newPhase == InputActionPhase.Started ? started
                : newPhase == InputActionPhase.Performed ? performed : canceled;
            handler?.Invoke(new CallbackContext(this, newPhase, value));
            if (newPhase == InputActionPhase.Canceled && phase == InputActionPhase.Canceled) phase = InputActionPhase.Waiting;
        }

        static bool IsActuated(object value) =>
            value is float f ? f != 0f : value is Vector2 v && v.sqrMagnitude > 0f;

        TValue Convert<TValue>(object value) where TValue : struct
        {
            if (value == null) return default;
            if (value is TValue t) return t;
            throw new InvalidOperationException(
                $"Cannot read value of type '{typeof(TValue).Name}' from action '{Path}', whose control gives '{value.GetType().Name}'");
        }

        public override string ToString() => Path;

        public struct CallbackContext
        {
            readonly InputAction m_Action;
            readonly object m_Value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value)
            {
                m_Action = action;
                this.phase = phase;
                m_Value = value;
            }

            public InputActionPhase phase { get; }

            public TValue ReadValue<TValue>() where TValue : struct =>
                m_Action == null ? default : m_Action.Convert<TValue>(m_Value);
        }
    }
}
