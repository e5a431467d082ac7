/*
 * Holds the sound entries that SoundManager indexes by SoundType's integer value, plus a runtime
 * name-to-clip map that Unity does not serialize. When edited in the Inspector, it fills in
 * missing or inconsistent entry fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace AlriVia.Scripts.Core.SoundManager {
    [CreateAssetMenu(fileName = "SoundDatabase", menuName = "AlriVia/Sound Database")]
    public class SoundsSo : ScriptableObject
    {
        
        [Tooltip("Array of all available sound configurations")]
        public SoundList[] sounds = Array.Empty<SoundList>();

        private Dictionary<string, AudioClip> _dynamicClips = new Dictionary<string, AudioClip>();

        public void AddDynamicClip(string clipName, AudioClip clip)
        {
            if (string.IsNullOrEmpty(clipName) || clip == null) return;
            // Empty names and null clips are ignored; an existing name is overwritten.
            _dynamicClips[clipName] = clip;
        }

        public void RemoveDynamicClip(string clipName)
        {
            if (_dynamicClips.ContainsKey(clipName))
            {
                _dynamicClips.Remove(clipName);
            }
        }

        public AudioClip GetDynamicClip(string clipName)
        {
            return _dynamicClips.TryGetValue(clipName, out var clip) ? clip : null;
        }

        public void ClearDynamicClips()
        {
            _dynamicClips.Clear();
        }
        
        private void OnValidate()
        {
            // Ensure all SoundTypes have a corresponding entry
            for (int i = 0; i < sounds.Length; i++)
            {
                // Only entries whose index matches a defined SoundType value get a name, and only
                // if their name is empty.
                if (string.IsNullOrEmpty(sounds[i].name) && Enum.IsDefined(typeof(SoundType), i))
                {

                    sounds[i].name = ((SoundType)i).ToString();
                }

                if (sounds[i].maxDistance < sounds[i].minDistance)
                {
                    // A maximum below the minimum is moved just above it: min 5 and max 3 becomes
                    // max 6.
                    sounds[i].maxDistance = sounds[i].minDistance + 1f;
                }

                if (sounds[i].falloffCurve == null || sounds[i].falloffCurve.length == 0)
                {
                    // A missing or empty curve gets a straight line from 1 at time 0 down to 0 at
                    // time 1.
                    sounds[i].falloffCurve = AnimationCurve.Linear(0, 1, 1, 0);
                }
            }
        }
    }
}
