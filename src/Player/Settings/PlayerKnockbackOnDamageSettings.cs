using System;
using UnityEngine;

namespace Player.Settings
{
    /// <summary>
    /// KnockbackModifierOffset is added to every knockback direction before KnockbackPower scales
    /// it.
    /// </summary>
    [Serializable]
    public class PlayerKnockbackOnDamageSettings
    {
        public float KnockbackDuration;
        public float KnockbackPower;
        public Vector2 KnockbackModifierOffset;
    }
}
