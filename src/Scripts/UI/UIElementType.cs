/*
 * Exposes the inspector-set element type through IUIElementType.
 */
using UnityEngine;

public class UIElemetType : MonoBehaviour, IUIElementType
{
    public UIElementTypes Type;

    public UIElementTypes elementType
    {
        get
        {
            return Type;
        }
    }
}
