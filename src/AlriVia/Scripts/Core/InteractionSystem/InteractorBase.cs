/*
 * Base for anything that can interact. Each frame it finds nearby interactables, sends hover enter
 * and exit notices as that set changes, asks InteractionManager.Instance for the best target, and
 * on the interaction key starts an interaction with it. Successful starts and all ends are
 * reported to the manager, and a per-interactor validator list gates starts on top of the
 * manager's own filtering.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem
{
    public abstract class InteractorBase : MonoBehaviour, IInteractor
    {
        [SerializeField]
        protected InteractorConfig config = new InteractorConfig();
        protected readonly HashSet<IInteractable> CurrentInteractables = new HashSet<IInteractable>();
    
        protected readonly List<IInteractionValidator> Validators = new List<IInteractionValidator>();
    
        protected IInteractable CurrentTarget;
    
        public Transform Transform => transform;
        public InteractorConfig Config => config;

        protected virtual void Update()
        {
            // Detection runs before input, so a key press acts on the target chosen this frame.
            UpdateInteractableDetection();
            HandleInteractionInput();
        }

        protected virtual void UpdateInteractableDetection()
        {
            var detectedInteractables = new HashSet<IInteractable>();

            // Overlap mode gathers every interactable within detectionRadius; the ray mode casts
            // along transform.forward up to raycastDistance and takes only the first hit.
            if (config.usePhysicsOverlap)
            {
                var colliders = Physics.OverlapSphere(
                    transform.position,
                    config.detectionRadius,
                    config.interactableLayers,
                    config.triggerInteraction
                );

                foreach (var col in colliders)
                {
                    // TryGetComponent looks only on the collider's own GameObject, so an
                    // interactable on a parent is not found through a child collider.
                    if (col.TryGetComponent<IInteractable>(out var interactable))
                    {
                        detectedInteractables.Add(interactable);
                    }
                }
            }
            else
            {
                Ray ray = new Ray(transform.position, transform.forward);
                if (Physics.Raycast(ray, out RaycastHit hit, config.raycastDistance, config.interactableLayers))
                {
                    if (hit.collider.TryGetComponent<IInteractable>(out var interactable))
                    {
                        detectedInteractables.Add(interactable);
                    }
                }
            }

            // Enter and exit come from diffing against last frame's set, so this must run before
            // CurrentInteractables is replaced. Example: last frame {A, B}, now {B, C}: A gets
            // HoverEnd, C gets Hover, B gets neither.
            foreach (var exitingInteractable in CurrentInteractables.Except(detectedInteractables))
            {
                exitingInteractable.OnInteractionHoverEnd(this);
            }

            foreach (var newInteractable in detectedInteractables.Except(CurrentInteractables))
            {
                newInteractable.OnInteractionHover(this);
            }

            CurrentInteractables.Clear();
            CurrentInteractables.UnionWith(detectedInteractables);
            // The target becomes null when no detected interactable qualifies, which makes input
            // handling return early.
            CurrentTarget = InteractionManager.Instance.GetBestInteractable(this, CurrentInteractables);
        }

        protected virtual void HandleInteractionInput()
        {
            if (CurrentTarget == null) return;

            bool interactionTriggered = false;

            if (config.useCustomInput)
            {
                interactionTriggered = HandleCustomInput();
            }
            else
            {
                // Uses the legacy Input API with the configured key; a subclass that sets
                // useCustomInput supplies its own trigger by overriding HandleCustomInput.
                interactionTriggered = Input.GetKeyDown(config.primaryInteractionKey);
            }

            if (interactionTriggered)
            {
                StartInteraction(CurrentTarget);
            }
        }

        protected virtual bool HandleCustomInput()
        {
            return false;
        }

        public virtual void StartInteraction(IInteractable interactable)
        {
            if (!CanInteractWith(interactable)) return;

            var result = interactable.OnInteractionStart(this);
            if (result.Success)
            {
                InteractionManager.Instance.RegisterActiveInteraction(this, interactable);
            }
        }

        public virtual void EndInteraction(IInteractable interactable)
        {
            // End is sent and unregistered unconditionally; the manager ignores an interaction it
            // has no record of.
            interactable.OnInteractionEnd(this);
            InteractionManager.Instance.UnregisterActiveInteraction(this, interactable);
        }

        public virtual bool CanInteractWith(IInteractable interactable)
        {
            // A disabled component refuses everything; with no validators added, All returns true.
            if (!enabled) return false;

            return Validators.All(validator => validator.Validate(this, interactable));
        }

        public void AddValidator(IInteractionValidator validator)
        {
            Validators.Add(validator);
        }

        public void RemoveValidator(IInteractionValidator validator)
        {
            Validators.Remove(validator);
        }
    }
}
