using AlriVia.Scripts.Core.InputSystem.Interfaces;
using UnityEngine.InputSystem;

namespace AlriVia.Scripts.Core.InputSystem.InputSchemes
{
    /// <summary>
    /// Top-down controls: the "TopDown" action map of the asset it is built on.
    /// </summary>
    public class TopDownInputScheme : IInputScheme
    {
        private readonly InputActionAsset _inputActions;
        private InputActionMap _actionMap;

        public TopDownInputScheme(InputActionAsset inputActions)
        {
            _inputActions = inputActions;
        }

        /// <summary>
        /// Throws when the asset has no "TopDown" map.
        /// </summary>
        public void Initialize()
        {
            _actionMap = _inputActions.FindActionMap("TopDown", true);
        }

        public void Enable()
        {
            _actionMap.Enable();
        }

        public void Disable()
        {
            _actionMap.Disable();
        }
    }
}
