// Part of the stand-in for Unity (not Unity's code): 3D colliders and queries against their world boxes and spheres; no 3D simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's enum, this one has no Collide value. UseGlobal keeps triggers and Ignore
    /// drops them.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

    /// <summary>
    /// Carries only collider, point and distance. Unity's hit also has normal, transform and other
    /// members.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public abstract class Collider : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] internal bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        internal abstract void GetBox(out Vector3 min, out Vector3 max);
        internal abstract bool OverlapsSphere(Vector3 p, float r);
        // Distance along the unit direction d where the ray enters the shape; false when it starts inside
        // (Unity's raycasts skip colliders that contain the origin) or misses.
        internal abstract bool RayEnter(Vector3 o, Vector3 d, out float t);
    }

    public class BoxCollider : Collider
    {
        [SerializeField] internal Vector3 m_Center = Vector3.zero;
        [SerializeField] internal Vector3 m_Size = Vector3.one;
        public Vector3 size { get => m_Size; set => m_Size = value; }

        // Box of the eight corners put through the transform.
        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                var local = m_Center + Vector3.Scale(m_Size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 w = transform.TransformPoint(local);
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
        }

        /// <summary>
        /// Both this test and RayEnter use the world axis-aligned box from GetBox. A rotated box
        /// collider is therefore tested as its larger bounding box, whereas Unity tests the
        /// oriented box.
        /// </summary>
        internal override bool OverlapsSphere(Vector3 p, float r)
        {
            GetBox(out Vector3 min, out Vector3 max);
            Vector3 closest = new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
            return (closest - p).sqrMagnitude <= r * r;
        }

        internal override bool RayEnter(Vector3 o, Vector3 d, out float t)
        {
            GetBox(out Vector3 min, out Vector3 max);
            t = 0f;
            float tExit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = o[axis], da = d[axis];
                if (da == 0f) { if (oa < min[axis] || oa > max[axis]) return false; continue; }
                float t1 = (min[axis] - oa) / da, t2 = (max[axis] - oa) / da;
                if (t1 > t2) (t1, t2) = (t2, t1);
                t = Math.Max(t, t1);
                tExit = Math.Min(tExit, t2);
                if (t > tExit) return false;
            }
            return t > 0f;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] internal Vector3 m_Center = Vector3.zero;
        [SerializeField] internal float m_Radius = 0.5f;

        private Vector3 WorldCenter => transform.TransformPoint(m_Center);
        private float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c = WorldCenter, e = Vector3.one * WorldRadius;
            min = c - e;
            max = c + e;
        }

        internal override bool OverlapsSphere(Vector3 p, float r) => (WorldCenter - p).magnitude <= WorldRadius + r;

        internal override bool RayEnter(Vector3 o, Vector3 d, out float t)
        {
            Vector3 m = o - WorldCenter;
            float R = WorldRadius, b = Vector3.Dot(m, d), c = m.sqrMagnitude - R * R;
            t = 0f;
            if (c <= 0f) return false;
            float disc = b * b - c;
            if (b > 0f || disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            return true;
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] internal bool m_IsKinematic;
        /// <summary>
        /// Kept as data only. Unlike Unity, no step applies gravity or treats kinematic bodies
        /// differently.
        /// </summary>
        [SerializeField] internal bool m_UseGravity = true;

        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // Without a 3D simulation the move happens at once.
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var found = new List<Collider>();
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
                if (c.OverlapsSphere(position, radius)) found.Add(c);
            return found.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            if (direction.sqrMagnitude == 0f) return false;
            Vector3 d = direction.normalized;
            float best = maxDistance;
            bool any = false;
            foreach (var c in Candidates(layerMask, QueryTriggerInteraction.UseGlobal))
                if (c.RayEnter(origin, d, out float t) && t <= best)
                {
                    best = t;
                    any = true;
                    hitInfo = new RaycastHit { collider = c, point = origin + d * t, distance = t };
                }
            return any;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        // Enabled colliders on active objects whose layer is in the mask; UseGlobal hits triggers (Unity's default).
        private static List<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
        {
            var list = new List<Collider>();
            foreach (var go in GameObject.Live.ToArray())
            {
                if (go == null || !go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) continue;
                foreach (var c in go.GetComponents<Collider>())
                    if (c != null && c.enabled && !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore)) list.Add(c);
            }
            return list;
        }
    }
}
