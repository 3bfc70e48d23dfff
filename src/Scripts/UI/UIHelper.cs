using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers for the layout of UI elements.
/// </summary>
public static class UIHelper
{
    /// <summary> Size of the text's rect that holds all of its text at its current width </summary>
    public static Vector2 GetResizeSizeTextRect(Text text)
    {
        var rectTransform = text.rectTransform;
        float width = rectTransform.rect.width;
        return new Vector2(width, text.preferredHeight);
    }
}
