/*
 * Forwards pointer input on a RectTransform that displays a camera-rendered UI into that UI. Mouse
 * positions are mapped into the render camera's screen space and raycast with its
 * GraphicRaycaster. One of the Init overloads must run first to supply the camera and raycaster.
 * While the pointer is over the rect, Update tracks the hovered ICanShowPopup and sends it enter
 * and exit events. The click, pointer-down, drag and scroll handlers then act on that item, or on
 * the last selected ScrollRect, mostly using the event data built in the latest Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class TVRaycasterConverter : MonoBehaviour, IPointerClickHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IScrollHandler, IPointerEnterHandler, IPointerExitHandler
{
    private List<RaycastResult> raycastResult = new List<RaycastResult>(1);
    public RectTransform rect;
    private Camera screenCam;
    private GraphicRaycaster raycaster;
    private bool active;

    private Vector2 normalizedPos;

    private UISlotItem dragSlotItem;

    private ICanShowPopup popupItem;
    private ICanShowPopup lastPopupItem;

    public void Init(INeedRaycastConvertion tv)
    {
        screenCam = tv.GetCamera();
        raycaster = tv.GetRaycaster();
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }
    }

    public void Init(Camera cam, GraphicRaycaster raycaster)
    {
        screenCam = cam;
        this.raycaster = raycaster;
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        active = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        active = false;
    }

    void Update()
    {
        // OnPointerEnter sets active and OnPointerExit clears it, so no hover tracking runs while
        // the pointer is outside the rect.
        if (!active)
            return;

        data = new PointerEventData(EventSystem.current)
        {
            position = ConvertPosition(Input.mousePosition, screenCam, rect, out normalizedPos),
        };

        popupItem = RaycastForItem(data);
        // Events go out only when the hovered item changes: an exit to the old item, then an enter
        // to the new one, with the normalized position published through TVRectHelper.
        if (popupItem != lastPopupItem)
        {
            TVRectHelper.lastTVRectNormalizedPosition = normalizedPos;
            if (lastPopupItem != null)
            {
                lastPopupItem.Selectable.OnPointerExit(data);
            }
            if (popupItem != null)
            {
                popupItem.Selectable.OnPointerEnter(data);
            }
            lastPopupItem = popupItem;
        }
    }
    private Button button;
    private ScrollRect lastSelectedScrollRect;
    PointerEventData data;

    public void OnPointerClick(PointerEventData eventData)
    {
        lastSelectedScrollRect = null;
        // A hovered item takes priority; otherwise the first raycast hit carrying a Button is
        // clicked. In both cases the selected object's parent ScrollRect is kept for OnScroll, and
        // it stays null when nothing was selected.
        if (lastPopupItem != null)
        {
            lastPopupItem.Selectable.OnSelect(data);
            EventSystem.current.SetSelectedGameObject(lastPopupItem.GameObject);
            lastSelectedScrollRect = lastPopupItem.GameObject.GetComponentInParent<ScrollRect>();
        }
        else
        {
            raycastResult.Clear();
            raycaster.Raycast(data, raycastResult);
            button = null;
            foreach (RaycastResult result in raycastResult)
            {
                if (result.gameObject != null)
                {
                    button = result.gameObject.GetComponent<Button>();
                    if (button != null)
                    {
                        button.OnPointerClick(data);
                        EventSystem.current.SetSelectedGameObject(button.gameObject);
                        lastSelectedScrollRect = button.gameObject.GetComponentInParent<ScrollRect>();
                        break;
                    }
                }
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        dragSlotItem = null;
        if (lastPopupItem != null)
        {
            // Only a hovered UISlotItem starts a drag; any other hovered item leaves dragSlotItem
            // null, so OnDrag and OnEndDrag do nothing.
            dragSlotItem = lastPopupItem as UISlotItem;
            if (dragSlotItem != null)
            {
                dragSlotItem.OnPointerDown(data);
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragSlotItem == null)
            return;
        dragSlotItem.OnDrag(data);
    }

    public void OnScroll(PointerEventData eventData)
    {
        if (lastSelectedScrollRect != null)
        {
            lastSelectedScrollRect.OnScroll(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (dragSlotItem == null)
            return;
        // The drop target is the hovered item if it is a UISlotItem, and null otherwise.
        UISlotItem dropSlotItem = lastPopupItem as UISlotItem;
        dragSlotItem.OnEndDrag(dropSlotItem);

        if (lastPopupItem != null)
        {
            popupItem.Selectable.OnSelect(data);
        }
        else
        {
            dragSlotItem.OnSelect(data);
        }
        dragSlotItem = null;
    }

    private ICanShowPopup RaycastForItem(PointerEventData eventData)
    {
        raycastResult.Clear();
        raycaster.Raycast(eventData, raycastResult);
        ICanShowPopup result = null;
        // Returns the first hit, in the order the raycaster reports them, that has an
        // ICanShowPopup component, or null if none does.
        foreach (RaycastResult res in raycastResult)
        {
            if (res.gameObject != null)
            {
                result = res.gameObject.GetComponent<ICanShowPopup>(); ;
                if (result != null)
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Dividing the local point by the rect size and adding the pivot gives 0..1 viewport
    /// coordinates inside the rect. Example: width 200, height 100, pivot (0.5, 0.5) and local
    /// point (50, -25) give (0.75, 0.25), which ViewportToScreenPoint scales to the render camera's
    /// pixels.
    /// </summary>
    public static Vector2 ConvertPosition(Vector2 pos, Camera screenCam, RectTransform rt, out Vector2 normalized)
    {
        Vector2 screenPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, pos, null, out screenPos);
        screenPos.x = screenPos.x / rt.rect.width + rt.pivot.x;
        screenPos.y = screenPos.y / rt.rect.height + rt.pivot.y;
        normalized = screenPos;
        screenPos = screenCam.ViewportToScreenPoint(screenPos);
        return screenPos;
    }
}

public static class TVRectHelper
{
    /// <summary>
    /// Starts at (1, 1) and changes each time TVRaycasterConverter sees the hovered item change.
    /// </summary>
    public static Vector2 lastTVRectNormalizedPosition = Vector2.one;
}
