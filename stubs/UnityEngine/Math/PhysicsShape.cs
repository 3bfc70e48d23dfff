// Stand-in helper for Unity's physics engine (UnityEngine, internal): a collider's world-space shape as a "core"
// (point, segment or oriented box) inflated by a radius, with overlap, closest-point and ray tests.
using System;

namespace UnityEngine
{
    internal enum ShapeKind { Point, Segment, Box }

    internal struct PhysicsShape
    {
        public ShapeKind kind;
        public Vector3 a, b;          // point: a; segment: a-b; box: a = center
        public Vector3 ax, ay, az;    // box axes (unit)
        public Vector3 half;          // box half extents along ax, ay, az
        public float radius;

        public static PhysicsShape Sphere(Vector3 c, float r) => new PhysicsShape { kind = ShapeKind.Point, a = c, b = c, radius = r };
        public static PhysicsShape Capsule(Vector3 p, Vector3 q, float r) => new PhysicsShape { kind = ShapeKind.Segment, a = p, b = q, radius = r };
        public static PhysicsShape Box(Vector3 c, Quaternion rot, Vector3 halfExtents) => new PhysicsShape
        {
            kind = ShapeKind.Box, a = c, b = c, ax = rot * Vector3.right, ay = rot * Vector3.up, az = rot * Vector3.forward,
            half = new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z))
        };

        public Bounds bounds
        {
            get
            {
                Vector3 r = new Vector3(radius, radius, radius);
                switch (kind)
                {
                    case ShapeKind.Point: return new Bounds(a, r * 2f);
                    case ShapeKind.Segment: { var bb = new Bounds(a, r * 2f); bb.Encapsulate(new Bounds(b, r * 2f)); return bb; }
                    default:
                        Vector3 e = new Vector3(
                            Math.Abs(ax.x) * half.x + Math.Abs(ay.x) * half.y + Math.Abs(az.x) * half.z,
                            Math.Abs(ax.y) * half.x + Math.Abs(ay.y) * half.y + Math.Abs(az.y) * half.z,
                            Math.Abs(ax.z) * half.x + Math.Abs(ay.z) * half.y + Math.Abs(az.z) * half.z);
                        return new Bounds(a, (e + r) * 2f);
                }
            }
        }

        // ---- closest points ----
        public static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float l = Vector3.Dot(ab, ab);
            if (l < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }

        Vector3 ClosestOnBox(Vector3 p)
        {
            Vector3 d = p - a;
            return a + ax * Mathf.Clamp(Vector3.Dot(d, ax), -half.x, half.x)
                     + ay * Mathf.Clamp(Vector3.Dot(d, ay), -half.y, half.y)
                     + az * Mathf.Clamp(Vector3.Dot(d, az), -half.z, half.z);
        }

        // Closest point of the core (without radius) to p.
        public Vector3 ClosestOnCore(Vector3 p) => kind switch
        {
            ShapeKind.Point => a,
            ShapeKind.Segment => ClosestOnSegment(p, a, b),
            _ => ClosestOnBox(p)
        };

        // Closest point of the whole shape to p (p itself if inside).
        public Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = ClosestOnCore(p);
            Vector3 d = p - c;
            float m = d.magnitude;
            if (m <= radius) return p;
            return c + d / m * radius;
        }

        public bool Contains(Vector3 p) => (p - ClosestOnCore(p)).sqrMagnitude <= radius * radius + 1e-9f;

        // Closest pair of points between the two cores (iterated projection where no closed form is used).
        static void ClosestCores(in PhysicsShape s, in PhysicsShape t, out Vector3 ps, out Vector3 pt)
        {
            if (s.kind == ShapeKind.Segment && t.kind == ShapeKind.Segment) { SegmentSegment(s.a, s.b, t.a, t.b, out ps, out pt); return; }
            // start from the centers and alternate projections (converges for convex sets)
            ps = s.kind == ShapeKind.Segment ? (s.a + s.b) * 0.5f : s.a;
            pt = t.ClosestOnCore(ps);
            for (int i = 0; i < 16; i++)
            {
                Vector3 nps = s.ClosestOnCore(pt);
                Vector3 npt = t.ClosestOnCore(nps);
                bool done = (nps - ps).sqrMagnitude < 1e-12f && (npt - pt).sqrMagnitude < 1e-12f;
                ps = nps; pt = npt;
                if (done) break;
            }
        }

        public static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a <= 1e-12f && e <= 1e-12f) { c1 = p1; c2 = p2; return; }
            if (a <= 1e-12f) { s = 0f; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 1e-12f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom != 0f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            c1 = p1 + d1 * s; c2 = p2 + d2 * t;
        }

        // Separating-axis test for two boxes; on overlap gives the axis (from t toward s) and depth of least penetration.
        static bool BoxBox(in PhysicsShape s, in PhysicsShape t, out Vector3 normal, out float depth)
        {
            normal = Vector3.up; depth = float.MaxValue;
            Vector3[] sa = { s.ax, s.ay, s.az }, ta = { t.ax, t.ay, t.az };
            Vector3 d = s.a - t.a;
            for (int i = 0; i < 15; i++)
            {
                Vector3 axis = i < 3 ? sa[i] : i < 6 ? ta[i - 3] : Vector3.Cross(sa[(i - 6) / 3], ta[(i - 6) % 3]);
                float l = axis.magnitude;
                if (l < 1e-6f) continue;
                axis /= l;
                float rs = Math.Abs(Vector3.Dot(s.ax, axis)) * s.half.x + Math.Abs(Vector3.Dot(s.ay, axis)) * s.half.y + Math.Abs(Vector3.Dot(s.az, axis)) * s.half.z;
                float rt = Math.Abs(Vector3.Dot(t.ax, axis)) * t.half.x + Math.Abs(Vector3.Dot(t.ay, axis)) * t.half.y + Math.Abs(Vector3.Dot(t.az, axis)) * t.half.z;
                float dist = Vector3.Dot(d, axis);
                float pen = rs + rt - Math.Abs(dist);
                if (pen < 0f) return false;
                if (rs + rt > 1e-6f && pen < depth) { depth = pen; normal = dist >= 0f ? axis : -axis; }
            }
            if (depth == float.MaxValue) depth = 0f;
            return true;
        }

        // Do the shapes touch? If so, normal points from t toward s and depth is how far s must move to separate.
        public static bool Overlap(in PhysicsShape s, in PhysicsShape t, out Vector3 normal, out float depth, out Vector3 contact)
        {
            float rr = s.radius + t.radius;
            if (s.kind == ShapeKind.Box && t.kind == ShapeKind.Box && rr <= 0f)
            {
                bool hit = BoxBox(s, t, out normal, out depth);
                contact = (s.ClosestOnCore(t.a) + t.ClosestOnCore(s.a)) * 0.5f;
                return hit;
            }
            ClosestCores(s, t, out Vector3 ps, out Vector3 pt);
            Vector3 d = ps - pt;
            float dist = d.magnitude;
            if (dist > 1e-6f)
            {
                normal = d / dist; depth = rr - dist;
                contact = pt + normal * t.radius;
                return depth >= 0f;
            }
            // cores intersect: find an escape direction
            if (s.kind == ShapeKind.Box || t.kind == ShapeKind.Box)
            {
                var bs = s.kind == ShapeKind.Box ? s : Box(s.a, Quaternion.identity, Vector3.zero);
                var bt = t.kind == ShapeKind.Box ? t : Box(t.a, Quaternion.identity, Vector3.zero);
                BoxBox(bs, bt, out normal, out depth);
                depth += rr;
            }
            else
            {
                Vector3 c = (s.a + s.b) * 0.5f - (t.a + t.b) * 0.5f;
                normal = c.sqrMagnitude > 1e-12f ? c.normalized : Vector3.up;
                depth = rr;
            }
            contact = ps;
            return true;
        }

        public static bool Overlap(in PhysicsShape s, in PhysicsShape t) => Overlap(s, t, out _, out _, out _);

        // ---- ray casts (direction unit length); the shape is inflated by extra (sphere casts) ----
        public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, float extra, out float distance, out Vector3 normal)
        {
            float r = radius + extra;
            // A ray whose origin is already inside the inflated shape reports a hit at distance 0
            // with normal -dir; Unity's Physics.Raycast and SphereCast instead report no hit for a
            // collider that contains the origin or that the cast sphere already overlaps.
            distance = 0f; normal = -dir;
            switch (kind)
            {
                case ShapeKind.Point:
                    if (!RaySphere(origin, dir, a, r, out distance)) return false;
                    break;
                case ShapeKind.Segment:
                    if (!RayCapsule(origin, dir, a, b, r, out distance)) return false;
                    break;
                default:
                    if (!RayBox(origin, dir, r, out distance, out normal)) return false;
                    break;
            }
            if (distance > maxDistance) return false;
            if (kind != ShapeKind.Box)
            {
                Vector3 p = origin + dir * distance;
                Vector3 n = p - ClosestOnCore(p);
                normal = n.sqrMagnitude > 1e-12f ? n.normalized : -dir;
            }
            return true;
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            t = 0f;
            if (cc <= 0f) return true;              // starts inside
            if (b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            return true;
        }

        static bool RayCapsule(Vector3 o, Vector3 d, Vector3 p, Vector3 q, float r, out float t)
        {
            t = float.MaxValue;
            if ((o - ClosestOnSegment(o, p, q)).sqrMagnitude <= r * r) { t = 0f; return true; }
            bool hit = false;
            if (RaySphere(o, d, p, r, out float t1)) { t = Math.Min(t, t1); hit = true; }
            if (RaySphere(o, d, q, r, out float t2)) { t = Math.Min(t, t2); hit = true; }
            // infinite cylinder around p-q, limited to the segment
            Vector3 axis = q - p;
            float len = axis.magnitude;
            if (len > 1e-6f)
            {
                axis /= len;
                Vector3 m = o - p;
                Vector3 dp = d - axis * Vector3.Dot(d, axis), mp = m - axis * Vector3.Dot(m, axis);
                float A = Vector3.Dot(dp, dp), B = 2f * Vector3.Dot(dp, mp), C = Vector3.Dot(mp, mp) - r * r;
                float disc = B * B - 4f * A * C;
                if (A > 1e-12f && disc >= 0f)
                {
                    float tc = (-B - (float)Math.Sqrt(disc)) / (2f * A);
                    if (tc >= 0f)
                    {
                        float h = Vector3.Dot(m + d * tc, axis);
                        if (h >= 0f && h <= len) { t = Math.Min(t, tc); hit = true; }
                    }
                }
            }
            return hit;
        }

        bool RayBox(Vector3 o, Vector3 d, float r, out float t, out Vector3 normal)
        {
            Vector3[] axes = { ax, ay, az };
            float tmin = 0f, tmax = float.MaxValue;
            normal = -d;
            Vector3 rel = o - a;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float e = half[i] + r;
                float oo = Vector3.Dot(rel, axes[i]), dd = Vector3.Dot(d, axes[i]);
                if (Math.Abs(oo) > e) inside = false;
                if (Math.Abs(dd) < 1e-9f)
                {
                    if (oo < -e || oo > e) { t = 0f; return false; }
                    continue;
                }
                float t1 = (-e - oo) / dd, t2 = (e - oo) / dd;
                Vector3 n = -axes[i];
                if (t1 > t2) { (t1, t2) = (t2, t1); n = axes[i]; }
                if (t1 > tmin) { tmin = t1; normal = n; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) { t = 0f; return false; }
            }
            if (inside) { tmin = 0f; normal = -d; }
            t = tmin;
            return true;
        }
    }
}
