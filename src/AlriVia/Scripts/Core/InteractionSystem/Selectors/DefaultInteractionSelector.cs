/*
 * Picks the highest-priority interactable, breaks ties by nearest pivot distance, and returns null
 * for an empty sequence. Example: priority 2 at 5 units beats priority 1 at 1 unit.
 */
using System.Collections.Generic;
using System.Linq;
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Selectors
{
    public class DefaultInteractionSelector : IInteractionSelector
    {
        public IInteractable SelectBestInteractable(IInteractor interactor, IEnumerable<IInteractable> interactables)
        {
            return interactables
                .OrderByDescending(i => i.Config.priority)
                .ThenBy(i => UnityEngine.Vector3.Distance(interactor.Transform.position, i.Transform.position))
                .FirstOrDefault();
        }
    }
}
