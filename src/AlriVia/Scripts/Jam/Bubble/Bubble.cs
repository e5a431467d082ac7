using System.Collections;
using TMPro;
using UnityEngine;

namespace AlriVia.Scripts.Jam.Bubble
{
    /// <summary>
    /// Rising text bubble that turns into a platform at a set height and pops after its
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
        /// gives a negative time, and the rise then stops after one frame.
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
            float risenTime = 0f; // one step per frame until timeToTransform has passed
            while (_isRising)
            {
                transform.Translate(Vector3.up * _riseSpeed * Time.deltaTime);
                risenTime += Time.deltaTime;
                _isRising = risenTime < timeToTransform;
                yield return null;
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
            collider2D.enabled = true;
        }

        private void PopPlatform()
        {
            Destroy(gameObject);
        }
    }
}
