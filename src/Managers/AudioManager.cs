using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Plays one-shot sound effects on one AudioSource; callers reach it through instance.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager instance;

        [SerializeField] private AudioSource audioSource;

        /// <summary>
        /// The last AudioManager to wake becomes the instance.
        /// </summary>
        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// PlayOneShot lets clips overlap, so a new effect does not cut off the previous one.
        /// </summary>
        public void PlayAudioClip(AudioClip clip)
        {
            audioSource.PlayOneShot(clip);
        }
    }
}
