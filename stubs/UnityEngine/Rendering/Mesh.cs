// Stand-in for Unity's Mesh, MeshFilter and MeshRenderer (UnityEngine): a mesh holds vertices and triangles and
// computes its bounds and per-vertex normals when asked; a MeshFilter holds the mesh a MeshRenderer (bounds from that
// mesh) would draw. Nothing is drawn.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        int[] m_Triangles = new int[0];

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
        }

        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set => m_Triangles = value != null ? (int[])value.Clone() : new int[0];
        }

        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
            bounds = b;
        }

        // Area-weighted average of the face normals around each vertex.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
            {
                int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                return f != null && f.mesh != null ? f.mesh.bounds : base.LocalBounds;
            }
        }
    }
}
