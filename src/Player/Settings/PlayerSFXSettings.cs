using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player.Settings
{
    /// <summary>
    /// The lists are picked from at random, so each must hold at least one clip.
    /// </summary>
    [Serializable]
    public class PlayerSFXSettings
    {
        public AudioSource AudioSource;
        public AudioClip DashSound;
        public List<AudioClip> JumpSounds;
        public List<AudioClip> LandSounds;
        public List<AudioClip> PlayerDeath;
    }
}
