using System;

namespace Player.Settings
{
    /// <summary>
    /// No VFX settings are read yet.
    /// </summary>
    [Serializable]
    public class PlayerVFXSettings
    {
    }
}
