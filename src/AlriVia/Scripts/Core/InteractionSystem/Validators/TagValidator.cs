/*
 * Passes when the interactable lists no required tags; otherwise the interactor must share at
 * least one tag with it, so interactor tags Player and Mage against required Mage pass.
 */
using System.Linq;
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Validators
{
    public class TagValidator : IInteractionValidator
    {
        public bool Validate(IInteractor interactor, IInteractable interactable)
        {
            if (interactable.Config.requiredTags.Length == 0) return true;
        
            return interactor.Config.interactorTags
                .Intersect(interactable.Config.requiredTags)
                .Any();
        }
    }
}
