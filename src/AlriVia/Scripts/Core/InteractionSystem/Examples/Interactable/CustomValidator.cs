/*
 * Adapts any function of interactor and interactable into a validator, so a one-off rule can join
 * an interactor's or the manager's validator list without a new class.
 */
using System;
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Examples.Interactable
{
    public class CustomValidator : IInteractionValidator
    {
        private readonly Func<IInteractor, IInteractable, bool> _validationFunc;
    
        public CustomValidator(Func<IInteractor, IInteractable, bool> validationFunc)
        {
            _validationFunc = validationFunc;
        }

        public bool Validate(IInteractor interactor, IInteractable interactable)
        {
            return _validationFunc(interactor, interactable);
        }
    }
}
