// Stand-in for Unity's Physics and QueryTriggerInteraction (UnityEngine): ray/sphere casts and overlaps answered
// from the enabled 3D colliders on live objects, and the fixed-step simulation (rigidbody motion, push-out from
// solid colliders, trigger/collision messages) run from EngineLoop.AfterFixedUpdate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        static bool s_Hooked;
        static readonly ContactWorld s_World = new ContactWorld("", (self, other) => new Collision((Collider)other));

        internal static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.AfterFixedUpdate += Simulate;
            EngineLoop.AfterReset += () => { s_World.Clear(); gravity = new Vector3(0f, -9.81f, 0f); queriesHitTriggers = true; };
        }

        // Unity API: the layer collision matrix of the Physics settings (cleared by EngineLoop.Reset, as gravity)
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) => s_World.IgnoreLayers(layer1, layer2, ignore);
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => s_World.AreLayersIgnored(layer1, layer2);

        static IEnumerable<IShapeCollider> Colliders()
        {
            Collider.s_All.RemoveAll(c => c.m_Destroyed);
            foreach (var c in Collider.s_All.ToArray()) yield return c;
        }

        // One fixed step: move bodies, push them out of solids, then contacts and messages.
        internal static void Simulate()
        {
            Rigidbody.s_All.RemoveAll(b => b.m_Destroyed);
            float dt = Time.fixedDeltaTime;
            foreach (var b in Rigidbody.s_All.ToArray()) if (b.IsActive) b.Step(dt);
            s_World.Resolve(Colliders());
            s_World.UpdateContacts(Colliders());
        }

        static bool Accept(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if (!c.IsActive || (layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (c.isTrigger)
            {
                if (q == QueryTriggerInteraction.Ignore) return false;
                if (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers) return false;
            }
            return true;
        }

        // ---- casts ----
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            foreach (var c in Collider.s_All.ToArray())
            {
                if (!Accept(c, layerMask, q)) continue;
                if (c.Shape().Raycast(origin, dir, maxDistance, radius, out float d, out Vector3 n))
                {
                    Vector3 p = origin + dir * d;
                    if (radius > 0f) p = c.Shape().ClosestPoint(p);
                    hits.Add(new RaycastHit { collider = c, distance = d, point = p, normal = n });
                }
            }
            return hits;
        }
        static bool Nearest(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = default;
            if (hits.Count == 0) return false;
            hit = hits[0];
            foreach (var h in hits) if (h.distance < hit.distance) hit = h;
            return true;
        }
        static int Fill<T>(List<T> found, T[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        /// <summary>
        /// A ray that starts inside a collider hits it at distance 0 in this stub. Unity's Raycast
        /// does not report a collider that contains the ray's origin.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), results);
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastNonAlloc(ray.origin, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>
        /// For a collider the sphere already overlaps at origin, this stub gives distance 0 and the
        /// collider's closest point to origin. Unity gives Vector3.zero as the point.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        // ---- overlaps ----
        static List<Collider> Overlap(PhysicsShape shape, int layerMask, QueryTriggerInteraction q)
        {
            var found = new List<Collider>();
            Bounds b = shape.bounds;
            foreach (var c in Collider.s_All.ToArray())
            {
                if (!Accept(c, layerMask, q)) continue;
                var s = c.Shape();
                if (s.bounds.Intersects(b) && PhysicsShape.Overlap(shape, s)) found.Add(c);
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(PhysicsShape.Sphere(position, radius), layerMask, queryTriggerInteraction).ToArray();
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(Overlap(PhysicsShape.Sphere(position, radius), layerMask, queryTriggerInteraction), results);
    }
}
