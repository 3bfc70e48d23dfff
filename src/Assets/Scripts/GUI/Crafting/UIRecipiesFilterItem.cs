/*
 * A filter tab button. Selecting it highlights the tab and broadcasts its filter type through a
 * static event that the crafting window handles; disabling the tab clears the highlight.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIRecipiesFilterItem : UIButton
{
	public Image select;
	public CanvasGroup canvas;
	public static Action<ItemFilterType> OnFilterSelected;

	public ItemFilterType type;

	private bool _selected;

	public bool Selected
	{
		get { return _selected; }
		set
		{
			select.enabled = value;
			_selected = value;
		}
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		Selected = true;
		OnFilterSelected?.Invoke(type);
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		Selected = false;
	}

	/// <summary>
	/// Brightness is separate from selection: full alpha for the active filter, half alpha
	/// otherwise.
	/// </summary>
	public virtual void SetBright(bool b)
	{
		canvas.alpha = b ? 1.0f : 0.5f;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Selected = false;
	}
}
