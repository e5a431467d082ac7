namespace AlriVia.Scripts.Core.InteractionSystem
{
    /// <summary>
    /// How an interaction plays out: a single use, a continuous one (e.g. carrying), a timed hold
    /// or an on/off toggle.
    /// </summary>
    public enum InteractionType
    {
        Single,
        Continuous,
        Hold,
        Toggle
    }
}
