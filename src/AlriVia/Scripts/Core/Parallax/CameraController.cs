/*
 * Moves this object across the X-Y plane each frame from the Horizontal and Vertical input axes,
 * at moveSpeed units per second at full input.
 */
using UnityEngine;

namespace AlriVia.Scripts.Core.Parallax {
    public class CameraController : MonoBehaviour
    {
        [SerializeField]
        private float moveSpeed = 5f;

        void Update()
        {
            float horizontalInput = Input.GetAxis("Horizontal");
            float verticalInput = Input.GetAxis("Vertical");

            Vector3 movement = new Vector3(horizontalInput, verticalInput, 0f) * (moveSpeed * Time.deltaTime);

            transform.position += movement;
        }
    }
}
