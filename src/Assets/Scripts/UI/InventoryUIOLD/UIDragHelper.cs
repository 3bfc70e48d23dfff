using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes the picture that follows the pointer while an inventory item is dragged (the slot destroys it on drop).
/// </summary>
public static class UIDragHelper
{
    public static Image GetDragItem(Sprite sprite)
    {
        var go = new GameObject("DragItem", typeof(RectTransform));
        go.SetActive(false);
        var dragItem = go.AddComponent<Image>();
        dragItem.sprite = sprite;
        return dragItem;
    }
}
