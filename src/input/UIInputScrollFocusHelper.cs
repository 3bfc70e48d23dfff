/*
 * Keeps the selected UI element in view inside a ScrollRect when the selection changes. OnEnable
 * caches components, subscribes to OnChangedSelect and scrolls to the current selection. A
 * selection that is a direct child of content gets a target normalized position from
 * CalculateScroll, and Update moves toward it each frame. Mouse movement or clicks stop the
 * scrolling and hold it off for 0.25 seconds.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UIInputScrollFocusHelper : MonoBehaviour
{
	public float padding;

	public float moveSpeed = 10f;

	public Image indicatorSelectScrollRect;

	public bool verticalOnly;

	/// <summary>
	/// Remaps the vertical target as x + t*(1 - x + y); with (0.1, 0), t=0 gives 0.1 and t=1 gives
	/// 1.0.
	/// </summary>
	public Vector2 yStretch;

	private ScrollRect scrollRect;

	private RectTransform scrollRectTransform;

	private RectTransform contentRectTransform;

	/// <summary>
	/// Reused for every GetWorldCorners call.
	/// </summary>
	private Vector3[] elementCorners = new Vector3[4];

	private Vector3[] contentCorners = new Vector3[4];

	private Vector2 targetPos;

	private bool isScrolling;

	private bool isMouseUsed;

	private float mouseUsedTimer;

	private const float MouseUsedMaxTime = 0.25f;

	private void OnEnable()
	{
		if (scrollRect == null)
		{
			scrollRect = base.gameObject.GetComponent<ScrollRect>();
		}
		if (scrollRectTransform == null)
		{
			scrollRectTransform = base.gameObject.GetComponent<RectTransform>();
		}
		if (contentRectTransform == null)
		{
			contentRectTransform = scrollRect.content.gameObject.GetComponent<RectTransform>();
		}
		// Removing before adding means repeated enables leave only one subscription.
		EventSystemSelectController.OnChangedSelect -= ScrollToSelectedObject;
		EventSystemSelectController.OnChangedSelect += ScrollToSelectedObject;
		if (EventSystem.current != null)
		{
			ScrollToSelectedObject(EventSystem.current.currentSelectedGameObject);
		}
		SetScrollingIndicatorActive(isActive: false);
	}

	private void OnDisable()
	{
		EventSystemSelectController.OnChangedSelect -= ScrollToSelectedObject;
	}

	private void Update()
	{
		// Mouse activity starts a 0.25 second window in which isScrolling is forced off.
		if (!isMouseUsed && (Input.GetAxis("mouse x") > 0f || Input.GetAxis("mouse y") > 0f || Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.Mouse1)))
		{
			isMouseUsed = true;
			isScrolling = false;
			mouseUsedTimer = 0f;
		}
		if (isMouseUsed)
		{
			mouseUsedTimer += Time.deltaTime;
			if (mouseUsedTimer >= MouseUsedMaxTime)
			{
				isMouseUsed = false;
			}
			else
			{
				isScrolling = false;
			}
		}
		if (isScrolling)
		{
			ScrollOnUpdate();
		}
	}

	public void ResetScroll()
	{
		isScrolling = false;
		// Vector2.one puts the view at the right and top ends.
		scrollRect.normalizedPosition = Vector2.one;
	}

	public void ScrollToSelectedObject(GameObject selectedObject)
	{
		if (selectedObject == null)
		{
			SetScrollingIndicatorActive(isActive: false);
			return;
		}
		// Only direct children of content count; a selection nested deeper does not scroll and
		// turns the indicator off.
		foreach (Transform item in scrollRect.content.transform)
		{
			if (item.gameObject == selectedObject)
			{
				CalculateScroll(selectedObject);
				SetScrollingIndicatorActive(isActive: true);
				return;
			}
		}
		SetScrollingIndicatorActive(isActive: false);
	}

	private void CalculateScroll(GameObject selectedObject)
	{
		RectTransform component = selectedObject.GetComponent<RectTransform>();
		if (!(component == null))
		{
			component.GetWorldCorners(elementCorners);
			contentRectTransform.GetWorldCorners(contentCorners);
			int num;
			Vector2 zero = Vector2.zero;
			// Picks a corner index by the element's quadrant relative to the content's position.
			// Following GetWorldCorners order: left and below is 0 (bottom-left), left and above
			// is 1, right and above is 2, right and below is 3.
			num = ((!(component.position.x > contentRectTransform.position.x)) ? ((!(component.position.y > contentRectTransform.position.y)) ? 0 : 1) : ((!(component.position.y > contentRectTransform.position.y)) ? 3 : 2));
			Vector2 vector = elementCorners[num];
			// If that corner lies within padding of the content's matching corner, the target is
			// pushed outward by padding: +x for indices 2 and 3, -x for 0 and 1.
			if (Mathf.Abs(vector.x - contentCorners[num].x) <= padding)
			{
				zero.x = ((num > 1) ? padding : (padding * -1f));
			}
			if (Mathf.Abs(vector.y - contentCorners[num].y) <= padding)
			{
				// Top corners (1 and 2) get +padding on y, bottom corners get -padding.
				zero.y = ((num > 0 && num < 3) ? padding : (padding * -1f));
			}
			vector += zero;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(contentRectTransform, vector, null, out var localPoint);
			// Local position divided by size, plus pivot, gives 0 to 1: width 200, pivot 0.5 and
			// local x 50 give 0.75.
			targetPos.x = Mathf.Clamp01(localPoint.x / contentRectTransform.rect.width + contentRectTransform.pivot.x);
			targetPos.y = yStretch.x + Mathf.Clamp01(localPoint.y / contentRectTransform.rect.height + contentRectTransform.pivot.y) * (1f + (-yStretch.x + yStretch.y));
			isScrolling = true;
		}
	}

	private void ScrollOnUpdate()
	{
		if (verticalOnly)
		{
			// The current x is kept, so only the vertical position changes.
			targetPos.x = scrollRect.normalizedPosition.x;
		}
		// Uses unscaled time, so scrolling continues when Time.timeScale is zero.
		scrollRect.normalizedPosition = Vector2.MoveTowards(scrollRect.normalizedPosition, targetPos, Time.unscaledDeltaTime * moveSpeed);
		// Within 0.01 in normalized units counts as arrived and stops the scroll.
		if (Vector2.Distance(scrollRect.normalizedPosition, targetPos) < 0.01f)
		{
			isScrolling = false;
		}
	}

	private void SetScrollingIndicatorActive(bool isActive)
	{
		if (!(indicatorSelectScrollRect == null))
		{
			indicatorSelectScrollRect.enabled = isActive;
		}
	}
}
