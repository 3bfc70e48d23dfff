// Stand-in for Unity's ScrollRect (UnityEngine.UI): the content's position inside the viewport, read and set as a
// normalized position (0 = left/bottom edge shown, 1 = right/top), moved by scroll events; after LateUpdate a
// Clamped content is kept inside the viewport and an Elastic one springs back to it; onValueChanged reports each
// change of position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Only mouse-wheel scrolling and the LateUpdate bounds pass move the content here. Unity's
    /// ScrollRect also handles dragging, inertia and scrollbars, and this stub has none of them.
    /// Its viewport property has no setter, while Unity's can be set. Content smaller than the view
    /// is only kept inside it here. Unity first widens such content's bounds to the viewport's size
    /// around the content's pivot, which pins the content to one place.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 m_ElasticVelocity;
        Vector2 m_PrevPosition;
        bool m_HasPrev;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport => m_Viewport;
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public ScrollRectEvent onValueChanged => m_OnValueChanged;

        RectTransform ViewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        // the content's rect in the view's local space
        bool Bounds(out Rect view, out Rect contentBounds)
        {
            view = default; contentBounds = default;
            var vr = ViewRect;
            if (m_Content == null || vr == null) return false;
            view = vr.rect;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                Vector2 p = vr.InverseTransformPoint(c);
                min = Vector2.Min(min, p); max = Vector2.Max(max, p);
            }
            contentBounds = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
            return true;
        }

        float GetNormalized(int axis)
        {
            if (!Bounds(out var view, out var cb)) return 0f;
            float cs = cb.size[axis], vs = view.size[axis];
            float vmin = view.min[axis], cmin = cb.min[axis];
            if (cs <= vs) return vmin > cmin ? 1f : 0f;
            return (vmin - cmin) / (cs - vs);
        }

        void SetNormalized(float value, int axis)
        {
            if (!Bounds(out var view, out var cb)) return;
            float hidden = cb.size[axis] - view.size[axis];
            float newMin = view.min[axis] - value * hidden;
            float offset = newMin - cb.min[axis];
            if (Mathf.Abs(offset) <= 0.01f) return;
            var lp = m_Content.localPosition;
            lp[axis] += offset;
            m_Content.localPosition = lp;
        }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition
        {
            get => new Vector2(GetNormalized(0), GetNormalized(1));
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            var delta = data.scrollDelta;
            delta.y *= -1f;   // a scroll event's down is positive, the UI's up is
            if (m_Vertical && !m_Horizontal)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
                delta.x = 0f;
            }
            if (m_Horizontal && !m_Vertical)
            {
                if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
                delta.y = 0f;
            }
            m_Content.localPosition += (Vector3)(delta * m_ScrollSensitivity);
            if (m_MovementType == MovementType.Clamped) m_Content.localPosition += (Vector3)BoundsOffset();
        }

        // how far the content must move so that it covers the view (per axis, 0 when it does)
        Vector2 BoundsOffset()
        {
            var off = Vector2.zero;
            if (!Bounds(out var view, out var cb)) return off;
            for (int a = 0; a < 2; a++)
            {
                if (a == 0 && !m_Horizontal || a == 1 && !m_Vertical) continue;
                float vmin = view.min[a], vmax = view.max[a], cmin = cb.min[a], cmax = cb.max[a];
                if (cb.size[a] <= view.size[a]) { if (cmin < vmin) off[a] = vmin - cmin; else if (cmax > vmax) off[a] = vmax - cmax; continue; }
                if (cmin > vmin) off[a] = vmin - cmin;
                else if (cmax < vmax) off[a] = vmax - cmax;
            }
            return off;
        }

        void LateUpdate()
        {
            if (m_Content == null) return;
            var off = BoundsOffset();
            if (off != Vector2.zero)
            {
                if (m_MovementType == MovementType.Clamped)
                    m_Content.localPosition += (Vector3)off;
                else if (m_MovementType == MovementType.Elastic)
                {
                    var lp = (Vector2)m_Content.localPosition;
                    var target = lp + off;
                    var np = Vector2.SmoothDamp(lp, target, ref m_ElasticVelocity, m_Elasticity, float.PositiveInfinity, Time.unscaledDeltaTime);
                    m_Content.localPosition = new Vector3(np.x, np.y, m_Content.localPosition.z);
                }
            }
            else m_ElasticVelocity = Vector2.zero;

            var pos = normalizedPosition;
            if (!m_HasPrev || pos != m_PrevPosition)
            {
                bool fire = m_HasPrev;
                m_PrevPosition = pos;
                m_HasPrev = true;
                if (fire) m_OnValueChanged.Invoke(pos);
            }
        }
    }
}
