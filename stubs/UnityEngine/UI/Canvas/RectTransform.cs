// Stand-in for Unity's RectTransform (UnityEngine): a Transform with anchors, pivot, size and an anchored position
// (Unity's serialized m_ fields). The rect is computed from the parent's rect, the anchors, sizeDelta and pivot; the
// local position is kept at the anchor reference point + anchoredPosition, so when a parent's rect changes, or the
// object is instantiated or re-parented (worldPositionStays false) under another rect, it keeps its place relative to
// its anchors, as in Unity. A move made through Transform (position/localPosition) is taken over into
// anchoredPosition the next time the RectTransform looks (or when a rect above it changes).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_PlacedAt;   // the local position (x, y) this RectTransform last gave itself

        RectTransform() { }

        Rect ParentRect => m_Parent is RectTransform p ? p.rect : Rect.zero;

        // where anchoredPosition (0,0) puts the pivot, in the parent's local space
        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
                float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
                return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
            }
        }

        // a move made through Transform since the last placement becomes the anchored position
        void Adopt()
        {
            var lp = (Vector2)localPosition;
            if (lp.x != m_PlacedAt.x || lp.y != m_PlacedAt.y) { m_AnchoredPosition = lp - AnchorReference; m_PlacedAt = lp; }
        }

        void Place()
        {
            var p = AnchorReference + m_AnchoredPosition;
            m_PlacedAt = p;
            var lp = localPosition;
            if (lp.x != p.x || lp.y != p.y) localPosition = new Vector3(p.x, p.y, lp.z);
        }

        void Sync() { Adopt(); Place(); }

        // changes this rect: every RectTransform below keeps its anchored position
        void ChangeRect(System.Action change)
        {
            ForTree(this, rt => rt.Adopt());
            change();
            ForTree(this, rt => rt.Place());
        }

        static void ForTree(Transform t, System.Action<RectTransform> action)
        {
            if (t is RectTransform rt) action(rt);
            for (int i = 0; i < t.m_Children.Count; i++) ForTree(t.m_Children[i], action);
        }

        void OnEnable() => Sync();
        void OnTransformParentChanged() => ForTree(this, rt => rt.Sync());

        public Vector2 anchoredPosition
        {
            get { Sync(); return m_AnchoredPosition; }
            set { Adopt(); m_AnchoredPosition = value; Place(); }
        }
        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set { if (m_AnchorMin != value) ChangeRect(() => m_AnchorMin = value); }
        }
        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set { if (m_AnchorMax != value) ChangeRect(() => m_AnchorMax = value); }
        }
        public Vector2 pivot
        {
            get => m_Pivot;
            set { if (m_Pivot != value) ChangeRect(() => m_Pivot = value); }
        }
        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set { if (m_SizeDelta != value) ChangeRect(() => m_SizeDelta = value); }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                float w = pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        // lower-left corner relative to the lower-left anchor
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                var d = value - offsetMin;
                ChangeRect(() => { m_SizeDelta -= d; m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot); });
            }
        }
        // upper-right corner relative to the upper-right anchor
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var d = value - offsetMax;
                ChangeRect(() => { m_SizeDelta += d; m_AnchoredPosition += Vector2.Scale(d, m_Pivot); });
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var pr = ParentRect;
            float parentSize = i == 0 ? pr.width : pr.height;
            var s = m_SizeDelta;
            s[i] = size - parentSize * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = s;
        }

        // bottom-left, top-left, top-right, bottom-right, in world space
        public void GetWorldCorners(Vector3[] corners)
        {
            Sync();
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
