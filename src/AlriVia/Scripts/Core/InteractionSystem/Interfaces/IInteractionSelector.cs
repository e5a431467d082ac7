using System.Collections.Generic;

namespace AlriVia.Scripts.Core.InteractionSystem.Interfaces
{
    /// <summary>
    /// Picks the interactor's target among the valid interactables, or null when there is none.
    /// </summary>
    public interface IInteractionSelector
    {
        IInteractable SelectBestInteractable(IInteractor interactor, IEnumerable<IInteractable> interactables);
    }
}
