using System;

namespace Player.Settings
{
    /// <summary>
    /// Attack timings and cooldowns, in seconds.
    /// </summary>
    [Serializable]
    public class PlayerAttackSettings
    {
        public float TimeForConcatenatedAttack;
        public float TimeAnimationSimpleAttack;
        public float CoolDownSimpleAttack;
        public float CoolDownSpecialAttack;
    }
}
