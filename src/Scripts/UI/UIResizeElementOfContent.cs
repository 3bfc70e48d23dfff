/*
 * Sets its own height to the sum of its active children's sizeDelta heights, plus padding at top
 * and bottom and spacing between children, and keeps its width. Only Resize recomputes this.
 */
using UnityEngine;

/// <summary>
/// Container whose height follows its active children laid out one under another (dialog answers).
/// </summary>
public class UIResizeElementOfContent : MonoBehaviour
{
    public float spacing;
    public float padding;

    private RectTransform _rectTransform;

    public RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
    }

    public void Resize()
    {
        float height = padding * 2;
        int count = 0;
        foreach (Transform child in rectTransform)
        {
            var childRect = child as RectTransform;
            if (childRect == null || !child.gameObject.activeSelf) continue;

            height += childRect.sizeDelta.y;
            count++;
        }
        if (count > 1)
        {
            // For example, three active children of height 40 with spacing 5 and padding 10 give
            // 20 + 120 + 10 = 150.
            height += spacing * (count - 1);
        }

        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
    }
}
