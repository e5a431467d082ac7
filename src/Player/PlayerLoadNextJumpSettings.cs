/*
 * Downward probe reach that lets an airborne jump press be buffered.
 */
using System;
using UnityEngine;

namespace Player
{
    [Serializable]
    public class PlayerLoadNextJumpSettings
    {
        public float GroundCheckDistanceLoadJump;
    }
}
