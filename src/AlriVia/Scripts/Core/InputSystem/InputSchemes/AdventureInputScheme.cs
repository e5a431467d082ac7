using AlriVia.Scripts.Core.InputSystem.Interfaces;
using UnityEngine.InputSystem;

namespace AlriVia.Scripts.Core.InputSystem.InputSchemes
{
    /// <summary>
    /// Adventure controls: the "Adventure" action map of the asset it is built on.
    /// </summary>
    public class AdventureInputScheme : IInputScheme
    {
        private readonly InputActionAsset _inputActions;
        private InputActionMap _actionMap;

        public AdventureInputScheme(InputActionAsset inputActions)
        {
            _inputActions = inputActions;
        }

        /// <summary>
        /// Throws when the asset has no "Adventure" map.
        /// </summary>
        public void Initialize()
        {
            _actionMap = _inputActions.FindActionMap("Adventure", true);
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
