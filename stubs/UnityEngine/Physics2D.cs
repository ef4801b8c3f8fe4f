// Plain stand-in of the Unity engine (not Unity's code): 2D colliders and the little physics the
// battle uses. Box and circle shapes in the x-y plane (rotation is ignored, scale is not);
// Physics2D.OverlapCircleNonAlloc with a layer mask; and, at each fixed step, OnTriggerEnter2D
// when a trigger starts to overlap another collider. Unity sends trigger messages only when one
// of the two has a Rigidbody2D; the game's scripts never touch one, so here any pair with a
// trigger counts, except two colliders on the same GameObject (one body in Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        private bool _isTrigger;

        // The first collider made hooks the physics step into the frame loop.
        static Collider2D()
        {
            Engine.physicsStep += Physics2D.Simulate;
        }

        // Every collider that exists, in the order they were made.
        internal static readonly List<Collider2D> all = new List<Collider2D>();

        internal Collider2D()
        {
            all.Add(this);
        }

        internal override void OnCloned()
        {
            all.Add(this);
        }

        internal override void OnDestroyed()
        {
            all.Remove(this);
        }

        public bool isTrigger
        {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }

        internal Vector2 worldCenter
        {
            get { return transform.position; }
        }

        internal virtual Vector2 worldExtents
        {
            get { return Vector2.zero; }
        }

        // Whether the collider takes part in physics now: enabled, on an active scene object.
        internal bool live
        {
            get { return !destroyed && enabled && Engine.Live(this); }
        }

        internal virtual bool OverlapsCircle(Vector2 center, float radius)
        {
            return false;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        private Vector2 _size = Vector2.one;

        public Vector2 size
        {
            get { return _size; }
            set { _size = value; }
        }

        internal override Vector2 worldExtents
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Vector2(Mathf.Abs(_size.x * scale.x) * 0.5f, Mathf.Abs(_size.y * scale.y) * 0.5f);
            }
        }

        internal override bool OverlapsCircle(Vector2 center, float radius)
        {
            Vector2 c = worldCenter;
            Vector2 e = worldExtents;
            Vector2 closest = new Vector2(Mathf.Clamp(center.x, c.x - e.x, c.x + e.x), Mathf.Clamp(center.y, c.y - e.y, c.y + e.y));
            return (closest - center).sqrMagnitude <= radius * radius;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        private float _radius = 0.5f;

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        // As in Unity, the larger of the x and y scales scales the radius.
        internal float worldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return _radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            }
        }

        internal override Vector2 worldExtents
        {
            get
            {
                float r = worldRadius;
                return new Vector2(r, r);
            }
        }

        internal override bool OverlapsCircle(Vector2 center, float radius)
        {
            float reach = worldRadius + radius;
            return (worldCenter - center).sqrMagnitude <= reach * reach;
        }
    }

    public static class Physics2D
    {
        // Every layer but Ignore Raycast (2), as in Unity.
        public const int DefaultRaycastLayers = ~(1 << 2);

        // The pairs (by instance ids) that overlapped at the last fixed step, and the set that the
        // step fills (kept to save regrowing a set at each step).
        private static HashSet<long> _overlapping = new HashSet<long>();
        private static HashSet<long> _filling = new HashSet<long>();

        // The colliders in the scene that take part in physics, in the order their objects were made.
        private static List<Collider2D> LiveColliders()
        {
            return Collider2D.all.FindAll(collider => collider.live);
        }

        // Fills results with the colliders whose shape overlaps the circle and whose GameObject's
        // layer is in the mask, triggers included; returns how many it put there.
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            int count = 0;
            foreach (Collider2D collider in Collider2D.all)
            {
                if (count >= results.Length)
                {
                    break;
                }
                if (collider.live && (layerMask & (1 << collider.gameObject.layer)) != 0 && collider.OverlapsCircle(point, radius))
                {
                    results[count++] = collider;
                }
            }
            return count;
        }

        private static long PairKey(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID();
            int y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        // Whether two shapes overlap, from the boxes around them that the step found, so that a
        // step reads each transform once: two boxes overlap as their boxes do, a circle's box is
        // its centre and radius.
        private static bool Overlap(bool circleA, Vector2 minA, Vector2 maxA, bool circleB, Vector2 minB, Vector2 maxB)
        {
            if (!circleA && !circleB)
            {
                return true;
            }
            Vector2 centerA = (minA + maxA) * 0.5f;
            Vector2 centerB = (minB + maxB) * 0.5f;
            if (circleA && circleB)
            {
                float reach = (maxA.x - minA.x + maxB.x - minB.x) * 0.5f;
                return (centerA - centerB).sqrMagnitude <= reach * reach;
            }
            Vector2 boxMin = circleA ? minB : minA;
            Vector2 boxMax = circleA ? maxB : maxA;
            Vector2 center = circleA ? centerA : centerB;
            float radius = circleA ? (maxA.x - minA.x) * 0.5f : (maxB.x - minB.x) * 0.5f;
            Vector2 closest = new Vector2(Mathf.Clamp(center.x, boxMin.x, boxMax.x), Mathf.Clamp(center.y, boxMin.y, boxMax.y));
            return (closest - center).sqrMagnitude <= radius * radius;
        }

        // One fixed step (Engine.physicsStep): finds the pairs with a trigger that overlap now, and
        // sends OnTriggerEnter2D for those that didn't overlap at the step before: to the trigger's
        // GameObject with the other collider, and to the other's GameObject with the trigger.
        internal static void Simulate()
        {
            List<Collider2D> colliders = LiveColliders();
            int n = colliders.Count;
            Vector2[] min = new Vector2[n];
            Vector2[] max = new Vector2[n];
            int[] order = new int[n];
            bool[] trigger = new bool[n];
            bool[] circle = new bool[n];
            GameObject[] body = new GameObject[n];
            for (int i = 0; i < n; i++)
            {
                Vector2 center = colliders[i].worldCenter;
                Vector2 extents = colliders[i].worldExtents;
                min[i] = center - extents;
                max[i] = center + extents;
                order[i] = i;
                trigger[i] = colliders[i].isTrigger;
                circle[i] = colliders[i] is CircleCollider2D;
                body[i] = colliders[i].gameObject;
            }
            Array.Sort(order, (p, q) => min[p].x != min[q].x ? min[p].x.CompareTo(min[q].x) : p.CompareTo(q));

            HashSet<long> overlapping = _filling;
            overlapping.Clear();
            List<KeyValuePair<int, int>> entered = new List<KeyValuePair<int, int>>();
            for (int s = 0; s < n; s++)
            {
                int i = order[s];
                for (int t = s + 1; t < n && min[order[t]].x <= max[i].x; t++)
                {
                    int j = order[t];
                    if (!trigger[i] && !trigger[j])
                    {
                        continue;
                    }
                    if (ReferenceEquals(body[i], body[j]))
                    {
                        continue;
                    }
                    if (min[j].y > max[i].y || min[i].y > max[j].y || !Overlap(circle[i], min[i], max[i], circle[j], min[j], max[j]))
                    {
                        continue;
                    }
                    long key = PairKey(colliders[i], colliders[j]);
                    overlapping.Add(key);
                    if (!_overlapping.Contains(key))
                    {
                        entered.Add(i < j ? new KeyValuePair<int, int>(i, j) : new KeyValuePair<int, int>(j, i));
                    }
                }
            }
            _filling = _overlapping;
            _overlapping = overlapping;

            entered.Sort((p, q) => p.Key != q.Key ? p.Key.CompareTo(q.Key) : p.Value.CompareTo(q.Value));
            foreach (KeyValuePair<int, int> pair in entered)
            {
                Collider2D a = colliders[pair.Key];
                Collider2D b = colliders[pair.Value];
                if (a.destroyed || b.destroyed)
                {
                    continue;
                }
                // As in Unity, the message reaches disabled behaviours too.
                Engine.SendMessage(a.gameObject, "OnTriggerEnter2D", b);
                if (!a.destroyed && !b.destroyed)
                {
                    Engine.SendMessage(b.gameObject, "OnTriggerEnter2D", a);
                }
            }
        }
    }
}
