/*
 * Brings the chosen window to the front by moving it last among its siblings.
 */
using UnityEngine;

public class UIInventoryTabsControl : MonoBehaviour
{

    public RectTransform[] windows;

    public void SelectView(int index)
    {
        windows[index].SetAsLastSibling();
    }
}
