// Stand-in for UnityEngine (2D physics): colliders as axis-aligned shapes (boxes as their bounds, circles,
// edges as segments), ray/box casts and overlap queries against the active colliders, layer masks, rigidbodies that
// hold their values (dynamic ones fall and move by their velocity), and trigger messages (OnTriggerEnter2D/Exit2D)
// between a rigidbody's colliders and the colliders it overlaps when either is a trigger.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public struct LayerMask
    {
        // Layers the files name; others have no name.
        static readonly string[] s_Names = BuildNames();
        static string[] BuildNames()
        {
            var n = new string[32];
            n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
            n[8] = "Block"; n[9] = "BlockOneWay"; n[10] = "Collectables"; n[11] = "Doors"; n[12] = "Player";
            return n;
        }

        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames) { int l = NameToLayer(name); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }

        public void MovePosition(Vector2 position) => this.position = position;
        // A force acting for one physics step.
        public void AddForce(Vector2 force) { if (bodyType == RigidbodyType2D.Dynamic && mass > 0f) velocity += force / mass * Time.fixedDeltaTime; }
        public void AddRelativeForce(Vector2 relativeForce) => AddForce(transform.TransformDirection(relativeForce));

        internal void Step(float dt)
        {
            if (!simulated || bodyType != RigidbodyType2D.Dynamic) return;
            velocity += Physics2D.gravity * gravityScale * dt;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        Vector2 m_Offset;
        int m_BoxStamp = -1;
        (Vector2, Vector2) m_Box;

        public bool isTrigger { get; set; }
        public Vector2 offset { get => m_Offset; set { m_Offset = value; Changed(); } }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        public Bounds bounds { get { var (min, max) = WorldBox(); return new Bounds((min + max) / 2f, max - min); } }

        internal bool IsLive => m_Enabled && !m_Destroyed && m_GameObject.IsLiveInScene;
        protected void Changed() => m_BoxStamp = -1;

        // The world-space axis-aligned box of the shape (kept until the collider or its transforms change).
        internal (Vector2 min, Vector2 max) WorldBox()
        {
            int stamp = transform.WorldStamp();
            if (stamp != m_BoxStamp) { m_Box = ComputeBox(); m_BoxStamp = stamp; }
            return m_Box;
        }
        protected abstract (Vector2 min, Vector2 max) ComputeBox();

        internal static (Vector2, Vector2) BoxOf(Transform t, IEnumerable<Vector2> localPoints)
        {
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (var p in localPoints)
            {
                Vector2 w = t.TransformPoint(p);
                min = Vector2.Min(min, w); max = Vector2.Max(max, w);
            }
            return (min, max);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set { m_Size = value; Changed(); } }
        protected override (Vector2 min, Vector2 max) ComputeBox()
        {
            Vector2 h = m_Size / 2f, o = offset;
            Quaternion r = transform.rotation;
            if (Math.Abs(r.x) < 1e-5f && Math.Abs(r.y) < 1e-5f && (Math.Abs(r.z) < 1e-5f || Math.Abs(r.w) < 1e-5f))
            {
                // not turned (or half a turn about z): centre and scaled half size
                Vector2 c = transform.TransformPoint(o);
                Vector3 s = transform.lossyScale;
                Vector2 e = new Vector2(Math.Abs(h.x * s.x), Math.Abs(h.y * s.y));
                return (c - e, c + e);
            }
            return BoxOf(transform, new[] { o - h, o + h, new Vector2(o.x - h.x, o.y + h.y), new Vector2(o.x + h.x, o.y - h.y) });
        }
    }

    public class CircleCollider2D : Collider2D
    {
        float m_Radius = 0.5f;
        public float radius { get => m_Radius; set { m_Radius = value; Changed(); } }
        internal Vector2 WorldCenter => transform.TransformPoint(offset);
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        protected override (Vector2 min, Vector2 max) ComputeBox()
        {
            Vector2 c = WorldCenter, r = new Vector2(WorldRadius, WorldRadius);
            return (c - r, c + r);
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public Vector2[] points { get => (Vector2[])m_Points.Clone(); set { m_Points = value != null && value.Length >= 2 ? (Vector2[])value.Clone() : m_Points; Changed(); } }
        internal IEnumerable<(Vector2 a, Vector2 b)> WorldSegments()
        {
            for (int i = 0; i + 1 < m_Points.Length; i++)
                yield return (transform.TransformPoint(m_Points[i] + offset), transform.TransformPoint(m_Points[i + 1] + offset));
        }
        protected override (Vector2 min, Vector2 max) ComputeBox()
        {
            var pts = new List<Vector2>();
            foreach (var p in m_Points) pts.Add(p + offset);
            return BoxOf(transform, pts);
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        static readonly HashSet<(Collider2D, Collider2D)> s_Ignored = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() { s_Ignored.Clear(); s_Touching.Clear(); }

        public static void IgnoreCollision(Collider2D a, Collider2D b) => IgnoreCollision(a, b, true);
        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore)
        {
            if (a == null || b == null) return;
            if (ignore) { s_Ignored.Add((a, b)); s_Ignored.Add((b, a)); } else { s_Ignored.Remove((a, b)); s_Ignored.Remove((b, a)); }
        }

        internal static IEnumerable<Collider2D> AllColliders()
        {
            foreach (var c in EngineHost.Runtime.Colliders.ToArray())
                if (c.IsLive) yield return c;
        }

        static IEnumerable<Collider2D> Candidates(int layerMask)
        {
            var all = EngineHost.Runtime.Colliders;
            for (int i = 0; i < all.Count; i++)
            {
                Collider2D c = all[i];
                if ((layerMask & (1 << c.m_GameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger) && c.IsLive) yield return c;
            }
        }

        // ---- casts ----
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => First(Cast(origin, Vector2.zero, direction, distance, layerMask));
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth) => Raycast(origin, direction, distance, layerMask);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth) => Raycast(origin, direction, distance, layerMask);

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction) => BoxCast(origin, size, angle, direction, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance) => BoxCast(origin, size, angle, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask) => First(Cast(origin, size / 2f, direction, distance, layerMask));

        static RaycastHit2D First(List<RaycastHit2D> hits) => hits.Count > 0 ? hits[0] : default;

        // Sweeps a box of half extents `half` (zero for a ray) from origin along direction; hits sorted by distance.
        static List<RaycastHit2D> Cast(Vector2 origin, Vector2 half, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            if (direction.sqrMagnitude < 1e-12f) return hits;
            Vector2 d = direction.normalized;
            if (distance < 0f) distance = float.PositiveInfinity;
            foreach (var c in Candidates(layerMask))
            {
                float t; Vector2 normal;
                var (bmin, bmax) = c.WorldBox();
                bool hit = RayBox(origin, d, distance, bmin - half, bmax + half, true, out t, out normal);
                if (!hit) continue;
                if (c is EdgeCollider2D edge && half == Vector2.zero) hit = RayEdges(origin, d, distance, edge, out t, out normal);
                else if (c is CircleCollider2D circle && half == Vector2.zero) hit = RayCircle(origin, d, distance, circle.WorldCenter, circle.WorldRadius, out t, out normal);
                else hit = RayBox(origin, d, distance, bmin - half, bmax + half, queriesStartInColliders, out t, out normal);
                if (!hit) continue;
                Vector2 centroid = origin + d * t;
                hits.Add(new RaycastHit2D
                {
                    collider = c, distance = t, normal = normal,
                    point = centroid - Vector2.Scale(normal, half),
                    fraction = float.IsInfinity(distance) ? 0f : (distance > 0f ? t / distance : 0f),
                });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool RayBox(Vector2 o, Vector2 d, float maxT, Vector2 min, Vector2 max, bool startInside, out float t, out Vector2 normal)
        {
            t = 0f; normal = Vector2.zero;
            bool inside = o.x > min.x && o.x < max.x && o.y > min.y && o.y < max.y;
            if (inside)
            {
                if (!startInside) return false;
                normal = -d;
                return true;
            }
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector2 nMin = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = o[axis], da = d[axis], lo = min[axis], hi = max[axis];
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                Vector2 n = Vector2.zero;
                n[axis] = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); n[axis] = 1f; }
                if (t1 > tMin) { tMin = t1; nMin = n; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (tMin < 0f || tMin > maxT) return false;
            t = tMin; normal = nMin;
            return true;
        }

        static bool RayCircle(Vector2 o, Vector2 d, float maxT, Vector2 c, float r, out float t, out Vector2 normal)
        {
            t = 0f; normal = Vector2.zero;
            Vector2 oc = o - c;
            if (oc.sqrMagnitude < r * r)
            {
                if (!queriesStartInColliders) return false;
                normal = -d;
                return true;
            }
            float b = Vector2.Dot(oc, d), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            if (disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxT) return false;
            normal = (o + d * t - c).normalized;
            return true;
        }

        static bool RayEdges(Vector2 o, Vector2 d, float maxT, EdgeCollider2D edge, out float t, out Vector2 normal)
        {
            t = float.PositiveInfinity; normal = Vector2.zero;
            foreach (var (a, b) in edge.WorldSegments())
            {
                Vector2 e = b - a;
                float denom = d.x * e.y - d.y * e.x;
                if (Math.Abs(denom) < 1e-9f) continue;
                Vector2 ao = a - o;
                float s = (ao.x * e.y - ao.y * e.x) / denom;   // along the ray
                float u = (ao.x * d.y - ao.y * d.x) / denom;   // along the edge
                if (u < 0f || u > 1f || s < 0f || s > maxT || s >= t) continue;
                t = s;
                Vector2 n = new Vector2(-e.y, e.x).normalized;
                normal = Vector2.Dot(n, d) > 0f ? -n : n;
            }
            return !float.IsPositiveInfinity(t);
        }

        // ---- overlaps ----
        internal static bool Contains(Collider2D c, Vector2 p)
        {
            switch (c)
            {
                case CircleCollider2D circle: return (p - circle.WorldCenter).sqrMagnitude <= circle.WorldRadius * circle.WorldRadius;
                case EdgeCollider2D _: return false;
                default:
                    var (min, max) = c.WorldBox();
                    return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
            }
        }

        static bool BoxOverlaps(Collider2D c, Vector2 min, Vector2 max)
        {
            switch (c)
            {
                case CircleCollider2D circle:
                    Vector2 cc = circle.WorldCenter;
                    Vector2 closest = new Vector2(Mathf.Clamp(cc.x, min.x, max.x), Mathf.Clamp(cc.y, min.y, max.y));
                    return (closest - cc).sqrMagnitude <= circle.WorldRadius * circle.WorldRadius;
                case EdgeCollider2D edge:
                    foreach (var (a, b) in edge.WorldSegments()) if (SegmentBox(a, b, min, max)) return true;
                    return false;
                default:
                    var (cmin, cmax) = c.WorldBox();
                    return cmin.x <= max.x && cmax.x >= min.x && cmin.y <= max.y && cmax.y >= min.y;
            }
        }

        static bool SegmentBox(Vector2 a, Vector2 b, Vector2 min, Vector2 max)
        {
            if (a.x >= min.x && a.x <= max.x && a.y >= min.y && a.y <= max.y) return true;
            Vector2 d = b - a;
            float len = d.magnitude;
            if (len < 1e-9f) return false;
            return RayBox(a, d / len, len, min, max, true, out _, out _);
        }

        static bool CircleOverlaps(Collider2D c, Vector2 center, float radius)
        {
            switch (c)
            {
                case CircleCollider2D circle:
                    float r = radius + circle.WorldRadius;
                    return (center - circle.WorldCenter).sqrMagnitude <= r * r;
                case EdgeCollider2D edge:
                    foreach (var (a, b) in edge.WorldSegments())
                    {
                        Vector2 ab = b - a;
                        float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(center - a, ab) / ab.sqrMagnitude) : 0f;
                        if ((a + ab * t - center).sqrMagnitude <= radius * radius) return true;
                    }
                    return false;
                default:
                    var (min, max) = c.WorldBox();
                    Vector2 closest = new Vector2(Mathf.Clamp(center.x, min.x, max.x), Mathf.Clamp(center.y, min.y, max.y));
                    return (closest - center).sqrMagnitude <= radius * radius;
            }
        }

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca) return CircleOverlaps(b, ca.WorldCenter, ca.WorldRadius);
            if (b is CircleCollider2D cb) return CircleOverlaps(a, cb.WorldCenter, cb.WorldRadius);
            if (a is EdgeCollider2D && b is EdgeCollider2D) return false;
            if (a is EdgeCollider2D) { var (bmin, bmax) = b.WorldBox(); return BoxOverlaps(a, bmin, bmax); }
            var (min, max) = a.WorldBox();
            return BoxOverlaps(b, min, max);
        }

        static List<Collider2D> Query(int layerMask, Func<Collider2D, bool> test)
        {
            var list = new List<Collider2D>();
            foreach (var c in Candidates(layerMask)) if (test(c)) list.Add(c);
            return list;
        }
        static Collider2D FirstOf(List<Collider2D> found) => found.Count > 0 ? found[0] : null;

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => FirstOf(Query(layerMask, c => Contains(c, point)));
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => FirstOf(Query(layerMask, c => CircleOverlaps(c, point, radius)));
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => FirstOf(Query(layerMask, c => BoxOverlaps(c, point - size / 2f, point + size / 2f)));

        // ---- simulation step (run by the frame loop after each FixedUpdate) ----
        internal static void Simulate(float dt)
        {
            var bodies = new List<Rigidbody2D>();
            foreach (var rb in EngineHost.Runtime.Bodies.ToArray())
                if (!rb.m_Destroyed && rb.gameObject.activeInHierarchy && !rb.gameObject.IsAsset) bodies.Add(rb);
            foreach (var rb in bodies) rb.Step(dt);
            if (bodies.Count == 0 && s_Touching.Count == 0) return;

            var all = new List<Collider2D>(AllColliders());
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var ra in bodies)
            {
                if (!ra.simulated) continue;
                foreach (var a in ra.GetComponentsInChildren<Collider2D>())
                {
                    if (!a.IsLive || a.attachedRigidbody != ra) continue;
                    foreach (var b in all)
                    {
                        if (a == b || (!a.isTrigger && !b.isTrigger) || s_Ignored.Contains((a, b)) || b.attachedRigidbody == ra) continue;
                        var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                        if (!now.Contains(key) && Overlaps(a, b)) now.Add(key);
                    }
                }
            }
            foreach (var pair in now)
                if (!s_Touching.Contains(pair)) SendPair(pair, "OnTriggerEnter2D");
            foreach (var pair in new List<(Collider2D, Collider2D)>(s_Touching))
                if (!now.Contains(pair) && pair.Item1 != null && pair.Item2 != null) SendPair(pair, "OnTriggerExit2D");
            s_Touching.Clear();
            s_Touching.UnionWith(now);
        }

        static void SendPair((Collider2D a, Collider2D b) pair, string message)
        {
            if (pair.a != null && pair.b != null) pair.a.gameObject.SendMessage(message, pair.b, SendMessageOptions.DontRequireReceiver);
            if (pair.a != null && pair.b != null) pair.b.gameObject.SendMessage(message, pair.a, SendMessageOptions.DontRequireReceiver);
        }
    }
}

namespace UnityEngine
{
    // 3D colliders are held as data only (the game is 2D).
    public class Collider : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }
}
