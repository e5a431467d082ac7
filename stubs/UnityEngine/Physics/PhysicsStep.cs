// Part of the stand-in for Unity (not Unity's code): the fixed physics step the frame loop calls after FixedUpdate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsStep
    {
        private const float Eps = 1e-4f;
        private const int MaxPushes = 8;
        // Trigger pairs overlapping after the last step, keyed by the two collider ids.
        private static readonly Dictionary<long, (Collider2D a, Collider2D b)> _pairs = new Dictionary<long, (Collider2D, Collider2D)>();

        // Enabled colliders on active, live objects (a snapshot).
        internal static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (var go in GameObject.Live.ToArray())
                if (go != null && go.activeInHierarchy)
                    foreach (var c in go.GetComponents<Collider2D>())
                        if (c != null && c.enabled) list.Add(c);
            return list;
        }

        internal static void Run(float dt)
        {
            var moves = new List<(Rigidbody2D body, Vector2 delta)>();
            foreach (var go in GameObject.Live.ToArray())
                if (go != null && go.activeInHierarchy)
                    foreach (var rb in go.GetComponents<Rigidbody2D>())
                        if (rb != null) moves.Add((rb, rb.Integrate(dt)));

            var colliders = LiveColliders();
            var bodyOf = new Dictionary<Collider2D, Rigidbody2D>(ReferenceEqualityComparer.Instance);
            foreach (var c in colliders) bodyOf[c] = c.attachedRigidbody;

            foreach (var (body, delta) in moves)
                if (body.bodyType == RigidbodyType2D.Dynamic) Resolve(body, delta, colliders, bodyOf);

            UpdateTriggers(colliders, bodyOf);
        }

        // Pushes the body's solid colliders out of the other solid colliders, deepest contact first.
        // The push axis is the one on which the boxes were apart before this step's move, or else the
        // shallower one; the velocity into the contact is cancelled.
        private static void Resolve(Rigidbody2D body, Vector2 delta, List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodyOf)
        {
            var own = new List<Collider2D>();
            var others = new List<Collider2D>();
            foreach (var c in colliders)
            {
                if (c.isTrigger) continue;
                if (ReferenceEquals(bodyOf[c], body)) own.Add(c); else others.Add(c);
            }
            if (own.Count == 0) return;

            Vector2 moved = delta;
            for (int i = 0; i < MaxPushes; i++)
            {
                float best = 0f;
                Vector2 push = Vector2.zero;
                foreach (var o in own)
                {
                    Box2 a = o.GetBox(), prev = a.Offset(-moved);
                    foreach (var s in others)
                    {
                        Box2 b = s.GetBox();
                        float ox = a.OverlapX(b), oy = a.OverlapY(b);
                        if (ox <= 0f || oy <= 0f) continue;
                        bool apartX = prev.OverlapX(b) <= Eps, apartY = prev.OverlapY(b) <= Eps;
                        bool alongX = apartX != apartY ? apartX : ox < oy;
                        float depth = alongX ? ox : oy;
                        if (depth <= best) continue;
                        best = depth;
                        push = alongX
                            ? new Vector2(Side(prev.Center.x, b.Center.x, moved.x) * ox, 0f)
                            : new Vector2(0f, Side(prev.Center.y, b.Center.y, moved.y) * oy);
                    }
                }
                if (best <= 0f) break;
                body.transform.position += (Vector3)push;
                moved += push;
                Vector2 v = body.linearVelocity;
                if (push.x * v.x < 0f) v.x = 0f;
                if (push.y * v.y < 0f) v.y = 0f;
                body.linearVelocity = v;
            }
        }

        // Which way to push: away from the other box's centre, else against the motion.
        private static float Side(float self, float other, float motion)
        {
            if (self != other) return self < other ? -1f : 1f;
            return motion > 0f ? -1f : 1f;
        }

        // Unity's rule: at least one trigger, at least one on a non-static body, not both on one body.
        private static void UpdateTriggers(List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodyOf)
        {
            var boxes = new Box2[colliders.Count];
            for (int i = 0; i < boxes.Length; i++) boxes[i] = colliders[i].GetBox();

            var now = new Dictionary<long, (Collider2D a, Collider2D b)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = bodyOf[a], rb = bodyOf[b];
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    bool moving = (ra != null && ra.bodyType != RigidbodyType2D.Static) || (rb != null && rb.bodyType != RigidbodyType2D.Static);
                    if (!moving || !boxes[i].Overlaps(boxes[j])) continue;
                    if (a.id > b.id) (a, b) = (b, a);
                    now[Key(a, b)] = (a, b);
                }

            var exits = new List<(Collider2D a, Collider2D b)>();
            foreach (var kv in _pairs) if (!now.ContainsKey(kv.Key)) exits.Add(kv.Value);
            var enters = new List<(Collider2D a, Collider2D b)>();
            foreach (var kv in now) if (!_pairs.ContainsKey(kv.Key)) enters.Add(kv.Value);

            // Messages may destroy, disable or create objects, so they run over these snapshots.
            foreach (var (a, b) in exits)
            {
                _pairs.Remove(Key(a, b));
                Send(a, b, "OnTriggerExit2D");
                Send(b, a, "OnTriggerExit2D");
            }
            foreach (var (a, b) in enters)
            {
                if (!a.IsLive || !b.IsLive) continue;
                _pairs[Key(a, b)] = (a, b);
                Send(a, b, "OnTriggerEnter2D");
                Send(b, a, "OnTriggerEnter2D");
            }
        }

        private static long Key(Collider2D a, Collider2D b) => ((long)a.id << 32) | (uint)b.id;

        // To the collider's object, and to its rigidbody's object when that is another one.
        private static void Send(Collider2D to, Collider2D other, string message)
        {
            if (to == null || to.gameObject == null || !to.gameObject.activeInHierarchy) return;
            GameObject go = to.gameObject;
            Rigidbody2D rb = to.attachedRigidbody;
            go.SendMessageToScripts(message, other);
            if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessageToScripts(message, other);
        }
    }
}
