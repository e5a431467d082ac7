// Part of the stand-in for Unity (not Unity's code): Physics2D settings and shape casts swept against collider boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
            => Cast(origin, new Vector2(Math.Abs(size.x), Math.Abs(size.y)) * 0.5f, direction, distance, layerMask).ToArray();

        // The circle is swept as its bounding square.
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
            => Cast(origin, new Vector2(radius, radius), direction, distance, layerMask).ToArray();

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            var hits = Cast(origin, Vector2.zero, direction, distance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        // Sweeps a box of half extents h from origin along direction: each collider box grown by h is
        // crossed by the centre's ray (slab test). A shape overlapping at the start hits at distance 0.
        // Hits are sorted by distance; triggers are included.
        private static List<RaycastHit2D> Cast(Vector2 origin, Vector2 h, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 d = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            if (distance < 0f) distance = 0f;
            foreach (var c in PhysicsStep.LiveColliders())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                Box2 box = c.GetBox();
                Vector2 min = box.Min - h, max = box.Max + h;
                float tEnter = 0f, tExit = distance;
                if (!Slab(origin.x, d.x, min.x, max.x, ref tEnter, ref tExit) ||
                    !Slab(origin.y, d.y, min.y, max.y, ref tEnter, ref tExit)) continue;
                // Contact point: middle of where the moved shape meets the collider's box.
                Vector2 at = origin + d * tEnter;
                var point = new Vector2(
                    (Math.Max(at.x - h.x, box.Min.x) + Math.Min(at.x + h.x, box.Max.x)) * 0.5f,
                    (Math.Max(at.y - h.y, box.Min.y) + Math.Min(at.y + h.y, box.Max.y)) * 0.5f);
                hits.Add(new RaycastHit2D { collider = c, point = point, distance = tEnter });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static bool Slab(float o, float d, float min, float max, ref float tEnter, ref float tExit)
        {
            if (d == 0f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
            tEnter = Math.Max(tEnter, t1);
            tExit = Math.Min(tExit, t2);
            return tEnter <= tExit;
        }
    }
}
