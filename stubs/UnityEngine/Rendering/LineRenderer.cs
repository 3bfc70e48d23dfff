// Stand-in for Unity's LineRenderer and TrailRenderer (UnityEngine): a line holds its list of points (resized by
// positionCount); a trail keeps no history of points because nothing is drawn, so Clear has nothing to drop.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }
}
