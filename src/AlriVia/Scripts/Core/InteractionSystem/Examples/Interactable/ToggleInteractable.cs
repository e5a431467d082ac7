/*
 * Flips an on/off state on every successful interaction and fires the event for the new state. The
 * state starts off, so the first success fires onToggleOn, the second onToggleOff, and so on.
 */
using UnityEngine;
using UnityEngine.Events;
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Examples.Interactable
{
    public class ToggleInteractable : InteractableBase
    {
        [SerializeField] private UnityEvent onToggleOn;
        [SerializeField] private UnityEvent onToggleOff;

        private bool _isToggled;

        protected override void Awake()
        {
            base.Awake();
            config.type = InteractionType.Toggle;
        }

        public override InteractionResult OnInteractionStart(IInteractor interactor)
        {
            var result = base.OnInteractionStart(interactor);
            // A rejected start leaves the state unchanged and fires neither event.
            if (!result.Success) return result;

            _isToggled = !_isToggled;

            if (_isToggled)
            {
                onToggleOn?.Invoke();
            }
            else
            {
                onToggleOff?.Invoke();
            }

            return result;
        }
    }
}
