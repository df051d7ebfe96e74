// Stand-in for UnityEngine: colliders, rigidbodies, raycasts, 2D trigger messages and a plain 2D collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Marks an object (and its children's colliders) as a moving body for triggers and collisions.</summary>
    public class Rigidbody2D : Component { }

    /// <summary>
    /// World shape: the object's world position plus the offset scaled by lossyScale; the size is
    /// scaled by |lossyScale| and rotation is ignored.
    /// </summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>Old name of offset.</summary>
        public Vector2 center
        {
            get => offset;
            set => offset = value;
        }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal Vector2 WorldCenter(out Vector2 scale)
        {
            Vector3 s = transform.lossyScale;
            scale = new Vector2(Math.Abs(s.x), Math.Abs(s.y));
            Vector3 p = transform.position;
            return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
        }

        internal abstract Shape2D WorldShape();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Shape2D WorldShape()
        {
            Vector2 c = WorldCenter(out Vector2 s);
            return new Shape2D { center = c, half = new Vector2(Math.Abs(size.x) * s.x / 2, Math.Abs(size.y) * s.y / 2) };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape2D WorldShape()
        {
            Vector2 c = WorldCenter(out Vector2 s);
            return new Shape2D { center = c, isCircle = true, radius = Math.Abs(radius) * Math.Max(s.x, s.y) };
        }
    }

    /// <summary>An axis-aligned box (center, half extents) or a circle (center, radius).</summary>
    internal struct Shape2D
    {
        internal Vector2 center, half;
        internal float radius;
        internal bool isCircle;

        Vector2 Closest(Vector2 p) => new Vector2(
            Math.Clamp(p.x, center.x - half.x, center.x + half.x),
            Math.Clamp(p.y, center.y - half.y, center.y + half.y));

        internal bool Contains(Vector2 p) => isCircle
            ? (p - center).sqrMagnitude <= radius * radius
            : Math.Abs(p.x - center.x) <= half.x && Math.Abs(p.y - center.y) <= half.y;

        /// <summary>True when the shapes overlap (merely touching edges do not count).</summary>
        internal static bool Overlap(Shape2D a, Shape2D b)
        {
            if (a.isCircle && b.isCircle)
                return (a.center - b.center).sqrMagnitude < (a.radius + b.radius) * (a.radius + b.radius);
            if (!a.isCircle && !b.isCircle)
                return Math.Abs(a.center.x - b.center.x) < a.half.x + b.half.x &&
                       Math.Abs(a.center.y - b.center.y) < a.half.y + b.half.y;
            Shape2D box = a.isCircle ? b : a, circle = a.isCircle ? a : b;
            return (box.Closest(circle.center) - circle.center).sqrMagnitude < circle.radius * circle.radius;
        }

        /// <summary>The shortest move that takes shape a out of shape b; zero where they do not overlap.</summary>
        internal static Vector2 Separation(Shape2D a, Shape2D b)
        {
            Vector2 d = a.center - b.center;
            if (a.isCircle && b.isCircle)
            {
                float depth = a.radius + b.radius - d.magnitude;
                if (depth <= 0f) return Vector2.zero;
                return (d.sqrMagnitude > 0f ? d.normalized : Vector2.right) * depth;
            }
            if (a.isCircle) return -Separation(b, a);
            if (b.isCircle && !a.Contains(b.center))
            {
                // The circle's centre is outside the box: back away from the box's nearest point.
                Vector2 away = a.Closest(b.center) - b.center;
                float depth = b.radius - away.magnitude;
                return depth > 0f ? away.normalized * depth : Vector2.zero;
            }
            Vector2 reach = b.isCircle ? new Vector2(a.half.x + b.radius, a.half.y + b.radius) : a.half + b.half;
            float x = reach.x - Math.Abs(d.x), y = reach.y - Math.Abs(d.y);
            if (x <= 0f || y <= 0f) return Vector2.zero;
            return x < y ? new Vector2(d.x < 0f ? -x : x, 0f) : new Vector2(0f, d.y < 0f ? -y : y);
        }

        /// <summary>Distance along the unit direction at which the ray enters, or -1 for a miss.</summary>
        internal float Enter(Vector2 origin, Vector2 dir)
        {
            if (Contains(origin)) return 0f;
            if (isCircle)
            {
                Vector2 m = origin - center;
                float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - radius * radius;
                float disc = b * b - c;
                if (disc < 0f) return -1f;
                float t = -b - (float)Math.Sqrt(disc);
                return t >= 0f ? t : -1f;
            }
            return Raycasting.Slab(new[] { origin.x, origin.y }, new[] { dir.x, dir.y },
                new[] { center.x - half.x, center.y - half.y }, new[] { center.x + half.x, center.y + half.y });
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>Every layer but 2 ("Ignore Raycast"), as in the engine.</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// Nearest enabled 2D collider on an active object of a layer in the mask that the segment
        /// meets; one containing the origin is hit at distance 0. Triggers count.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            var best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            foreach (var c in Scene.colliders2D)
            {
                if (!Usable(c) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.WorldShape().Enter(origin, dir);
                if (t < 0f || t > distance || t >= bestDistance) continue;
                bestDistance = t;
                best = new RaycastHit2D { collider = c, distance = t, point = origin + dir * t };
            }
            return best;
        }

        static bool Usable(Collider2D c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;

        // ---- collisions --------------------------------------------------------------------

        /// <summary>
        /// Once per frame, after the scripts have moved: each enabled non-trigger collider of a
        /// Rigidbody2D is pushed out of the other enabled non-trigger colliders (walls, a held web)
        /// that it overlaps, by moving its body the shortest way out.
        /// </summary>
        internal static void StepCollisions()
        {
            var solids = new List<(Collider2D collider, Rigidbody2D body)>();
            foreach (var c in Scene.colliders2D)
                if (Usable(c) && !c.isTrigger) solids.Add((c, c.attachedRigidbody));
            foreach (var (mover, body) in solids)
            {
                if (body == null) continue;
                foreach (var (other, otherBody) in solids)
                {
                    if (ReferenceEquals(otherBody, body)) continue;
                    Vector2 push = Shape2D.Separation(mover.WorldShape(), other.WorldShape());
                    if (push.sqrMagnitude > 0f) body.transform.position += (Vector3)push;
                }
            }
        }

        // ---- triggers ----------------------------------------------------------------------

        static Dictionary<(int, int), (Collider2D a, Collider2D b)> touching =
            new Dictionary<(int, int), (Collider2D, Collider2D)>();

        internal static void ResetContacts() => touching.Clear();

        /// <summary>
        /// Once per frame: pairs of enabled colliders on active objects, at least one with a
        /// Rigidbody2D (on itself or an ancestor) and at least one a trigger, that overlap get
        /// OnTriggerEnter2D (first frame) then OnTriggerStay2D; pairs that stop overlapping get
        /// OnTriggerExit2D (sent first). Both sides receive, each with the other collider.
        /// </summary>
        internal static void StepTriggers()
        {
            var cols = new List<Collider2D>();
            foreach (var c in Scene.colliders2D)
                if (Usable(c)) cols.Add(c);
            int n = cols.Count;
            var bodies = new Rigidbody2D[n];
            var shapes = new Shape2D[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = cols[i].attachedRigidbody;
                if (bodies[i] != null) shapes[i] = cols[i].WorldShape();
            }

            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < n; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i || (bodies[j] != null && j < i)) continue;
                    Collider2D a = cols[i], b = cols[j];
                    if (ReferenceEquals(bodies[i], bodies[j]) || ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (bodies[j] == null) shapes[j] = b.WorldShape();
                    if (!Shape2D.Overlap(shapes[i], shapes[j])) continue;
                    if (a.GetInstanceID() > b.GetInstanceID()) (a, b) = (b, a);
                    now[(a.GetInstanceID(), b.GetInstanceID())] = (a, b);
                }
            }

            var events = new List<(string message, Collider2D a, Collider2D b)>();
            foreach (var pair in touching)
                if (!now.ContainsKey(pair.Key)) events.Add(("OnTriggerExit2D", pair.Value.a, pair.Value.b));
            foreach (var pair in now)
                events.Add((touching.ContainsKey(pair.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D", pair.Value.Item1, pair.Value.Item2));
            touching = now;

            foreach (var (message, a, b) in events)
            {
                bool exit = message == "OnTriggerExit2D";
                // A handler earlier in this frame may have switched a collider off: skip its stays.
                if (!exit && (!Usable(a) || !Usable(b))) continue;
                Deliver(message, a, b);
                if (exit || (Usable(a) && Usable(b))) Deliver(message, b, a);
            }
        }

        static void Deliver(string message, Collider2D self, Collider2D other)
        {
            if (self.destroyed) return;
            var receivers = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && !ReferenceEquals(body.gameObject, self.gameObject)) receivers.Add(body.gameObject);
            foreach (var go in receivers)
                if (!go.destroyed && go.activeInHierarchy)
                    Messaging.Send(go, message, other, SendMessageOptions.DontRequireReceiver);
        }
    }

    // ---- 3D ----------------------------------------------------------------------------------

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;

        /// <summary>World box (min, max); rotation ignored.</summary>
        internal abstract void WorldBox(out Vector3 min, out Vector3 max);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(center, s);
            var half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2f;
            min = c - half;
            max = c + half;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        /// <summary>Every layer but 2 ("Ignore Raycast"), as in the engine.</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>Nearest enabled 3D collider on an active object of a masked layer that the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 o = ray.origin, d = ray.direction;
            foreach (var c in Scene.colliders3D)
            {
                if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.WorldBox(out Vector3 min, out Vector3 max);
                float t = Raycasting.Slab(new[] { o.x, o.y, o.z }, new[] { d.x, d.y, d.z },
                    new[] { min.x, min.y, min.z }, new[] { max.x, max.y, max.z });
                if (t < 0f || t > maxDistance || (hitInfo.collider != null && t >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { collider = c, distance = t, point = o + d * t };
            }
            return hitInfo.collider != null;
        }
    }

    internal static class Raycasting
    {
        /// <summary>
        /// Slab test of a ray against an axis-aligned box: the distance at which the ray enters it,
        /// or -1 if it misses or starts inside.
        /// </summary>
        internal static float Slab(float[] origin, float[] dir, float[] min, float[] max)
        {
            double near = double.NegativeInfinity, far = double.PositiveInfinity;
            for (int i = 0; i < origin.Length; i++)
            {
                if (Math.Abs(dir[i]) < 1e-12)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return -1f;
                    continue;
                }
                double t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || near < 0) return -1f;
            return (float)near;
        }
    }
}
