/*
 * Horizontal movement tuning read by Player: the acceleration force and its clamp, a MaxSpeed cap
 * with an OverMaxSpeedOffset band beyond which speed eases back instead of being clamped, separate
 * ground and air deceleration, a stop threshold on the full velocity magnitude, and an instant cut
 * factor for speeds over ReduceTooMuchVelocityDelta.
 */
using System;
using UnityEngine;

namespace Player
{
    [Serializable]
    public class PlayerHorizontalMovementSettings
    {
        public float Acceleration;
        public float MaxAcceleration;
        public float MaxSpeed;
        public float OverMaxSpeedOffset;
        public float DecelerationGround;
        public float DecelerationAir;
        public float DecelerationOverMaxSpeed;
        [Tooltip("Minimum speed where the player stops")]
        public float StopMovementAtMinimumMagnitude;
        [Tooltip("Se si entra nello stato di decelerazione e la velocità attuale è più alta di questo valore, allora la velocità viene ridotta dal Reducer Velocity")]
        public float ReduceTooMuchVelocityDelta;
        [Tooltip("Riduce istantaneamente la velocità moltiplicandola per questo fattore, quindi se la velocità attuale è di 4.5f e il Reducer Velocity è di 0.8f la velocità verrà impostata a 3.6f per poi iniziare la decelerazione")]
        [Range(0f, 0.99f)]
        public float ReducerVelocity;
    }
}
