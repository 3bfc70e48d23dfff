// Stand-in for Unity's layout groups (UnityEngine.UI): GridLayoutGroup and VerticalLayoutGroup place their active
// children as Unity's do in its layout pass at the end of each frame (and on LayoutRebuilder.ForceRebuildLayoutImmediate),
// with the settings the game's prefabs use: from the upper left corner of the group's rect (Unity's default start
// corner, start axis and child alignment), no padding. A grid gives each child its cell size and fills a row of
// constraintCount cells (FixedColumnCount) or of as many as the rect's width holds (Flexible) before the next row; a
// vertical group stacks its children downward at their own size. Both keep spacing between them.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        // the active children, in order
        protected List<RectTransform> rectChildren
        {
            get
            {
                var children = new List<RectTransform>();
                foreach (Transform child in transform)
                    if (child is RectTransform rt && child.gameObject.activeSelf) children.Add(rt);
                return children;
            }
        }

        internal abstract void SetLayout();

        void LateUpdate() => SetLayout();

        // puts the child's top left corner at (x, y) right of and below the top left corner of the group, at that size
        protected static void SetChild(RectTransform child, float x, float y, Vector2 size)
        {
            child.anchorMin = child.anchorMax = new Vector2(0f, 1f);
            child.sizeDelta = size;
            child.anchoredPosition = new Vector2(x + size.x * child.pivot.x, -y - size.y * (1f - child.pivot.y));
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1 }

        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing;
        [SerializeField] Constraint m_Constraint;
        [SerializeField] int m_ConstraintCount = 2;

        internal override void SetLayout()
        {
            var children = rectChildren;
            float width = ((RectTransform)transform).rect.width;
            int columns = m_Constraint == Constraint.FixedColumnCount ? m_ConstraintCount
                : Mathf.Max(1, Mathf.FloorToInt((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
            for (int i = 0; i < children.Count; i++)
                SetChild(children[i], i % columns * (m_CellSize.x + m_Spacing.x), i / columns * (m_CellSize.y + m_Spacing.y), m_CellSize);
        }
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;

        internal override void SetLayout()
        {
            float y = 0f;
            foreach (var child in rectChildren)
            {
                var size = child.sizeDelta;
                SetChild(child, 0f, y, size);
                y += size.y + m_Spacing;
            }
        }
    }
}
