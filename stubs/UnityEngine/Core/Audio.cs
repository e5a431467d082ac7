// Part of the stand-in for Unity (not Unity's code): audio without a device. A source "plays" for the
// clip's length divided by its pitch, in game time.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
    }

    public enum FFTWindow
    {
        BlackmanHarris = 5,
    }

    public sealed class AudioClip : Object
    {
        private int m_Samples, m_Frequency;

        /// <summary>
        /// The channel count and stream flag are ignored here and the clip keeps only samples and
        /// frequency; Unity also stores the channel count, though in both length is samples over
        /// frequency.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };

        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] internal AudioClip m_Clip;
        [SerializeField] internal float m_Volume = 1f;
        [SerializeField] internal float m_Pitch = 1f;
        [SerializeField] internal bool m_Loop;
        [SerializeField] internal bool m_PlayOnAwake = true;
        [SerializeField] internal float m_SpatialBlend;
        [SerializeField] internal AudioRolloffMode m_RolloffMode;
        [SerializeField] internal float m_MinDistance = 1f;
        [SerializeField] internal float m_MaxDistance = 500f;
        [SerializeField] internal Audio.AudioMixerGroup m_Output;
        private bool m_Playing;
        private double m_PlayEnd, m_OneShotEnd;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp01(value); }
        public AudioRolloffMode rolloffMode { get => m_RolloffMode; set => m_RolloffMode = value; }
        public float minDistance { get => m_MinDistance; set => m_MinDistance = value; }
        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }

        // True while the clip (unless it loops, until its length / pitch has passed) or a one-shot plays.
        public bool isPlaying =>
            m_EnableSent && ((m_Playing && (m_Loop || Time.s_Time < m_PlayEnd)) || Time.s_Time < m_OneShotEnd);

        private double EndOf(AudioClip clip) =>
            m_Pitch == 0f ? double.PositiveInfinity : Time.s_Time + clip.length / Math.Abs(m_Pitch);

        public void Play()
        {
            if (!m_EnableSent)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Clip == null) return;
            m_Playing = true;
            m_PlayEnd = EndOf(m_Clip);
        }

        public void Stop()
        {
            m_Playing = false;
            m_OneShotEnd = 0;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>
        /// volumeScale is ignored here, since nothing is mixed; in Unity it scales the one-shot's
        /// loudness relative to the source's volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!m_EnableSent)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            m_OneShotEnd = Math.Max(m_OneShotEnd, EndOf(clip));
        }

        // Without a device the spectrum is silence.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples, 0, samples.Length);

        internal override void EngineEnable()
        {
            if (m_PlayOnAwake) Play();
        }

        internal override void EngineDisable() => Stop();
    }

    /// <summary>
    /// Both filters are empty here and change nothing; in Unity these filters have settings and
    /// alter the sound of the source on their object.
    /// </summary>
    public sealed class AudioDistortionFilter : Behaviour { }

    public sealed class AudioHighPassFilter : Behaviour { }
}

namespace UnityEngine.Audio
{
    // Unity makes these inside an AudioMixer asset; the stand-in lets the host make them directly.
    public class AudioMixerGroup : Object { }
}
