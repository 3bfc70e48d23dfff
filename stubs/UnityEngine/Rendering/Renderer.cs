// Stand-in for Unity's Renderer (UnityEngine) and ShadowCastingMode (UnityEngine.Rendering): enabled flag, sorting
// layer/order, shared and instanced materials, shadow settings and world-space bounds computed from the local bounds
// of what it draws (sprite, mesh) and its transform. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Sorting layers: "Default" is id 0; every other name gets the next id the first time it is used.
        static readonly Dictionary<string, int> s_LayerIds = new Dictionary<string, int> { { "Default", 0 } };
        static readonly Dictionary<int, string> s_LayerNames = new Dictionary<int, string> { { 0, "Default" } };

        static int LayerId(string name)
        {
            name ??= "Default";
            if (!s_LayerIds.TryGetValue(name, out int id))
            {
                id = s_LayerIds.Count;
                s_LayerIds[name] = id; s_LayerNames[id] = name;
            }
            return id;
        }

        bool m_Enabled = true;
        Material m_SharedMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName
        {
            get => s_LayerNames.TryGetValue(sortingLayerID, out var n) ? n : "Default";
            set => sortingLayerID = LayerId(value);
        }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_SharedMaterial;
            set => m_SharedMaterial = value;
        }

        // As in Unity: the first read makes a copy of the shared material that only this renderer uses (a copy made
        // for another renderer, e.g. the original of a clone, is copied again).
        public Material material
        {
            get
            {
                if (m_SharedMaterial == null || m_SharedMaterial.m_Owner != this)
                {
                    m_SharedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material(Shader.Find("Sprites/Default"));
                    m_SharedMaterial.m_Owner = this;
                }
                return m_SharedMaterial;
            }
            set => m_SharedMaterial = value;
        }

        // Bounds in the renderer's local space; a renderer with nothing to draw is a point at its pivot.
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        // World-space axis-aligned box around the local bounds moved by the transform.
        public Bounds bounds
        {
            get
            {
                Bounds lb = LocalBounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 mn = lb.min, mx = lb.max;
                Bounds b = new Bounds(m.MultiplyPoint3x4(mn), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
                return b;
            }
        }
    }
}
