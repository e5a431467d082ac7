namespace AlriVia.Scripts.Core.InteractionSystem.Interfaces
{
    /// <summary>
    /// One rule an interaction must pass; interactors, interactables and the manager each keep a
    /// list, and every validator in it must return true.
    /// </summary>
    public interface IInteractionValidator
    {
        bool Validate(IInteractor interactor, IInteractable interactable);
    }
}
