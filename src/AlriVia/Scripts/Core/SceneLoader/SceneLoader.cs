/*
 * Loads a scene by name using a lookup of per-scene configs. For each load it can fade a canvas,
 * add a loading screen and raise progress and tip events while the target scene loads. Callers
 * await LoadSceneAsync, and isLoading lets only one load run at a time. The started and completed
 * events bracket each accepted load. The lookup is built at singleton setup and can be edited at
 * runtime.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
namespace AlriVia.Scripts.Core.SceneLoader {
    public class SceneLoader : Singleton<SceneLoader>
    {
        [SerializeField] private SceneLoadConfig[] sceneConfigs;
        [SerializeField] private string loadingSceneName = "JamLoadingScreen";
        [SerializeField] private CanvasGroup fadeCanvasGroup; // For fading effect during transitions

        public event Action<float> OnLoadProgressChanged;
        public event Action<string> OnLoadingTipChanged;
        public event Action OnLoadStarted;
        public event Action OnLoadCompleted;

        private bool isLoading;
        private Dictionary<string, SceneLoadConfig> configLookup;

        protected override void OnSingletonSetup()
        {
            InitializeConfigLookup();
        }

        private void InitializeConfigLookup()
        {
            configLookup = new Dictionary<string, SceneLoadConfig>();
            foreach (var config in sceneConfigs)
            {
                if (config != null)
                {
                    // A duplicate sceneName overwrites the earlier entry, so the last config in
                    // the array wins; null entries are skipped.
                    configLookup[config.sceneName] = config;
                }
            }
        }

        public async Task LoadSceneAsync(string sceneName)
        {
            if (isLoading)
            {
                Debug.LogWarning("Scene load already in progress!");
                return;
            }

            // Set before the config check so that a second call made during this one is rejected;
            // every later return path clears it again.
            isLoading = true;
            
            if (!configLookup.TryGetValue(sceneName, out SceneLoadConfig config))
            {
                Debug.LogError($"No configuration found for scene: {sceneName}");
                isLoading = false;
                return;
            }

            // Raised only for a known scene; OnLoadCompleted in the finally block pairs with it
            // even if a step throws.
            OnLoadStarted?.Invoke();

            try
            {
                // Start fade out
                if (config.showLoadingScreen)
                {
                    await FadeOut(config.fadeColor, config.fadeSpeed);
                    
                    // Load loading screen
                    await LoadLoadingScreen();
                    
                    // Update loading tip
                    OnLoadingTipChanged?.Invoke(config.loadingTip);
                }

                // Real time, unaffected by Time.timeScale, so minimumLoadTime counts wall-clock
                // seconds even while the game is paused.
                float startTime = Time.realtimeSinceStartup;

                // Start loading the actual scene
                AsyncOperation loadOperation = SceneManager.LoadSceneAsync(sceneName);
                // Holding activation keeps the new scene from replacing the current ones until the
                // check below allows it.
                loadOperation.allowSceneActivation = false;

                // Update progress while respecting minimum load time
                while (!loadOperation.isDone)
                {
                    // Raw progress stops at 0.9 until activation is allowed
                    float progress = loadOperation.progress / 0.9f;
                    // Dividing by 0.9 maps the raw range onto 0 to 1: a raw 0.45 is reported as
                    // 0.5, and a raw 0.9 as 1.
                    OnLoadProgressChanged?.Invoke(progress);

                    // Check if we can finish loading
                    if (loadOperation.progress >= 0.9f && 
                        Time.realtimeSinceStartup - startTime >= config.minimumLoadTime)
                    {
                        // Both conditions must hold: with minimumLoadTime 2 and the scene ready
                        // after 0.5 s, the bar sits at 1 for about 1.5 s more.
                        loadOperation.allowSceneActivation = true;
                    }

                    // Hands control back between polls so the wait does not block the game loop.
                    await Task.Yield();
                }

                // The Single load has already closed the loading screen; only the fade is left
                if (config.showLoadingScreen)
                {
                    await FadeIn(config.fadeSpeed);
                }
            }
            finally
            {
                isLoading = false;
                OnLoadCompleted?.Invoke();
            }
        }

        private async Task FadeOut(Color fadeColor, float fadeSpeed)
        {
            // Without a canvas group both fades are skipped, and the load goes on with no visual
            // transition.
            if (fadeCanvasGroup == null) return;

            fadeCanvasGroup.alpha = 0;
            fadeCanvasGroup.gameObject.SetActive(true);

            float elapsedTime = 0;
            // Alpha rises by fadeSpeed per second of scaled time, so a fadeSpeed of 2 reaches full
            // opacity in about half a second.
            while (elapsedTime < 1f)
            {
                elapsedTime += Time.deltaTime * fadeSpeed;
                fadeCanvasGroup.alpha = Mathf.Clamp01(elapsedTime);
                await Task.Yield();
            }
        }

        private async Task FadeIn(float fadeSpeed)
        {
            if (fadeCanvasGroup == null) return;

            float elapsedTime = 1f;
            while (elapsedTime > 0)
            {
                elapsedTime -= Time.deltaTime * fadeSpeed;
                fadeCanvasGroup.alpha = Mathf.Clamp01(elapsedTime);
                await Task.Yield();
            }

            fadeCanvasGroup.gameObject.SetActive(false);
        }

        private async Task LoadLoadingScreen()
        {
            var loadOperation = SceneManager.LoadSceneAsync(loadingSceneName, LoadSceneMode.Additive);
            while (!loadOperation.isDone)
            {
                await Task.Yield();
            }
        }

        private async Task UnloadLoadingScreen()
        {
            var unloadOperation = SceneManager.UnloadSceneAsync(loadingSceneName);
            while (!unloadOperation.isDone)
            {
                await Task.Yield();
            }
        }

        // Additional utility methods
        public void AddSceneConfig(SceneLoadConfig config)
        {
            if (config != null)
            {
                // Replaces any config already stored under the same sceneName; a null config is
                // ignored.
                configLookup[config.sceneName] = config;
            }
        }

        public void RemoveSceneConfig(string sceneName)
        {
            configLookup.Remove(sceneName);
        }

        public SceneLoadConfig GetSceneConfig(string sceneName)
        {
            configLookup.TryGetValue(sceneName, out SceneLoadConfig config);
            // Null when no config is registered under the name.
            return config;
        }
    }
}
