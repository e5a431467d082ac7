/*
 * Central registry for interactions: it tracks which interactables exist, which interactions each
 * interactor currently holds, and a list of global validators, and it picks the best target for an
 * interactor. Selection keeps only candidates whose own CanInteract passes and that every global
 * validator approves. It then hands the choice to a swappable selector, which defaults to
 * DefaultInteractionSelector.
 */
using System.Collections.Generic;
using System.Linq;
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;
using AlriVia.Scripts.Core.InteractionSystem.Selectors;

namespace AlriVia.Scripts.Core.InteractionSystem
{
    public class InteractionManager : Singleton<InteractionManager>
    {
        private readonly HashSet<IInteractable> _registeredInteractables = new HashSet<IInteractable>();
        private readonly Dictionary<IInteractor, HashSet<IInteractable>> _activeInteractions = new Dictionary<IInteractor, HashSet<IInteractable>>();
        private readonly List<IInteractionValidator> _globalValidators = new List<IInteractionValidator>();
        private IInteractionSelector _interactionSelector;

        /// <summary>
        /// The default is set only if nothing is assigned, so a selector passed to
        /// SetInteractionSelector before setup is kept.
        /// </summary>
        protected override void OnSingletonSetup()
        {
            if (_interactionSelector == null)
            {
                // Set default interaction selector
                _interactionSelector = new DefaultInteractionSelector();
            }
        }

        public void RegisterInteractable(IInteractable interactable)
        {
            // Set semantics make registering the same interactable twice a no-op.
            _registeredInteractables.Add(interactable);
        }

        public void UnregisterInteractable(IInteractable interactable)
        {
            _registeredInteractables.Remove(interactable);
        }
    
        public void RegisterActiveInteraction(IInteractor interactor, IInteractable interactable)
        {
            if (!_activeInteractions.ContainsKey(interactor))
            {
                _activeInteractions[interactor] = new HashSet<IInteractable>();
            }
            _activeInteractions[interactor].Add(interactable);
        }

        public void UnregisterActiveInteraction(IInteractor interactor, IInteractable interactable)
        {
            if (_activeInteractions.TryGetValue(interactor, out var activeInteractions))
            {
                activeInteractions.Remove(interactable);
                // Empty sets are removed, so the dictionary only holds interactors with at least
                // one active interaction; an unknown interactor or interactable is ignored.
                if (_activeInteractions[interactor].Count == 0)
                {
                    _activeInteractions.Remove(interactor);
                }
            }
        }

        public IInteractable GetBestInteractable(IInteractor interactor, IEnumerable<IInteractable> interactables)
        {
            // The filters are lazy and run only as the selector enumerates. All over an empty
            // validator list is true, so with no global validators only CanInteract decides.
            // Example: with candidates A and B where B fails a distance validator, the selector
            // sees only A.
            var validInteractables = interactables
                .Where(i => i.CanInteract(interactor))
                .Where(i => _globalValidators.All(v => v.Validate(interactor, i)));
        
            return _interactionSelector.SelectBestInteractable(interactor, validInteractables);
        }

        public void SetInteractionSelector(IInteractionSelector selector)
        {
            _interactionSelector = selector;
        }

        public void AddGlobalValidator(IInteractionValidator validator)
        {
            _globalValidators.Add(validator);
        }

        public void RemoveGlobalValidator(IInteractionValidator validator)
        {
            _globalValidators.Remove(validator);
        }
    }
}
