/*
 * Accepts an interactable when the distance between the two transforms' pivots is at most its
 * interactionRadius, boundary included; collider size plays no part.
 */
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Validators
{
    public class DistanceValidator : IInteractionValidator
    {
        public bool Validate(IInteractor interactor, IInteractable interactable)
        {
            float distance = UnityEngine.Vector3.Distance(interactor.Transform.position, interactable.Transform.position);
            return distance <= interactable.Config.interactionRadius;
        }
    }
}
