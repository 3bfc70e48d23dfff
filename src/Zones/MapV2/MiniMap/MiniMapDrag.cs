using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary> Tells the minimap that the player drags its paper (the scroll view then moves freely) </summary>
public class MiniMapDrag : MonoBehaviour, IDragHandler
{
    public Action onDrag;

    public void OnDrag(PointerEventData eventData)
    {
        onDrag?.Invoke();
    }
}
