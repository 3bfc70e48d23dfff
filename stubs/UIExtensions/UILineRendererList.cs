// Stand-in for Unity UI Extensions' UILineRendererList (UnityEngine.UI.Extensions): a UI graphic holding the points of
// a polyline and its thickness; adding a point marks the graphic dirty, and its mesh is rebuilt as one quad of
// lineThickness per segment between consecutive points (the mesh is not drawn).
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    public class UILineRendererList : MaskableGraphic
    {
        [SerializeField] internal List<Vector2> m_points = new List<Vector2>();
        public float lineThickness = 2f;

        public void AddPoint(Vector2 pointToAdd)
        {
            m_points.Add(pointToAdd);
            SetAllDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            for (int i = 1; i < m_points.Count; i++)
            {
                Vector2 a = m_points[i - 1], b = m_points[i];
                Vector2 dir = (b - a).normalized;
                Vector2 side = new Vector2(-dir.y, dir.x) * (lineThickness / 2f);
                int v = vh.currentVertCount;
                vh.AddVert(a - side, color, Vector2.zero);
                vh.AddVert(a + side, color, Vector2.up);
                vh.AddVert(b + side, color, Vector2.one);
                vh.AddVert(b - side, color, Vector2.right);
                vh.AddTriangle(v, v + 1, v + 2);
                vh.AddTriangle(v + 2, v + 3, v);
            }
        }
    }
}
