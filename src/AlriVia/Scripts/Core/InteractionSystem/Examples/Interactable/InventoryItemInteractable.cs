/*
 * Lets an interactor pick this item up into an IInventory component on the interactor's own
 * object, optionally destroying the world object once the add succeeds.
 */
using UnityEngine;
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Examples.Interactable
{
    public class InventoryItemInteractable : InteractableBase
    {
        [SerializeField] private string itemId;
        [SerializeField] private int quantity = 1;
        [SerializeField] private bool destroyOnPickup = true;

        public override InteractionResult OnInteractionStart(IInteractor interactor)
        {
            var result = base.OnInteractionStart(interactor);
            if (!result.Success) return result;

            var inventory = interactor.Transform.GetComponent<IInventory>();
            // An interactor without an inventory still gets the base success result, and nothing
            // is picked up.
            if (inventory == null) return result;

            if (inventory.AddItem(itemId, quantity))
            {
                if (destroyOnPickup)
                {
                    Destroy(gameObject);
                }

                return InteractionResult.Succeeded($"Picked up {quantity} {itemId}");
            }

            // On a refused add, the interactor is taken back out of ActiveInteractors before
            // failing, so the item does not go on counting it.
            ActiveInteractors.Remove(interactor);
            return InteractionResult.Failed("Inventory is full");
        }
    }
}
