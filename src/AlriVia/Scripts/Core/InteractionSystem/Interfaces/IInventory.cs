namespace AlriVia.Scripts.Core.InteractionSystem.Interfaces
{
    /// <summary>
    /// The interactor's inventory, found as a component on its GameObject. The game using the
    /// interaction system implements it.
    /// </summary>
    public interface IInventory
    {
        bool HasItem(string itemId);

        /// <summary>
        /// Returns false when the items do not fit.
        /// </summary>
        bool AddItem(string itemId, int quantity);
    }
}
