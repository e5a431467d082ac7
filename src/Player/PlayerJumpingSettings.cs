/*
 * Jump tuning plus the ground probe setup: GroundCheckPivot is the cast origin, and only hits
 * below it on GroundCheckLayerMask count as ground.
 */
using System;
using UnityEngine;

namespace Player
{
    [Serializable]
    public class PlayerJumpingSettings
    {
        public float VerticalSpeed;
        public float VerticalImpulse;
        public float VerticalSpeedDecelerator;
        public float DelayJumpTime;
        public float CoyoteTimeFalling;
        public float CoyoteTimeDoubleJump;
        public Transform GroundCheckPivot;
        public float GroundCheckDistance = 2;
        public LayerMask GroundCheckLayerMask;
    }
}
