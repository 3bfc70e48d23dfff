using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Button that also tells when the pointer enters and leaves it (answers of comics).
/// </summary>
public class UIButtonWithEvents : Button
{
    public event Action<UIButtonWithEvents> OnMouseEnterEvent;
    public event Action<UIButtonWithEvents> OnMouseExitEvent;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        OnMouseEnterEvent?.Invoke(this);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        OnMouseExitEvent?.Invoke(this);
    }
}
