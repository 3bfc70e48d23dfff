// Stand-in for Unity's Graphic and MaskableGraphic (UnityEngine.UI): colour (and the serialized raycast-target flag)
// held as data; enabled graphics register so the GraphicRaycaster can hit them. A graphic whose vertices are dirty
// (enabled, colour changed, SetVerticesDirty/SetAllDirty) has its mesh rebuilt once at the end of the frame through
// OnPopulateMesh, as Unity's canvas update does (the mesh is not drawn).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        internal static readonly List<Graphic> s_Enabled = new List<Graphic>();
        static readonly List<Graphic> s_Dirty = new List<Graphic>();
        static bool s_Hooked;

        protected static Texture2D s_WhiteTexture;

        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        bool m_VertsDirty;

        static Graphic()
        {
            s_WhiteTexture = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "UnityWhite" };
        }

        public virtual Color color
        {
            get => m_Color;
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }

        internal bool RaycastTarget => m_RaycastTarget;

        public virtual Texture mainTexture => s_WhiteTexture;

        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();

        /// <summary>
        /// Marks only the vertices, unlike Unity, where SetAllDirty also marks the layout and
        /// material for rebuild.
        /// </summary>
        public virtual void SetAllDirty() => SetVerticesDirty();

        public virtual void SetVerticesDirty()
        {
            if (!IsActive() || m_VertsDirty) return;
            m_VertsDirty = true;
            s_Dirty.Add(this);
            if (!s_Hooked) { s_Hooked = true; EngineLoop.AfterLateUpdate += RebuildDirty; EngineLoop.AfterReset += () => s_Dirty.Clear(); }
        }

        static void RebuildDirty()
        {
            if (s_Dirty.Count == 0) return;
            var batch = s_Dirty.ToArray();
            s_Dirty.Clear();
            foreach (var g in batch)
            {
                if (g == null) continue;
                g.m_VertsDirty = false;
                if (!g.IsActive()) continue;
                g.OnPopulateMesh(new VertexHelper());
            }
        }

        // the default mesh: one quad over the rect in the graphic's colour
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform != null ? rectTransform.rect : Rect.zero;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), m_Color, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), m_Color, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), m_Color, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), m_Color, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        // whether a screen point falls on this graphic (screen-space mapping, see RectTransformUtility)
        internal bool HitBy(Vector2 screenPoint) =>
            rectTransform != null && RectTransformUtility.ContainsScreenPoint(rectTransform, screenPoint, null);

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Enabled.Contains(this)) s_Enabled.Add(this);
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            s_Enabled.Remove(this);
            base.OnDisable();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
