using UnityEngine;

namespace AlriVia.Scripts.Core.InteractionSystem.Interfaces
{
    /// <summary>
    /// Anything an interactor can hover and use; InteractableBase is the usual implementation.
    /// OnInteractionStart is expected to check CanInteract itself.
    /// </summary>
    public interface IInteractable
    {
        InteractionConfig Config { get; }
        Transform Transform { get; }

        bool CanInteract(IInteractor interactor);
        InteractionResult OnInteractionStart(IInteractor interactor);
        void OnInteractionEnd(IInteractor interactor);
        void OnInteractionHover(IInteractor interactor);
        void OnInteractionHoverEnd(IInteractor interactor);
    }
}
