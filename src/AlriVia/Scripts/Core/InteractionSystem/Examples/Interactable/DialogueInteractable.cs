/*
 * Starts a dialogue from an interaction. After the base start succeeds, it looks up the first
 * DialogueSystem object and hands it the dialogue id, and it can be limited to a single successful
 * trigger.
 */
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;
using UnityEngine;

namespace AlriVia.Scripts.Core.InteractionSystem.Examples.Interactable
{
    public class DialogueInteractable : InteractableBase
    {
        [SerializeField] private string dialogueId;
        [SerializeField] private bool oneTimeDialogue;

        private bool _hasTriggeredDialogue;

        public override InteractionResult OnInteractionStart(IInteractor interactor)
        {
            // Checked before the base start, so a repeat of a one-time dialogue is refused without
            // running the base logic.
            if (oneTimeDialogue && _hasTriggeredDialogue)
            {
                return InteractionResult.Failed("Dialogue already triggered");
            }
        
            var result = base.OnInteractionStart(interactor);
            if (!result.Success) return result;
        
            // Example dialogue system integration
            var dialogueSystem = Object.FindFirstObjectByType<DialogueSystem>();
            if (dialogueSystem != null)
            {
                dialogueSystem.StartDialogue(dialogueId, this);
                // The trigger flag is set only when a dialogue system was found, so a one-time
                // dialogue attempted while none exists can still fire later.
                _hasTriggeredDialogue = true;
                return InteractionResult.Succeeded("Started dialogue");
            }
        
            return result;
        }
    }

    internal class DialogueSystem : Object
    {
        public void StartDialogue(string id, InteractableBase interactor)
        {
        }
    }
}
