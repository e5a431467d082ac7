using System.Collections;
using Managers.Camera;
using TMPro;
using UnityEngine;

namespace AlriVia.Scripts.Jam.Bubble
{
    /// <summary>
    /// Rising text bubble that is meant to turn into a platform at a set height and pop after its
    /// lifetime.
    /// </summary>
    public class Bubble : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textMesh;
        [SerializeField] private Collider2D collider2D;

        
        private float _riseSpeed;
        private bool _isRising = true;
        private float _lifetime;
        
        /// <summary>
        /// riseSpeed must not be zero, because it is a divisor. Spawning above transformHeight
        /// gives a negative time, and the wait then ends on the next frame.
        /// </summary>
        public void Initialize(float riseSpeed, float transformHeight, float lifetime, string randomText)
        {
            _riseSpeed = riseSpeed;
            _lifetime = lifetime;
            textMesh.text = randomText;
            
            // Calculate time needed to reach transform height
            float timeToTransform = (transformHeight - transform.position.y) / riseSpeed;
            
            
            
            StartCoroutine(BubbleLifecycle(timeToTransform));
        }
        
        private IEnumerator BubbleLifecycle(float timeToTransform)
        {
            // Rise phase
            while (_isRising)
            {
                // The translation runs once, then the coroutine waits the whole rise time, so the
                // bubble moves a single frame's step and does not rise continuously.
                transform.Translate(Vector3.up * _riseSpeed * Time.deltaTime);
                yield return new WaitForSeconds(timeToTransform);
                // Flipping the flag makes the rise loop run exactly once.
                _isRising = !_isRising;
            }
            
            // Transform phase
            TransformToPlatform();
            
            // Wait until lifetime is over
            yield return new WaitForSeconds(_lifetime);
            
            // Pop and destroy
            PopPlatform();
            
        }
        
        private void TransformToPlatform()
        {
        }

        private void PopPlatform()
        {
            Destroy(gameObject);
        }
    }
}
