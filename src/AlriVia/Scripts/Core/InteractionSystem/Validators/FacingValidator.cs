/*
 * For interactables that require facing, accepts only when the 3D angle between the interactor's
 * forward and the direction to the target is within maxInteractionAngle; 45 allows a 90-degree
 * cone.
 */
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Validators
{
    public class FacingValidator : IInteractionValidator
    {
        public bool Validate(IInteractor interactor, IInteractable interactable)
        {
            if (!interactable.Config.requiresFacing) return true;

            var directionToTarget = (interactable.Transform.position - interactor.Transform.position).normalized;
            var angle = UnityEngine.Vector3.Angle(interactor.Transform.forward, directionToTarget);
            return angle <= interactable.Config.maxInteractionAngle;
        }
    }
}
