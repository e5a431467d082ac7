// Part of the stand-in for Unity (not Unity's code): 2D colliders, reduced to world axis-aligned boxes.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        private static int _nextId;
        internal readonly int id = ++_nextId;

        [SerializeField] internal bool m_IsTrigger;
        [SerializeField] internal Vector2 m_Offset = Vector2.zero;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        // The Rigidbody2D on this object or its nearest parent that has one.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World axis-aligned box of the shape, following the object and its parents.
        internal abstract Box2 GetBox();

        internal bool IsLive => this != null && enabled && gameObject.activeInHierarchy;

        // Box of local points put through the transform (position, rotation, lossy scale).
        internal Box2 BoxOfLocalPoints(Vector2[] points)
        {
            if (points == null || points.Length == 0) points = new[] { Vector2.zero };
            var box = Box2.Empty;
            foreach (var p in points) box = box.Include((Vector2)transform.TransformPoint(p + m_Offset));
            return box;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] internal Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override Box2 GetBox()
        {
            Vector2 h = m_Size * 0.5f;
            return BoxOfLocalPoints(new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(-h.x, h.y), new Vector2(h.x, h.y) });
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] internal float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override Box2 GetBox()
        {
            Vector2 c = transform.TransformPoint(m_Offset);
            Vector3 s = transform.lossyScale;
            float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return new Box2(c - new Vector2(r, r), c + new Vector2(r, r));
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        // A new one is a unit square (Unity fits it to the sprite instead).
        [SerializeField] internal Vector2[] m_Points =
            { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override Box2 GetBox() => BoxOfLocalPoints(m_Points);
    }

    // Axis-aligned box used by the 2D stand-in physics.
    internal readonly struct Box2
    {
        public readonly Vector2 Min, Max;
        public Box2(Vector2 min, Vector2 max) { Min = min; Max = max; }
        public static Box2 Empty => new Box2(new Vector2(float.PositiveInfinity, float.PositiveInfinity), new Vector2(float.NegativeInfinity, float.NegativeInfinity));
        public Vector2 Center => (Min + Max) * 0.5f;
        public Box2 Include(Vector2 p) => new Box2(new Vector2(Math.Min(Min.x, p.x), Math.Min(Min.y, p.y)), new Vector2(Math.Max(Max.x, p.x), Math.Max(Max.y, p.y)));
        public Box2 Offset(Vector2 d) => new Box2(Min + d, Max + d);
        public float OverlapX(Box2 o) => Math.Min(Max.x, o.Max.x) - Math.Max(Min.x, o.Min.x);
        public float OverlapY(Box2 o) => Math.Min(Max.y, o.Max.y) - Math.Max(Min.y, o.Min.y);
        // Touching edges do not count.
        public bool Overlaps(Box2 o) => OverlapX(o) > 0f && OverlapY(o) > 0f;
    }
}
