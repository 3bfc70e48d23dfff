// Stand-in for Unity's NavMeshSurface, NavMeshData, CollectObjects, NavMeshCollectGeometry (UnityEngine.AI,
// NavMeshComponents): holds its build settings; building makes an empty NavMeshData (the stand-in needs no mesh),
// an update completes on the next frame.
namespace UnityEngine.AI
{
    public enum CollectObjects { All = 0, Volume = 1, Children = 2 }
    public enum NavMeshCollectGeometry { RenderMeshes = 0, PhysicsColliders = 1 }

    public sealed class NavMeshData : Object
    {
        public Bounds sourceBounds { get; internal set; }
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

        public void BuildNavMesh()
        {
            navMeshData = new NavMeshData { name = gameObject.name, sourceBounds = new Bounds(m_Center, m_Size) };
        }

        public AsyncOperation UpdateNavMesh(NavMeshData data)
        {
            if (data != null) data.sourceBounds = new Bounds(m_Center, m_Size);
            var op = new AsyncOperation();
            EngineLoop.CompleteNextFrame(op);
            return op;
        }
    }
}
