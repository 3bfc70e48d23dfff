// Stand-in for Unity's NavMeshSurface, NavMeshData, CollectObjects, NavMeshCollectGeometry (UnityEngine.AI,
// NavMeshComponents): building collects, as the game sets it, the render meshes on its layers whose bounds meet its
// volume (center and size in its own space), their triangles in world space being the nav mesh (NavMesh samples it
// while the surface is enabled); an update collects again and completes on the next frame.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum CollectObjects { All = 0, Volume = 1, Children = 2 }
    public enum NavMeshCollectGeometry { RenderMeshes = 0, PhysicsColliders = 1 }

    public sealed class NavMeshData : Object
    {
        // world-space triangles (three corners each) and their outline: the edges of one triangle only, each with its
        // direction into the mesh
        internal Vector3[] triangles = new Vector3[0];
        internal (Vector3 a, Vector3 b, Vector3 inward)[] outline = new (Vector3, Vector3, Vector3)[0];

        internal void Set(List<Vector3> corners)
        {
            triangles = corners.ToArray();
            var edges = new Dictionary<(Vector3, Vector3), (Vector3 a, Vector3 b, Vector3 inward)>();
            var shared = new HashSet<(Vector3, Vector3)>();
            for (int t = 0; t + 2 < triangles.Length; t += 3)
            {
                Vector3 normal = Vector3.Cross(triangles[t + 1] - triangles[t], triangles[t + 2] - triangles[t]);
                for (int e = 0; e < 3; e++)
                {
                    Vector3 a = triangles[t + e], b = triangles[t + (e + 1) % 3], other = triangles[t + (e + 2) % 3];
                    var key = a.x < b.x || (a.x == b.x && a.y < b.y) || (a.x == b.x && a.y == b.y && a.z < b.z) ? (a, b) : (b, a);
                    if (edges.Remove(key) || shared.Contains(key)) { shared.Add(key); continue; }
                    Vector3 inward = Vector3.Cross(normal, b - a).normalized;
                    if (Vector3.Dot(inward, other - a) < 0f) inward = -inward;
                    edges[key] = (a, b, inward);
                }
            }
            outline = new List<(Vector3, Vector3, Vector3)>(edges.Values).ToArray();
        }
    }

    public class NavMeshSurface : MonoBehaviour
    {
        [SerializeField] Vector3 m_Center = new Vector3(0f, 2f, 0f);
        [SerializeField] Vector3 m_Size = new Vector3(10f, 10f, 10f);
        [SerializeField] LayerMask m_LayerMask = -1;
        [SerializeField] NavMeshCollectGeometry m_UseGeometry;
        [SerializeField] CollectObjects m_CollectObjects;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        public LayerMask layerMask { get => m_LayerMask; set => m_LayerMask = value; }
        public NavMeshCollectGeometry useGeometry { get => m_UseGeometry; set => m_UseGeometry = value; }
        public CollectObjects collectObjects { get => m_CollectObjects; set => m_CollectObjects = value; }
        public NavMeshData navMeshData { get; set; }

        void OnEnable() => NavMesh.AddData(navMeshData);

        void OnDisable() => NavMesh.RemoveData(navMeshData);

        public void BuildNavMesh()
        {
            NavMesh.RemoveData(navMeshData);
            navMeshData = new NavMeshData { name = gameObject.name };
            Collect(navMeshData);
            if (isActiveAndEnabled) NavMesh.AddData(navMeshData);
        }

        public AsyncOperation UpdateNavMesh(NavMeshData data)
        {
            if (data != null) Collect(data);
            var op = new AsyncOperation();
            EngineLoop.CompleteNextFrame(op);
            return op;
        }

        /// <summary>
        /// Ignores m_CollectObjects and m_UseGeometry, unlike Unity. It always takes the enabled
        /// render meshes on the layer mask whose bounds meet the volume. In Unity,
        /// CollectObjects.All gathers the whole scene regardless of the volume, Children gathers
        /// only this object's children, and PhysicsColliders builds from colliders instead of
        /// render meshes.
        /// </summary>
        void Collect(NavMeshData data)
        {
            var toWorld = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
            Vector3 min = m_Center - m_Size * 0.5f, max = m_Center + m_Size * 0.5f;
            var volume = new Bounds(toWorld.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                volume.Encapsulate(toWorld.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            var triangles = new List<Vector3>();
            foreach (var filter in FindObjectsOfType<MeshFilter>())
            {
                var renderer = filter.GetComponent<MeshRenderer>();
                if (filter.mesh == null || renderer == null || !renderer.enabled || (m_LayerMask & (1 << filter.gameObject.layer)) == 0
                    || !renderer.bounds.Intersects(volume)) continue;
                var meshToWorld = filter.transform.localToWorldMatrix;
                var vertices = filter.mesh.vertices;
                foreach (int v in filter.mesh.triangles) triangles.Add(meshToWorld.MultiplyPoint3x4(vertices[v]));
            }
            data.Set(triangles);
        }
    }
}
