/*
 * Plays sounds from a database asset through a pool of child AudioSources. It caps how many play
 * at once and lets a higher-priority request displace the lowest-ranked one. Each active source
 * has a SoundPriorityInfo entry with its requested priority, category and base volume. Every frame
 * Update rescores spatial sources by distance, muffles them when geometry blocks the camera's line
 * to them, samples spectrum data and returns finished sources. ReturnToPool is the single way
 * back, clearing the source from every per-source map. Static methods go through Instance and do
 * nothing, or return null, when no instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

namespace AlriVia.Scripts.Core.SoundManager {
    [RequireComponent(typeof(AudioSource))]
    public class SoundManager : Singleton<SoundManager>
    {
        #region Singleton Setup

        private AudioSource _defaultSource;
        private Queue<AudioSource> _audioSourcePool;
        [SerializeField, Tooltip("Initial size of the audio source pool")]
        private int initialPoolSize = 10;
        /// <summary>
        /// Sources currently handed out; each has an entry in _sourcePriorities until ReturnToPool
        /// removes it.
        /// </summary>
        private List<AudioSource> _activeSources;
        /// <summary>
        /// Per-category multipliers kept in 0 to 1; a category with no entry counts as 1.
        /// </summary>
        private Dictionary<string, float> _categoryVolumes;
        [SerializeField, Tooltip("Maximum number of simultaneous sounds")]
        private int maxSimultaneousSounds = 20;

        /// <summary>
        /// Builds every collection the other members read and then fills the pool; the rest of the
        /// class assumes this has run.
        /// </summary>
        protected override void OnSingletonSetup()
        {
            _defaultSource = GetComponent<AudioSource>();
            _audioSourcePool = new Queue<AudioSource>();
            _activeSources = new List<AudioSource>();
            _categoryVolumes = new Dictionary<string, float>();
            
            _priorityQueue = new PriorityQueue<AudioSource>();
            _sourcePriorities = new Dictionary<AudioSource, SoundPriorityInfo>();
            _clipCache = new Dictionary<string, AudioClip>();
            _spectrumData = new Dictionary<AudioSource, float[]>();
            
            // Pre-populate the pool
            InitializeAudioPool();
        }

        #endregion
        
        #region Updates

        [SerializeField, Tooltip("Scriptable Object containing all sound configurations")]
        private SoundsSo soundDatabase;
        [SerializeField, Tooltip("Default crossfade duration in seconds")]
        private float defaultCrossFadeDuration = 1.0f;

        /// <summary>
        /// Cleanup runs last, so the passes before it still see sources that stopped this frame.
        /// </summary>
        private void Update()
        {
            UpdatePriorities();
            ProcessOcclusion();
            UpdateVisualizationData();
            CleanupFinishedSounds();
        }

        private void InitializeAudioPool()
        {
            for (int i = 0; i < initialPoolSize; i++)
            {
                CreatePooledAudioSource();
            }
        }

        private void CreatePooledAudioSource()
        {
            // Each source gets its own child object of the manager, so it can be placed in the
            // world for 3D sounds.
            GameObject obj = new GameObject($"PooledAudioSource_{_audioSourcePool.Count}");
            obj.transform.SetParent(transform);
            AudioSource source = obj.AddComponent<AudioSource>();
            source.playOnAwake = false;
            _audioSourcePool.Enqueue(source);
        }
        #endregion
        #region Pooling
        
private AudioSource GetAudioSource(int priority = 0, bool isMusic = false)
{
    AudioSource source;
    
    // Check if we need to manage active sounds
    if (_audioSourcePool.Count == 0)
    {
        // The pool grows freely until maxSimultaneousSounds sources are active; past that, a new
        // source is made only by displacing another.
        if (_activeSources.Count >= maxSimultaneousSounds)
        {
            // Find lowest priority non-music sound to potentially replace
            var lowestPrioritySource = FindLowestPrioritySource();
            // The candidate is chosen by CalculatePriority's score, but the test uses its stored
            // requested priority: a request of 5 displaces a candidate stored at 3 but not one at
            // 5.
            if (lowestPrioritySource != null && 
                _sourcePriorities[lowestPrioritySource].Priority < priority)
            {
                // Fade out and return the lowest priority source to pool
                FadeOutAndStop(lowestPrioritySource, 0.2f);
                CreatePooledAudioSource();
            }
            else
            {
                return null; // Can't create new source, all current sounds have higher priority
            }
        }
        else
        {
            CreatePooledAudioSource();
        }
    }

    source = _audioSourcePool.Dequeue();
    _activeSources.Add(source);
    // Volume starts at 1 and feeds CalculatePriority's volume term; PlaySound fills in Category,
    // BaseVolume and Distance afterwards.
    _sourcePriorities[source] = new SoundPriorityInfo 
    { 
        Priority = priority,
        Volume = 1f,
        IsMusic = isMusic
    };
    return source;
}
private void ReturnToPool(AudioSource source)
{
    // A source that is no longer active is already in the pool: a second return (two fades, or
    // a fade and StopAllSounds) would queue it twice.
    if (source == null || !_activeSources.Contains(source)) return;
    
    // Clears clip, mixer group, 3D blend and position so the next user starts from a neutral
    // source.
    source.Stop();
    source.clip = null;
    source.outputAudioMixerGroup = null;
    source.spatialBlend = 0f;
    source.gameObject.transform.position = transform.position;
    _activeSources.Remove(source);
    _sourcePriorities.Remove(source);
    _spectrumData.Remove(source);
    _audioSourcePool.Enqueue(source);
}
        #endregion

        #region Cross fading logic

        /// <summary>
        /// Picks a random clip from the entry at the enum's integer value, so the database array
        /// must be ordered to match SoundType. The returned task is already complete; null means no
        /// instance, an empty entry or no free source.
        /// </summary>
        public static Task<AudioSource> PlaySound(SoundType soundType, 
    Vector3? position = null, 
    float volume = 1f, 
    float pitch = 1f,
    int priority = 0,
    bool isMusic = false)
{
    if (!Instance) return Task.FromResult<AudioSource>(null);
    
    var soundData = Instance.soundDatabase.sounds[(int)soundType];
    if (soundData.sounds == null || soundData.sounds.Length == 0) return Task.FromResult<AudioSource>(null);

    AudioSource source = Instance.GetAudioSource(priority, isMusic);
    if (source == null) return Task.FromResult<AudioSource>(null);

    AudioClip clip = soundData.sounds[Random.Range(0, soundData.sounds.Length)];
    
    source.clip = clip;
    source.outputAudioMixerGroup = soundData.mixer;
    // Final volume is call volume × entry volume × category volume: 0.5 × 0.8 × 0.5 gives 0.2,
    // while BaseVolume keeps 0.4 so later category or occlusion changes rescale from it.
    source.volume = volume * soundData.volume * 
                    Instance._categoryVolumes.GetValueOrDefault(soundData.category, 1f);
    source.pitch = pitch;
    Instance._sourcePriorities[source].Category = soundData.category;
    Instance._sourcePriorities[source].BaseVolume = volume * soundData.volume;

    if (position.HasValue)
    {
        // 3D sounds get linear rolloff between the entry's min and max distances, and their
        // starting distance to the main camera is stored for scoring.
        source.transform.position = position.Value;
        source.spatialBlend = 1f;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.minDistance = soundData.minDistance;
        source.maxDistance = soundData.maxDistance;
        
        // Update priority info
        Instance._sourcePriorities[source].Distance = 
            Vector3.Distance(position.Value, Camera.main.transform.position);
    }
    else
    {
        // 2D sounds skip occlusion and distance rescoring, which both test for spatialBlend above
        // 0.
        source.spatialBlend = 0f;
    }

    source.Play();
    return Task.FromResult(source);
}
        
        public static async Task CrossFade(AudioSource sourceA, AudioSource sourceB, float duration = -1)
        {
            if (!Instance) return;
            await Instance.CrossFadeInternal(sourceA, sourceB, duration);
        }

        private async Task CrossFadeInternal(AudioSource sourceA, AudioSource sourceB, float duration)
        {
            // A negative duration, the default, selects defaultCrossFadeDuration.
            if (duration < 0) duration = defaultCrossFadeDuration;

            float startVolA = sourceA.volume;
            float startVolB = sourceB.volume;
            // sourceB fades in from silence up to the volume it had before the call, while sourceA
            // fades to silence over the same span of scaled time.
            sourceB.volume = 0;
            sourceB.Play();

            float startTime = Time.time;
            while (Time.time - startTime < duration)
            {
                float t = (Time.time - startTime) / duration;
                sourceA.volume = Mathf.Lerp(startVolA, 0, t);
                sourceB.volume = Mathf.Lerp(0, startVolB, t);
                await Task.Yield();
            }

            // Only sourceA goes back to the pool; sourceB keeps playing.
            sourceA.Stop();
            ReturnToPool(sourceA);
        }
        #endregion

        #region Updates
        [SerializeField, Tooltip("Maximum occlusion effect (volume reduction)")]
        private float maxOcclusionEffect = 0.8f;
        [SerializeField, Tooltip("Layer mask for sound occlusion")]
        private LayerMask occlusionMask;

        private PriorityQueue<AudioSource> _priorityQueue;
        private Dictionary<AudioSource, SoundPriorityInfo> _sourcePriorities;
        
        private Dictionary<string, AudioClip> _clipCache;
        private const int MaxCacheSize = 50;
        private Dictionary<AudioSource, float[]> _spectrumData;
        private const int SpectrumSamples = 256;
        private class SoundPriorityInfo
        {
            public int Priority { get; set; }
            public float Distance { get; set; }
            public float Volume { get; set; }
            public bool IsMusic { get; set; }
            public string Category { get; set; }
            /// <summary>
            /// The call's volume times the entry's, before the category and occlusion.
            /// </summary>
            public float BaseVolume { get; set; }
        }
        private void UpdatePriorities()
        {
            // Iterates a copy, since FadeOutAndStop returns sources to the pool and so changes
            // _activeSources.
            foreach (var source in _activeSources.ToList())
            {
                if (source.isPlaying)
                {
                    var info = _sourcePriorities[source];
                    if (source.spatialBlend > 0)
                    {
                        float distance = Vector3.Distance(
                            source.transform.position, 
                            Camera.main.transform.position);
                        info.Distance = distance;
                        
                        // Recalculate priority based on current factors
                        int newPriority = CalculatePriority(info);
                        
                        // Handle priority changes
                        if (_activeSources.Count > maxSimultaneousSounds && 
                            newPriority < GetLowestAllowedPriority())
                        {
                            // Only playing spatial sources are evicted here, and only while more
                            // than maxSimultaneousSounds are active and this source scores below
                            // GetLowestAllowedPriority.
                            FadeOutAndStop(source, 0.2f);
                        }
                    }
                }
            }
        }
        private void ProcessOcclusion()
        {
            foreach (var source in _activeSources)
            {
                if (source.spatialBlend <= 0) continue;

                Vector3 listenerPos = Camera.main.transform.position;
                Vector3 sourcePos = source.transform.position;
                Vector3 direction = (sourcePos - listenerPos).normalized;
                float distance = Vector3.Distance(listenerPos, sourcePos);

                // v is the unmuffled volume (base × category), so it comes back once nothing blocks it.
                var info = _sourcePriorities[source];
                float targetVolume = info.BaseVolume * _categoryVolumes.GetValueOrDefault(info.Category, 1f);
                // The ray runs from the camera toward the source and stops at its distance, so
                // only occlusionMask geometry between them counts.
                if (Physics.Raycast(listenerPos, direction, out RaycastHit hit, distance, occlusionMask))
                {
                    // Nearer blockers muffle more: with distance 10 and a hit at 2,
                    // occlusionAmount is 0.8, and with maxOcclusionEffect 0.8 the target drops to
                    // 0.36 of the unmuffled volume.
                    float occlusionAmount = 1 - (hit.distance / distance);
                    targetVolume = Mathf.Lerp(
                        targetVolume, 
                        targetVolume * (1 - maxOcclusionEffect), 
                        occlusionAmount);
                }
                // Eases toward the target instead of jumping, closing deltaTime × 5 of the
                // remaining gap each frame, about 8% at 60 fps.
                source.volume = Mathf.Lerp(source.volume, targetVolume, Time.deltaTime * 5f);
            }
        }
        
        private void UpdateVisualizationData()
        {
            foreach (var source in _activeSources)
            {
                if (!_spectrumData.ContainsKey(source))
                {
                    // The buffer is created once per source and overwritten every frame;
                    // ReturnToPool drops it.
                    _spectrumData[source] = new float[SpectrumSamples];
                }

                source.GetSpectrumData(_spectrumData[source], 0, FFTWindow.BlackmanHarris);
            }
        }
        
        #endregion
        
        #region Caching System
        public static async Task<AudioClip> LoadAudioClip(string path)
        {
            if (!Instance) return null;
            return await Instance.LoadAudioClipInternal(path);
        }

        private async Task<AudioClip> LoadAudioClipInternal(string path)
        {
            if (_clipCache.ContainsKey(path))
            {
                return _clipCache[path];
            }

            // Manage cache size
            if (_clipCache.Count >= MaxCacheSize)
            {
                // When the cache is full, it evicts whichever key the dictionary enumerates first
                // before loading the new clip.
                var oldestEntry = _clipCache.Keys.First();
                _clipCache.Remove(oldestEntry);
            }

            // Load the clip
            ResourceRequest request = Resources.LoadAsync<AudioClip>(path);
            while (!request.isDone)
            {
                await Task.Yield();
            }

            AudioClip clip = request.asset as AudioClip;
            // A failed load is not cached, so the same path is tried again on the next call.
            if (clip != null)
            {
                _clipCache[path] = clip;
            }

            return clip;
        }

        public static float[] GetVisualizationData(AudioSource source)
        {
            if (!Instance || !Instance._spectrumData.ContainsKey(source))
                return null;

            // Returns the live buffer, which UpdateVisualizationData overwrites each frame; null
            // for sources with no data yet or already returned.
            return Instance._spectrumData[source];
        }
        #endregion

        #region Priority

        /// <summary>
        /// Score = requested priority + 1000 for music + distance bonus + volume term: priority 5
        /// at distance 20 with Volume 1 gives 5 + 300 + 100 = 405; the distance bonus is 0 beyond
        /// 50 units.
        /// </summary>
        private int CalculatePriority(SoundPriorityInfo info)
        {
            int priority = info.Priority;
            
            // Add priority bonus for music
            if (info.IsMusic) priority += 1000;
            
            // Factor in distance (closer = higher priority)
            priority += Mathf.Max(0, 500 - Mathf.RoundToInt(info.Distance * 10));
            
            // Factor in volume
            priority += Mathf.RoundToInt(info.Volume * 100);
            
            return priority;
        }
        
        private int GetLowestAllowedPriority()
        {
            // Min over no entries would throw; it is called only while more sources than the cap
            // are active.
            return _sourcePriorities.Values.Min(info => CalculatePriority(info));
        }
        
        private AudioSource FindLowestPrioritySource()
        {
            // For an empty map FirstOrDefault yields a default pair whose Key is null, which
            // GetAudioSource treats as no candidate.
            return _sourcePriorities
                .OrderBy(kvp => CalculatePriority(kvp.Value))
                .FirstOrDefault().Key;
        }

        /// <summary>
        /// Callers do not wait on this async void; the volume ramps down over duration seconds of
        /// scaled time, then ReturnToPool runs, which ignores a source already returned.
        /// </summary>
        private async void FadeOutAndStop(AudioSource source, float duration)
        {
            float startVolume = source.volume;
            float startTime = Time.time;

            while (Time.time - startTime < duration)
            {
                float t = (Time.time - startTime) / duration;
                source.volume = Mathf.Lerp(startVolume, 0, t);
                await Task.Yield();
            }

            ReturnToPool(source);
        }
        #endregion
        
        #region Public Interface
        
        public static void StopAllSounds()
        {
            if (!Instance) return;

            // Copies first, because ReturnToPool removes from _activeSources during the loop.
            foreach (var source in Instance._activeSources.ToArray())
            {
                Instance.ReturnToPool(source);
            }
        }

        public static void SetCategoryVolume(string category, float volume)
        {
            if (!Instance) return;

            // Stored clamped to 0 to 1 and applied at once to active sources in that category;
            // spatial ones are then re-eased by ProcessOcclusion.
            Instance._categoryVolumes[category] = Mathf.Clamp01(volume);

            // Update volumes of currently playing sounds in this category
            foreach (var source in Instance._activeSources)
            {
                var info = Instance._sourcePriorities[source];
                
                if (info.Category == category)
                {
                    source.volume = info.BaseVolume * Instance._categoryVolumes[category];
                }
            }
        }

        private void CleanupFinishedSounds()
        {
            // Any active source that is not playing is returned, whether it finished on its own or
            // was stopped elsewhere.
            var sourcesToReturn = _activeSources.Where(s => !s.isPlaying).ToArray();
            foreach (var source in sourcesToReturn)
            {
                ReturnToPool(source);
            }
        }
        #endregion
    }
}
