// Stand-in for the game engine's physics (UnityEngine): rigidbodies, colliders, meshes, ray and
// overlap queries, layers, and a plain fixed step that moves bodies and sends collision and trigger
// messages. Not the engine: simple geometry that lets the game's scripts run headless.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

    public struct LayerMask {
        /// <summary>The 32 layer names; the project settings fill the user layers.</summary>
        public static string[] layerNames = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }
            .Concat(Enumerable.Repeat("", 26)).ToArray();
        public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(layerNames, name); }
    }

    public struct RaycastHit {
        public Vector3 point, normal;
        public float distance;
        public Vector2 textureCoord;
        internal Collider m_Collider;
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Transform transform {
            get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null; }
        }
    }

    public class Collision {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class Rigidbody : Component {
        public float mass = 1f, drag;
        public bool isKinematic, useGravity = true;
        [NonSerialized] public Vector3 velocity, angularVelocity;
        [NonSerialized] internal Vector3 pendingAcceleration;

        /// <summary>
        /// Sets the transform's rotation at once, unlike Unity, which applies MoveRotation during
        /// the next physics step.
        /// </summary>
        public void MoveRotation(Quaternion q) { transform.rotation = q; }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) {
            if (isKinematic) return;
            float m = Mathf.Max(mass, 1e-7f);
            switch (mode) {
                case ForceMode.Force: pendingAcceleration += f / m; break;
                case ForceMode.Acceleration: pendingAcceleration += f; break;
                case ForceMode.Impulse: velocity += f / m; break;
            }
        }
    }

    /// <summary>A collider: plain, it is a point at its transform; the shapes below derive from it.</summary>
    public class Collider : Component {
        public bool enabled = true, isTrigger;
        [NonSerialized] int id;
        static int nextId;
        internal int Id { get { return id != 0 ? id : (id = ++nextId); } }

        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
        /// <summary>
        /// Gives the shape's box even when the collider is disabled or its object is inactive,
        /// unlike Unity, which returns an empty box in that case.
        /// </summary>
        public Bounds bounds { get { return Shape(0f).aabb; } }
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) {
            hit = default(RaycastHit);
            if (!enabled || !gameObject.activeInHierarchy || ray.direction.sqrMagnitude == 0f) return false;
            if (!HitRay(ray, out RaycastHit h) || h.distance > maxDistance) return false;
            hit = h;
            return true;
        }
        internal virtual Shape Shape(float grow) { return UnityEngine.Shape.Box(transform.position, Quaternion.identity, Vector3.one * grow); }
        internal virtual bool HitRay(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
        internal RaycastHit MakeHit(Ray ray, float t, Vector3 normal) {
            return new RaycastHit { point = ray.GetPoint(t), normal = normal, distance = t, m_Collider = this };
        }
        internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
        internal static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    }

    public class BoxCollider : Collider {
        public Vector3 center, size = Vector3.one;
        Vector3 Half { get { return Abs(Mul(size, transform.lossyScale)) * 0.5f; } }
        internal override Shape Shape(float grow) {
            return UnityEngine.Shape.Box(transform.TransformPoint(center), transform.rotation, Half + Vector3.one * grow);
        }
        internal override bool HitRay(Ray ray, out RaycastHit hit) {
            hit = default(RaycastHit);
            Quaternion q = transform.rotation, iq = Quaternion.Inverse(q);
            Vector3 o = iq * (ray.origin - transform.TransformPoint(center)), d = iq * ray.direction, h = Half;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            if (Mathf.Abs(o.x) <= h.x && Mathf.Abs(o.y) <= h.y && Mathf.Abs(o.z) <= h.z) return false;
            for (int i = 0; i < 3; i++) {
                if (Mathf.Abs(d[i]) < 1e-12f) { if (Mathf.Abs(o[i]) > h[i]) return false; continue; }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f) return false;
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            hit = MakeHit(ray, tmin, q * n);
            return true;
        }
    }

    public class SphereCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Shape Shape(float grow) {
            Vector3 s = Abs(transform.lossyScale), c = transform.TransformPoint(center);
            return UnityEngine.Shape.Capsule(c, c, radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)) + grow);
        }
        internal override bool HitRay(Ray ray, out RaycastHit hit) { return UnityEngine.Shape.RayCapsule(this, Shape(0f), ray, out hit); }
    }

    public class CapsuleCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override Shape Shape(float grow) {
            Vector3 s = Abs(transform.lossyScale), axis = Vector3.zero;
            axis[direction] = 1f;
            float r = radius * Mathf.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Mathf.Max(0f, height * s[direction] * 0.5f - r);
            Vector3 c = transform.TransformPoint(center), w = transform.rotation * axis * half;
            return UnityEngine.Shape.Capsule(c - w, c + w, r + grow);
        }
        internal override bool HitRay(Ray ray, out RaycastHit hit) { return UnityEngine.Shape.RayCapsule(this, Shape(0f), ray, out hit); }
    }

    /// <summary>Rays and static overlaps use the mesh's triangles in world space; as a trigger or on a
    /// moving (non-kinematic) body it overlaps as the oriented box of the mesh bounds.</summary>
    public class MeshCollider : Collider {
        public Mesh sharedMesh;
        [NonSerialized] Vector3[] world, keyVerts;
        [NonSerialized] Vector3 keyPos, keyScale;
        [NonSerialized] Quaternion keyRot;

        internal Vector3[] WorldVertices() {
            Transform t = transform;
            Vector3 p = t.position, s = t.lossyScale;
            Quaternion q = t.rotation;
            Vector3[] v = sharedMesh.vertices;
            if (world == null || keyVerts != v || !Same(p, keyPos) || !Same(s, keyScale) || q.x != keyRot.x || q.y != keyRot.y || q.z != keyRot.z || q.w != keyRot.w) {
                world = new Vector3[v.Length];
                for (int i = 0; i < v.Length; i++) world[i] = t.TransformPoint(v[i]);
                keyVerts = v; keyPos = p; keyScale = s; keyRot = q;
            }
            return world;
        }
        static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }

        internal override Shape Shape(float grow) {
            if (sharedMesh == null) return base.Shape(grow);
            Rigidbody rb = attachedRigidbody;
            if (isTrigger || grow > 0f || (rb != null && !rb.isKinematic)) {
                Bounds b = sharedMesh.bounds;
                return UnityEngine.Shape.Box(transform.TransformPoint(b.center), transform.rotation, Abs(Mul(b.extents, transform.lossyScale)) + Vector3.one * grow);
            }
            return UnityEngine.Shape.Mesh(WorldVertices(), sharedMesh.triangles);
        }
        /// <summary>
        /// Counts a hit from either side of a triangle and turns the normal to face the ray, unlike
        /// Unity, whose queries miss back faces unless Physics.queriesHitBackfaces is set.
        /// </summary>
        internal override bool HitRay(Ray ray, out RaycastHit hit) {
            hit = default(RaycastHit);
            if (sharedMesh == null) return false;
            Vector3[] w = WorldVertices();
            int[] tr = sharedMesh.triangles;
            Vector2[] uv = sharedMesh.uv;
            Vector3 o = ray.origin, d = ray.direction;
            float best = float.PositiveInfinity;
            for (int i = 0; i + 2 < tr.Length; i += 3) {
                Vector3 a = w[tr[i]], e1 = w[tr[i + 1]] - a, e2 = w[tr[i + 2]] - a, pv = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, pv);
                if (Mathf.Abs(det) < 1e-12f) continue;
                Vector3 tv = o - a, qv = Vector3.Cross(tv, e1);
                float u = Vector3.Dot(tv, pv) / det, v = Vector3.Dot(d, qv) / det, t = Vector3.Dot(e2, qv) / det;
                if (u < 0f || v < 0f || u + v > 1f || t < 0f || t >= best) continue;
                best = t;
                Vector3 n = Vector3.Cross(e1, e2).normalized;
                hit = MakeHit(ray, t, Vector3.Dot(n, d) > 0f ? -n : n);
                if (uv != null && uv.Length == w.Length)
                    hit.textureCoord = uv[tr[i]] * (1f - u - v) + uv[tr[i + 1]] * u + uv[tr[i + 2]] * v;
            }
            return best < float.PositiveInfinity;
        }
    }

    public class Mesh : Object {
        Vector3[] m_Vertices = new Vector3[0];
        /// <summary>
        /// A plain field with no check that indices fall within the vertex array, unlike Unity,
        /// which rejects out-of-range indices when triangles are assigned.
        /// </summary>
        public int[] triangles = new int[0];
        public Vector2[] uv;
        public Bounds bounds;
        /// <summary>
        /// The getter hands out the stored array, unlike Unity, which returns a copy, so editing
        /// its elements in place changes the mesh here without recalculating bounds.
        /// </summary>
        public Vector3[] vertices { get { return m_Vertices; } set { m_Vertices = value ?? new Vector3[0]; RecalculateBounds(); } }
        public void RecalculateBounds() { bounds = UnityEngine.Shape.Around(m_Vertices); }
    }

    /// <summary>World geometry for overlap tests: an oriented box, a capsule (a sphere when a == b),
    /// a triangle, or a mesh (triangles).</summary>
    internal sealed class Shape {
        const int BoxKind = 0, CapsuleKind = 1, TriKind = 2, MeshKind = 3;
        const float Tol = 1e-4f;
        int kind;
        Vector3 c, h, a, b;
        float r;
        Vector3[] axes, verts, edges, meshVerts;
        int[] tris;
        internal Bounds aabb;

        internal static Bounds Around(Vector3[] pts) {
            if (pts.Length == 0) return new Bounds();
            Bounds bb = new Bounds(pts[0], Vector3.zero);
            foreach (Vector3 p in pts) bb.Encapsulate(p);
            return bb;
        }
        internal static Shape Box(Vector3 c, Quaternion q, Vector3 h) {
            var s = new Shape { kind = BoxKind, c = c, h = h, axes = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward }, verts = new Vector3[8] };
            s.edges = s.axes;
            for (int i = 0; i < 8; i++)
                s.verts[i] = c + s.axes[0] * ((i & 1) == 0 ? -h.x : h.x) + s.axes[1] * ((i & 2) == 0 ? -h.y : h.y) + s.axes[2] * ((i & 4) == 0 ? -h.z : h.z);
            s.aabb = Around(s.verts);
            return s;
        }
        internal static Shape Capsule(Vector3 a, Vector3 b, float r) {
            return new Shape { kind = CapsuleKind, a = a, b = b, r = r, aabb = new Bounds((a + b) * 0.5f, Collider.Abs(b - a) + Vector3.one * 2f * r) };
        }
        static Shape Tri(Vector3 p0, Vector3 p1, Vector3 p2) {
            Vector3 n = Vector3.Cross(p1 - p0, p2 - p0);
            float m = n.magnitude;
            var s = new Shape { kind = TriKind, verts = new[] { p0, p1, p2 }, edges = new[] { p1 - p0, p2 - p1, p0 - p2 } };
            s.axes = m > 1e-12f ? new[] { n / m } : new Vector3[0];
            s.aabb = Around(s.verts);
            return s;
        }
        internal static Shape Mesh(Vector3[] world, int[] tris) {
            return new Shape { kind = MeshKind, meshVerts = world, tris = tris, aabb = Around(world) };
        }

        static bool BoundsOverlap(Bounds p, Bounds q, float tol) {
            Vector3 lo = p.min, hi = p.max, qlo = q.min, qhi = q.max;
            for (int i = 0; i < 3; i++) if (hi[i] < qlo[i] + tol || qhi[i] < lo[i] + tol) return false;
            return true;
        }

        /// <summary>True when the shapes overlap by more than a tiny tolerance (touching is apart).</summary>
        internal static bool Overlap(Shape p, Shape q) {
            if (!BoundsOverlap(p.aabb, q.aabb, Tol)) return false;
            if (p.kind == MeshKind && q.kind == MeshKind) return true;
            if (p.kind == MeshKind) { Shape s = p; p = q; q = s; }
            if (q.kind == MeshKind) {
                for (int i = 0; i + 2 < q.tris.Length; i += 3) {
                    Vector3 v0 = q.meshVerts[q.tris[i]], v1 = q.meshVerts[q.tris[i + 1]], v2 = q.meshVerts[q.tris[i + 2]];
                    if (!BoundsOverlap(Around(new[] { v0, v1, v2 }), p.aabb, 0f)) continue;
                    if (Overlap(p, Tri(v0, v1, v2))) return true;
                }
                return false;
            }
            if (p.kind == CapsuleKind && q.kind == CapsuleKind) return MinOnSegment(p.a, p.b, x => PointSegment(x, q.a, q.b)) < p.r + q.r - Tol;
            if (p.kind == CapsuleKind) return MinOnSegment(p.a, p.b, x => q.Distance(x)) < p.r - Tol;
            if (q.kind == CapsuleKind) return MinOnSegment(q.a, q.b, x => p.Distance(x)) < q.r - Tol;
            return Separating(p, q);
        }

        /// <summary>Distance from a point to a box or triangle (zero inside a box).</summary>
        float Distance(Vector3 p) {
            if (kind == TriKind) return PointTriangle(p, verts[0], verts[1], verts[2]);
            Vector3 d = p - c;
            float sum = 0f;
            for (int i = 0; i < 3; i++) {
                float e = Mathf.Abs(Vector3.Dot(d, axes[i])) - h[i];
                if (e > 0f) sum += e * e;
            }
            return Mathf.Sqrt(sum);
        }
        /// <summary>Minimum of a convex function of the point along segment a-b (ternary search).</summary>
        static float MinOnSegment(Vector3 a, Vector3 b, Func<Vector3, float> f) {
            if ((b - a).sqrMagnitude < 1e-12f) return f(a);
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++) {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (f(a + (b - a) * m1) <= f(a + (b - a) * m2)) hi = m2; else lo = m1;
            }
            return Mathf.Min(f(a + (b - a) * ((lo + hi) * 0.5f)), Mathf.Min(f(a), f(b)));
        }
        internal static float PointSegment(Vector3 p, Vector3 a, Vector3 b) {
            Vector3 ab = b - a;
            float l = ab.sqrMagnitude, t = l < 1e-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
            return (p - (a + ab * t)).magnitude;
        }
        static float PointTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c) {
            Vector3 n = Vector3.Cross(b - a, c - a);
            float nn = n.sqrMagnitude;
            if (nn > 1e-12f) {
                Vector3 q = p - n * (Vector3.Dot(p - a, n) / nn);
                if (Vector3.Dot(Vector3.Cross(b - a, q - a), n) >= 0f && Vector3.Dot(Vector3.Cross(c - b, q - b), n) >= 0f
                    && Vector3.Dot(Vector3.Cross(a - c, q - c), n) >= 0f) return (p - q).magnitude;
            }
            return Mathf.Min(PointSegment(p, a, b), Mathf.Min(PointSegment(p, b, c), PointSegment(p, c, a)));
        }
        /// <summary>Separating-axis test between two convex polytopes (boxes, triangles).</summary>
        static bool Separating(Shape p, Shape q) {
            foreach (Vector3 x in p.axes) if (Apart(p, q, x)) return false;
            foreach (Vector3 x in q.axes) if (Apart(p, q, x)) return false;
            foreach (Vector3 e in p.edges)
                foreach (Vector3 f in q.edges) {
                    Vector3 x = Vector3.Cross(e, f);
                    float m = x.magnitude;
                    if (m > 1e-9f && Apart(p, q, x / m)) return false;
                }
            return true;
        }
        static bool Apart(Shape p, Shape q, Vector3 axis) {
            float p0 = float.PositiveInfinity, p1 = float.NegativeInfinity, q0 = p0, q1 = p1;
            foreach (Vector3 v in p.verts) { float d = Vector3.Dot(v, axis); p0 = Mathf.Min(p0, d); p1 = Mathf.Max(p1, d); }
            foreach (Vector3 v in q.verts) { float d = Vector3.Dot(v, axis); q0 = Mathf.Min(q0, d); q1 = Mathf.Max(q1, d); }
            return p1 < q0 + Tol || q1 < p0 + Tol;
        }

        /// <summary>Ray against a capsule shape from outside it (a ray starting inside hits nothing).</summary>
        internal static bool RayCapsule(Collider col, Shape s, Ray ray, out RaycastHit hit) {
            hit = default(RaycastHit);
            Vector3 o = ray.origin, d = ray.direction, a = s.a, b = s.b;
            float r = s.r, best = float.PositiveInfinity;
            Vector3 normal = Vector3.zero;
            if (PointSegment(o, a, b) <= r) return false;
            foreach (Vector3 cen in new[] { a, b }) {
                Vector3 m = o - cen;
                float B = Vector3.Dot(m, d), disc = B * B - (m.sqrMagnitude - r * r);
                if (disc < 0f) continue;
                float t = -B - Mathf.Sqrt(disc);
                if (t >= 0f && t < best) { best = t; normal = (o + d * t - cen).normalized; }
            }
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 1e-6f) {
                Vector3 ax = ab / len, m = o - a, dd = d - ax * Vector3.Dot(d, ax), mm = m - ax * Vector3.Dot(m, ax);
                float A = dd.sqrMagnitude, B = Vector3.Dot(dd, mm), disc = B * B - A * (mm.sqrMagnitude - r * r);
                if (A > 1e-12f && disc >= 0f) {
                    float t = (-B - Mathf.Sqrt(disc)) / A, along = Vector3.Dot(o + d * t - a, ax);
                    if (t >= 0f && t < best && along >= 0f && along <= len) { best = t; normal = (o + d * t - (a + ax * along)).normalized; }
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            hit = col.MakeHit(ray, best, normal);
            return true;
        }
    }

    public static class Physics {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        const float Skin = 0.01f, Friction = 0.6f;

        struct Pair : IEquatable<Pair> {
            public readonly Collider a, b;
            public Pair(Collider x, Collider y) { if (x.Id < y.Id) { a = x; b = y; } else { a = y; b = x; } }
            public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
            public override int GetHashCode() { return a.Id * 7919 + b.Id; }
        }
        static HashSet<Pair> contacts = new HashSet<Pair>(), triggers = new HashSet<Pair>();

        internal static void Reset() { gravity = new Vector3(0f, -9.81f, 0f); contacts.Clear(); triggers.Clear(); }

        static bool InMask(Collider c, int mask) { return ((1 << c.gameObject.layer) & mask) != 0; }
        static List<Collider> Enabled() { return Engine.FindAll<Collider>().Where(c => c.enabled).ToList(); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            hitInfo = default(RaycastHit);
            bool found = false;
            if (ray.direction.sqrMagnitude == 0f) return false;
            foreach (Collider c in Enabled())
                if (InMask(c, layerMask) && c.HitRay(ray, out RaycastHit h) && h.distance <= maxDistance && (!found || h.distance < hitInfo.distance)) {
                    hitInfo = h; found = true;
                }
            return found;
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) {
            return CheckCapsule(position, position, radius, layerMask);
        }
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers) {
            Shape probe = Shape.Capsule(start, end, radius);
            return Enabled().Any(c => InMask(c, layerMask) && Shape.Overlap(probe, c.Shape(0f)));
        }

        /// <summary>One fixed step: integrates and moves the non-kinematic bodies (stopped, axis by axis,
        /// at their last free place before a solid collider), then sends collision and trigger messages.</summary>
        internal static void Simulate(float dt) {
            List<Collider> cols = Enabled();
            List<Rigidbody> owners = cols.Select(c => c.attachedRigidbody).ToList();
            List<Rigidbody> bodies = Engine.FindAll<Rigidbody>().ToList();
            foreach (Rigidbody rb in bodies) {
                if (rb.isKinematic) { rb.pendingAcceleration = Vector3.zero; continue; }
                rb.velocity += ((rb.useGravity ? gravity : Vector3.zero) + rb.pendingAcceleration) * dt;
                rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
                rb.pendingAcceleration = Vector3.zero;
                Vector3 w = rb.angularVelocity;
                if (w.sqrMagnitude > 0f) rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * rb.transform.rotation;
                Move(rb, cols, owners, dt);
            }

            List<Shape> shapes = cols.Select(c => c.Shape(0f)).ToList();
            var touching = new HashSet<Pair>();
            foreach (Rigidbody rb in bodies.Where(b => !b.isKinematic))
                for (int i = 0; i < cols.Count; i++) {
                    if (owners[i] != rb || cols[i].isTrigger) continue;
                    Shape mine = cols[i].Shape(Skin);
                    for (int j = 0; j < cols.Count; j++)
                        if (owners[j] != rb && !cols[j].isTrigger && Shape.Overlap(mine, shapes[j])) touching.Add(new Pair(cols[i], cols[j]));
                }
            var inside = new HashSet<Pair>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++) {
                    if (!cols[i].isTrigger && !cols[j].isTrigger) continue;
                    if (owners[i] == owners[j]) continue; // both static, or parts of one body
                    if (Shape.Overlap(shapes[i], shapes[j])) inside.Add(new Pair(cols[i], cols[j]));
                }
            Dispatch(ref contacts, touching, "Collision");
            Dispatch(ref triggers, inside, "Trigger");
        }

        static void Move(Rigidbody rb, List<Collider> cols, List<Rigidbody> owners, float dt) {
            var mine = new List<Collider>();
            var others = new List<Shape>();
            for (int i = 0; i < cols.Count; i++) {
                if (cols[i].isTrigger) continue;
                if (owners[i] == rb) mine.Add(cols[i]); else others.Add(cols[i].Shape(0f));
            }
            Transform tr = rb.transform;
            if (mine.Count == 0) { tr.position += rb.velocity * dt; return; }
            // Overlaps present before the move do not block it, so a body that starts inside something can leave.
            var before = new HashSet<(int, int)>();
            float size = float.PositiveInfinity;
            for (int i = 0; i < mine.Count; i++) {
                Shape s = mine[i].Shape(0f);
                Vector3 e = s.aabb.size;
                size = Mathf.Min(size, Mathf.Min(e.x, Mathf.Min(e.y, e.z)));
                for (int j = 0; j < others.Count; j++) if (Shape.Overlap(s, others[j])) before.Add((i, j));
            }
            Func<Vector3, bool> blockedAt = p => {
                tr.position = p;
                for (int i = 0; i < mine.Count; i++) {
                    Shape s = mine[i].Shape(0f);
                    for (int j = 0; j < others.Count; j++) if (!before.Contains((i, j)) && Shape.Overlap(s, others[j])) return true;
                }
                return false;
            };
            float chunk = Mathf.Max(0.02f, 0.4f * size);
            Vector3 v = rb.velocity;
            float stopped = 0f;
            for (int axis = 0; axis < 3; axis++) {
                float d = v[axis] * dt;
                if (d == 0f || float.IsNaN(d)) continue;
                int n = (int)Math.Min(200, Math.Ceiling(Mathf.Abs(d) / chunk));
                Vector3 step = Vector3.zero;
                step[axis] = d / n;
                for (int k = 0; k < n; k++) {
                    Vector3 start = tr.position;
                    if (!blockedAt(start + step)) continue;
                    float lo = 0f, hi = 1f;
                    for (int it = 0; it < 12; it++) { float mid = (lo + hi) * 0.5f; if (blockedAt(start + step * mid)) hi = mid; else lo = mid; }
                    tr.position = start + step * lo;
                    stopped += Mathf.Abs(v[axis]);
                    v[axis] = 0f;
                    break;
                }
            }
            // Friction (the default material's 0.6): the speed stopped against a surface slows the motion along it.
            float along = v.magnitude;
            if (stopped > 0f && along > 0f) v *= Mathf.Max(0f, along - Friction * stopped) / along;
            rb.velocity = v;
        }

        static bool Alive(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        static void Dispatch(ref HashSet<Pair> old, HashSet<Pair> now, string kind) {
            HashSet<Pair> previous = old;
            old = now;
            foreach (Pair p in now) {
                string m = "On" + kind + (previous.Contains(p) ? "Stay" : "Enter");
                Send(p.a, p.b, m); Send(p.b, p.a, m);
            }
            foreach (Pair p in previous)
                if (!now.Contains(p) && Alive(p.a) && Alive(p.b)) { Send(p.a, p.b, "On" + kind + "Exit"); Send(p.b, p.a, "On" + kind + "Exit"); }
        }

        /// <summary>Sends to the collider's object, and to its rigidbody's object when that is another one.</summary>
        static void Send(Collider self, Collider other, string message) {
            if (self == null || other == null || !self.gameObject.activeInHierarchy) return;
            object arg = message.StartsWith("OnCollision") ? (object)new Collision { collider = other } : other;
            Engine.Message(self.gameObject, message, arg);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) Engine.Message(rb.gameObject, message, arg);
        }
    }
}
