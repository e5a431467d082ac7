/*
 * Dash tuning: DashingSpeed scales the impulse per physics step, and CoolDownDashTime is the
 * seconds before the next dash.
 */
using System;
using UnityEngine;

namespace Player
{
    [Serializable]
    public class PlayerDashingSettings
    {
        public float DashingDelay;
        public float DashingTime;
        public float DashingSpeed;
        public float CoolDownDashTime;
    }
}
