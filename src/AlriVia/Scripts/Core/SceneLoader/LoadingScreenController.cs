/*
 * Shows scene-load progress and the current loading tip by listening to the SceneLoader
 * singleton's events while this object is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace AlriVia.Scripts.Core.SceneLoader {
    public class LoadingScreenController : MonoBehaviour
    {
        [SerializeField] private Slider progressBar;
        [SerializeField] private TextMeshProUGUI tipText;

        /// <summary>
        /// Subscribes on enable and unsubscribes on disable, so SceneLoader.Instance must exist at
        /// both points, and a disabled screen gets no updates.
        /// </summary>
        private void OnEnable()
        {
            SceneLoader.Instance.OnLoadProgressChanged += UpdateProgress;
            SceneLoader.Instance.OnLoadingTipChanged += UpdateTip;
        }

        private void OnDisable()
        {
            SceneLoader.Instance.OnLoadProgressChanged -= UpdateProgress;
            SceneLoader.Instance.OnLoadingTipChanged -= UpdateTip;
        }

        private void UpdateProgress(float progress)
        {
            progressBar.value = progress;
        }

        private void UpdateTip(string tip)
{
    tipText.text = tip;
}
    }
}
