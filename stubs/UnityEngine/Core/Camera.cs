// Part of the stand-in for Unity (not Unity's code): Camera, treated as orthographic over Screen's size.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] internal bool m_Orthographic;
        [SerializeField] internal float m_OrthographicSize = 5f;
        [SerializeField] internal float m_NearClipPlane = 0.3f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.Live.ToArray())
                {
                    if (!go.CompareTag("MainCamera") || !go.activeInHierarchy) continue;
                    var camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }

        // The view is 2 × orthographicSize high and as wide as the screen's aspect makes it.
        private Vector2 ViewSize
        {
            get
            {
                float height = 2f * m_OrthographicSize;
                return new Vector2(height * Screen.width / Screen.height, height);
            }
        }

        // Pixels from the bottom left; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 view = ViewSize;
            return new Vector3((local.x / view.x + 0.5f) * Screen.width, (local.y / view.y + 0.5f) * Screen.height, local.z);
        }

        // Viewport (0..1 across the view) to world; z is the distance in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 view = ViewSize;
            var local = new Vector3((position.x - 0.5f) * view.x, (position.y - 0.5f) * view.y, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
