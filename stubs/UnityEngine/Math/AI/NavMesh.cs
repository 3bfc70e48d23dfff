// Stand-in for Unity's NavMesh and NavMeshHit (UnityEngine.AI): the nav mesh is what the enabled NavMeshSurfaces have
// built (the triangles of the floor meshes in their volumes, all of them the Walkable area, less the default agent's
// radius along their outline); a sampled position is answered with the nearest point of it within the distance asked,
// or not at all.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        // the default agent (Humanoid) keeps this far from the outline of what was built
        const float AgentRadius = 0.5f;

        static readonly List<NavMeshData> s_Data = new List<NavMeshData>();

        static NavMesh() { EngineLoop.AfterReset += s_Data.Clear; }

        // NavMeshSurface adds its data while it is enabled
        internal static void AddData(NavMeshData data) { if (data != null && !s_Data.Contains(data)) s_Data.Add(data); }
        internal static void RemoveData(NavMeshData data) => s_Data.Remove(data);

        // Unity's built-in areas: 0 Walkable, 1 Not Walkable, 2 Jump.
        public static int GetAreaFromName(string areaName) => areaName switch
        {
            "Walkable" => 0,
            "Not Walkable" => 1,
            "Jump" => 2,
            _ => -1
        };

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            Vector3 q = Nearest(sourcePosition, out float onMesh);
            bool found = (areaMask & 1) != 0 && onMesh < float.PositiveInfinity;     // only the Walkable area is built
            if (found)
            {
                // off the outline by the agent's radius
                for (int pass = 0; pass < 4; pass++)
                    foreach (var data in s_Data)
                        foreach (var (a, b, inward) in data.outline)
                        {
                            Vector3 c = ClosestPointOnSegment(q, a, b), away = q - c;
                            if (away.magnitude >= AgentRadius) continue;
                            q = c + (away.magnitude > 1e-4f && Vector3.Dot(away, inward) > 0f ? away.normalized : inward) * AgentRadius;
                        }
                Nearest(q, out onMesh);
                found = onMesh < 1e-3f && Vector3.Distance(q, sourcePosition) <= maxDistance;
                foreach (var data in s_Data)
                    foreach (var (a, b, _) in data.outline)
                        if (Vector3.Distance(ClosestPointOnSegment(q, a, b), q) < AgentRadius - 1e-3f) found = false;
            }
            hit = new NavMeshHit { position = found ? q : new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity) };
            return found;
        }

        // the point of the built triangles nearest to p, and how far it is (infinity with nothing built)
        static Vector3 Nearest(Vector3 p, out float distance)
        {
            distance = float.PositiveInfinity;
            Vector3 nearest = p;
            foreach (var data in s_Data)
                for (int i = 0; i + 2 < data.triangles.Length; i += 3)
                {
                    Vector3 c = ClosestPointOnTriangle(p, data.triangles[i], data.triangles[i + 1], data.triangles[i + 2]);
                    float d = Vector3.Distance(c, p);
                    if (d < distance) { distance = d; nearest = c; }
                }
            return nearest;
        }

        static Vector3 ClosestPointOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
            return a + ab * t;
        }

        // the point of the triangle abc nearest to p (by its regions: a vertex, an edge or the face)
        static Vector3 ClosestPointOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a, ac = c - a, ap = p - a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0f && d2 <= 0f) return a;
            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0f && d4 <= d3) return b;
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0f && d1 >= 0f && d3 <= 0f) return a + ab * (d1 / (d1 - d3));
            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0f && d5 <= d6) return c;
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0f && d2 >= 0f && d6 <= 0f) return a + ac * (d2 / (d2 - d6));
            float va = d3 * d6 - d5 * d4;
            if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            float denom = 1f / (va + vb + vc);
            return a + ab * (vb * denom) + ac * (vc * denom);
        }
    }
}
