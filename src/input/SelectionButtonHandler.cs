/*
 * Shows the selection frame and invokes OnShow while the Selectable is selected, and hides it and
 * invokes OnHide on deselect. Pointer hover also selects the control, so mouse and navigation
 * share one highlight.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class SelectionButtonHandler : MonoBehaviour, ISelectHandler, IEventSystemHandler, IDeselectHandler, IPointerEnterHandler
{
	private Selectable button;

	public Image selectionFrame;

	public UnityEvent OnShow;

	public UnityEvent OnHide;

	private void Awake()
	{
		button = GetComponent<Selectable>();
	}

	public void OnSelect(BaseEventData eventData)
	{
		selectionFrame.enabled = true;
		if (OnShow != null)
		{
			OnShow.Invoke();
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Selecting on hover goes through OnSelect, so the frame follows the pointer too.
		button.Select();
	}

	public void OnDeselect(BaseEventData eventData)
	{
		selectionFrame.enabled = false;
		if (OnHide != null)
		{
			OnHide.Invoke();
		}
	}
}
