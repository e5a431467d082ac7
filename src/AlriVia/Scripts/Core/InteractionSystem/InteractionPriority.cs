namespace AlriVia.Scripts.Core.InteractionSystem
{
    /// <summary>
    /// Higher values win when several interactables are valid; keep the members in ascending order.
    /// </summary>
    public enum InteractionPriority
    {
        Low,
        Normal,
        High
    }
}
