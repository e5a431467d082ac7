/*
 * Contract for an object that can start, end and check interactions with an interactable, exposing
 * its transform and configuration.
 */
using UnityEngine;

namespace AlriVia.Scripts.Core.InteractionSystem.Interfaces
{
    public interface IInteractor
    {
        Transform Transform { get; }
        InteractorConfig Config { get; }
        
        void StartInteraction(IInteractable interactable);
        void EndInteraction(IInteractable interactable);
        bool CanInteractWith(IInteractable interactable);
    }
}
