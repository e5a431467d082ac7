/*
 * Fires an event once an interaction has been held for a set time. A successful start resets and
 * begins a timer, Update accumulates frame time while some interactor remains active, and ending
 * the interaction cancels and clears the timer.
 */
using UnityEngine;
using UnityEngine.Events;
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Examples.Interactable
{
    public class HoldInteractable : InteractableBase
    {
        [SerializeField] private float requiredHoldTime = 2f;
        [SerializeField] private UnityEvent onHoldComplete;
        private float _currentHoldTime;
        private bool _isHolding;

        protected override void Awake()
        {
            base.Awake();
            config.type = InteractionType.Hold;
            // The configured hold duration copies requiredHoldTime as it stands at Awake.
            config.holdDuration = requiredHoldTime;
        }

        private void Update()
        {
            if (!_isHolding || ActiveInteractors.Count <= 0) return;
        
            _currentHoldTime += Time.deltaTime;
        
            // After firing, holding stops and the timer resets, so the event fires once per start
            // even if the interactor keeps holding.
            if (_currentHoldTime >= requiredHoldTime)
            {
                onHoldComplete?.Invoke();
                _isHolding = false;
                _currentHoldTime = 0f;
            }
        }

        public override InteractionResult OnInteractionStart(IInteractor interactor)
        {
            var result = base.OnInteractionStart(interactor);
            if (!result.Success) return result;
        
            _isHolding = true;
            _currentHoldTime = 0f;
            return result;
        }

        public override void OnInteractionEnd(IInteractor interactor)
        {
            base.OnInteractionEnd(interactor);
            _isHolding = false;
            _currentHoldTime = 0f;
        }

        /// <summary>
        /// 0.5 s into a 2 s hold gives 0.25; the value falls back to 0 once the hold completes or
        /// ends, and a requiredHoldTime of 0 yields a non-finite value.
        /// </summary>
        public float GetHoldProgress() => _currentHoldTime / requiredHoldTime;
    }
}
