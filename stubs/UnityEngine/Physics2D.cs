// Stand-in for the Unity engine's 2D physics (not Unity's code): circle and box shapes, rigidbody moves
// applied at the physics step, enter/exit messages, raycasts and overlap queries. No forces or pushing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal bool Live => enabled && gameObject.activeInHierarchy;
        internal Vector2 Center => transform.position;
        internal float Angle => transform.eulerAngles.z * Mathf.Deg2Rad;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal Vector2 HalfExtents { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) * 0.5f; } }
    }

    public class Rigidbody2D : Component
    {
        private Vector2? _movePosition;
        private float? _moveRotation;

        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0f, 0f, value); }
        public void MovePosition(Vector2 position) => _movePosition = position;
        public void MoveRotation(float angle) => _moveRotation = angle;

        internal void ApplyMoves()
        {
            if (_movePosition.HasValue) position = _movePosition.Value;
            if (_moveRotation.HasValue) rotation = _moveRotation.Value;
            _movePosition = null;
            _moveRotation = null;
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        internal static readonly List<Collider2D> _colliders = new List<Collider2D>();
        private static readonly bool[,] _ignored = new bool[32, 32];
        private static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            _ignored[layer1, layer2] = ignore;
            _ignored[layer2, layer1] = ignore;
        }

        internal static void ResetState()
        {
            _colliders.Clear();
            _contacts.Clear();
            Array.Clear(_ignored, 0, _ignored.Length);
        }

        /// <summary>Applies rigidbody moves, then sends enter and exit messages for changed contacts.</summary>
        internal static void Step()
        {
            foreach (Component c in Engine._components.ToArray())
            {
                if (c is Rigidbody2D rb && !rb._destroyed && rb.gameObject.activeInHierarchy) rb.ApplyMoves();
            }
            Collider2D[] all = _colliders.FindAll(c => c.Live).ToArray();
            Rigidbody2D[] bodies = Array.ConvertAll(all, c => c.attachedRigidbody);
            Vector2[] centers = Array.ConvertAll(all, c => c.Center);
            float[] reach = Array.ConvertAll(all, c => c is CircleCollider2D circle ? circle.WorldRadius : ((BoxCollider2D)c).HalfExtents.magnitude);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < all.Length; j++)
                {
                    if (j == i || (bodies[j] != null && j < i) || bodies[j] == bodies[i]) continue;
                    float r = reach[i] + reach[j];
                    if ((centers[i] - centers[j]).sqrMagnitude >= r * r) continue;
                    Collider2D a = all[Math.Min(i, j)], b = all[Math.Max(i, j)];
                    if (!_ignored[a.gameObject.layer, b.gameObject.layer] && Overlaps(a, b)) now.Add((a, b));
                }
            }
            foreach (var pair in now)
            {
                if (!_contacts.Contains(pair)) Send(pair.Item1, pair.Item2, true);
            }
            foreach (var pair in _contacts)
            {
                if (!now.Contains(pair) && !pair.Item1._destroyed && !pair.Item2._destroyed) Send(pair.Item1, pair.Item2, false);
            }
            _contacts = now;
        }

        /// <summary>
        /// Non-trigger contacts get only OnCollisionEnter2D here, and no Stay message is ever sent.
        /// Unity also sends OnCollisionExit2D when a collision ends, and OnCollisionStay2D and
        /// OnTriggerStay2D while contacts last.
        /// </summary>
        private static void Send(Collider2D a, Collider2D b, bool enter)
        {
            if (a.isTrigger || b.isTrigger)
            {
                string message = enter ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                Engine.SendMessage(a.gameObject, message, b);
                Engine.SendMessage(b.gameObject, message, a);
            }
            else if (enter)
            {
                Engine.SendMessage(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
                Engine.SendMessage(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
            }
        }

        /// <summary>
        /// Here layerMask defaults to every layer and distance has no default. In Unity the mask
        /// defaults to DefaultRaycastLayers, which leaves out the Ignore Raycast layer, and
        /// distance defaults to infinity.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = ~0)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in _colliders)
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float? t = c is CircleCollider2D circle ? RayCircle(origin, dir, circle) : RayBox(origin, dir, (BoxCollider2D)c);
                if (t.HasValue && t.Value <= distance) hits.Add(new RaycastHit2D { collider = c, distance = t.Value });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        /// <summary>
        /// As with RaycastAll, the default mask here is every layer, where Unity defaults to
        /// DefaultRaycastLayers.
        /// </summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = ~0)
        {
            foreach (Collider2D c in _colliders)
            {
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && CircleOverlaps(point, radius, c)) return c;
            }
            return null;
        }

        // ---- shapes -----------------------------------------------------------------------

        private static Vector2 ToLocal(Vector2 p, Collider2D box)
        {
            Vector2 d = p - box.Center;
            float a = -box.Angle, cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
            return new Vector2(d.x * cos - d.y * sin, d.x * sin + d.y * cos);
        }

        private static bool CircleOverlaps(Vector2 center, float radius, Collider2D c)
        {
            if (c is CircleCollider2D circle)
            {
                float r = radius + circle.WorldRadius;
                return (center - circle.Center).sqrMagnitude < r * r;
            }
            Vector2 local = ToLocal(center, c), half = ((BoxCollider2D)c).HalfExtents;
            Vector2 closest = new Vector2(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y));
            return (local - closest).sqrMagnitude < radius * radius;
        }

        private static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca) return CircleOverlaps(ca.Center, ca.WorldRadius, b);
            if (b is CircleCollider2D cb) return CircleOverlaps(cb.Center, cb.WorldRadius, a);
            Vector2[] pa = Corners((BoxCollider2D)a), pb = Corners((BoxCollider2D)b);
            foreach (Vector2[] poly in new[] { pa, pb })
            {
                for (int i = 0; i < 2; i++)
                {
                    Vector2 edge = poly[i + 1] - poly[i], axis = new Vector2(-edge.y, edge.x);
                    Project(pa, axis, out float minA, out float maxA);
                    Project(pb, axis, out float minB, out float maxB);
                    if (maxA <= minB || maxB <= minA) return false;
                }
            }
            return true;
        }

        private static Vector2[] Corners(BoxCollider2D box)
        {
            Vector2 h = box.HalfExtents, c = box.Center;
            float cos = (float)Math.Cos(box.Angle), sin = (float)Math.Sin(box.Angle);
            Vector2 ax = new Vector2(cos, sin) * h.x, ay = new Vector2(-sin, cos) * h.y;
            return new[] { c - ax - ay, c + ax - ay, c + ax + ay, c - ax + ay };
        }

        private static void Project(Vector2[] poly, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector2 p in poly)
            {
                float d = Vector2.Dot(p, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        private static float? RayCircle(Vector2 origin, Vector2 dir, CircleCollider2D circle)
        {
            Vector2 m = origin - circle.Center;
            float r = circle.WorldRadius, c = m.sqrMagnitude - r * r;
            if (c <= 0f) return 0f;
            float b = Vector2.Dot(m, dir), disc = b * b - c;
            if (b > 0f || disc < 0f) return null;
            return -b - (float)Math.Sqrt(disc);
        }

        private static float? RayBox(Vector2 origin, Vector2 dir, BoxCollider2D box)
        {
            Vector2 o = ToLocal(origin, box), d = ToLocal(origin + dir, box) - o, h = box.HalfExtents;
            float tMin = 0f, tMax = float.MaxValue;
            float[] os = { o.x, o.y }, ds = { d.x, d.y }, hs = { h.x, h.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < -hs[i] || os[i] > hs[i]) return null;
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return null;
            }
            return tMin;
        }
    }
}
