/*
 * For interactables that require line of sight, casts a ray from the interactor's pivot to the
 * interactable's pivot and accepts only if nothing on lineOfSightMask is hit along that segment.
 */
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Validators
{
    public class LineOfSightValidator : IInteractionValidator
    {
        public bool Validate(IInteractor interactor, IInteractable interactable)
        {
            if (!interactable.Config.requireLineOfSight) return true;

            var direction = (interactable.Transform.position - interactor.Transform.position).normalized;
            var distance = UnityEngine.Vector3.Distance(interactor.Transform.position, interactable.Transform.position);

            // Any hit counts as blocking, including a collider on the target itself if its layer
            // is in the mask.
            return !UnityEngine.Physics.Raycast(
                interactor.Transform.position,
                direction,
                out _,
                distance,
                interactable.Config.lineOfSightMask
            );
        }
    }
}
