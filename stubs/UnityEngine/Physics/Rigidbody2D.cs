// Part of the stand-in for Unity (not Unity's code): a plain 2D rigidbody moved by PhysicsStep.
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        [SerializeField] internal RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] internal float m_GravityScale = 1f;
        [SerializeField] internal float m_Mass = 1f;
        private Vector2 _velocity;
        private Vector2 _force; // Force-mode forces, applied during the next physics step

        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public Vector2 linearVelocity { get => _velocity; set => _velocity = value; }

        // Forces only act on Dynamic bodies, as in Unity.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) _velocity += force / m_Mass;
            else _force += force;
        }

        // Velocity update and move for one step; returns the displacement.
        internal Vector2 Integrate(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Static) { _force = Vector2.zero; return Vector2.zero; }
            if (m_BodyType == RigidbodyType2D.Dynamic)
                _velocity += Physics2D.gravity * m_GravityScale * dt + _force / m_Mass * dt;
            _force = Vector2.zero;
            Vector2 delta = _velocity * dt;
            if (delta.x != 0f || delta.y != 0f) transform.position += (Vector3)delta;
            return delta;
        }
    }
}
