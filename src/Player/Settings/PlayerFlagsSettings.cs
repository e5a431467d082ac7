using System;

namespace Player.Settings
{
    /// <summary>
    /// Runtime flags shared by Player, its states and GameManager; serialized so they show in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class PlayerFlagsSettings
    {
        public bool IsDoubleJumping;
        public bool CanDash;
        public bool IsFalling;
        public bool IsDashing;
        public bool AttackSimpleRequest;
        public bool AttackSpecialRequest;
        public bool IsAttacking;
        public bool JumpAvailable;
        public bool Landed;
        public bool IsJumping;
        public bool WasJumping;
        public bool DecelerateAir;
        public bool Interacting;
    }
}
