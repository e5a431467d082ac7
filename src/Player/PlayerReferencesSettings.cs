/*
 * Scene references Player uses for camera shake, the light and mask objects, and the wind particle
 * loop; each must be assigned before the matching Player method runs.
 */
using System;
using Unity.Cinemachine;
using UnityEngine;

namespace Player
{
    [Serializable]
    public class PlayerReferencesSettings
    {
        public GameObject Graphics;
        public CinemachineImpulseSource ImpulseSource;
        public GameObject LightObject;
        public AudioDistortionFilter DistortionFilter;
        public AudioHighPassFilter HighPassFilter;
        public GameObject Mask;
        public Animator MaskAnimator;
        public SpriteRenderer MaskSpriteRenderer;
        public GameObject WindEffect;
        public ParticleSystem WindEffectParticle;
    }
}
