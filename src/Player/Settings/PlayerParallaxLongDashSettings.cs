using System;

namespace Player.Settings
{
    /// <summary>
    /// No long-dash settings are read yet.
    /// </summary>
    [Serializable]
    public class PlayerParallaxLongDashSettings
    {
    }
}
