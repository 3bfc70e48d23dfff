/*
 * Cost slot that shows an item icon with "available/required" counts, tinted by whether the player
 * has enough. It opens the item's description popup on selection or hover. Init fills the slot and
 * caches the parent Canvas and RectTransform that the popup reads through ParentTransform and
 * WorldCorners, so Init must run before the popup opens. Clear shows the empty-slot image and
 * stops popups.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class CostItemTemplate : Button, ICanShowPopup
{
	public GameObject valueTextGO;
	public UIText valueText;
	public Image inactiveSlotImg;
	public Image frameImg;
	public Image itemImg;
	public Image bgImg;
	public Color sufficientFrameColor;
	public Color insufficientFrameColor;
	public Color sufficientItemColor;
	public Color insufficientItemColor;
	public Color sufficientTextColor;
	public Color insufficientTextColor;
	/// <summary>
	/// Reused buffer; WorldCorners refills this same array and returns it on each read.
	/// </summary>
	private Vector3[] corners = new Vector3[4];
	private RectTransform rTransform;
	private ItemData _itemData;
	private bool hasItem;
	public Transform ParentTransform { get; private set; }
	public Selectable Selectable => this;
	public GameObject GameObject => gameObject;
	public ItemData Data => _itemData;
	public Vector3[] WorldCorners
	{
		get
		{
			rTransform.GetWorldCorners(corners);
			return corners;
		}
	}
	public string HeaderText => Localization.LocalizationManager.GetText(_itemData.nameId);
	public string DescriptionText => Localization.LocalizationManager.GetText(_itemData.descriptionId);

	public void Init(ItemData item, int count, int availableAmount, bool hasEnough)
	{
		itemImg.sprite = item.icon;
		// Example: availableAmount 3 and count 5 show "3/5".
		valueText.text = $"{availableAmount}/{count}";

		_itemData = item;

		if (hasEnough)
		{
			valueText.color = sufficientTextColor;
			frameImg.color = sufficientFrameColor;
			itemImg.color = sufficientItemColor;
		}
		else
		{
			valueText.color = insufficientTextColor;
			frameImg.color = insufficientFrameColor;
			itemImg.color = insufficientItemColor;
		}

		SetSlotActiveState(true);

		// The popup handlers run only while this is true.
		hasItem = item != null;
		// Needs a Canvas among the parents; the popup uses its transform.
		ParentTransform = GetComponentInParent<Canvas>().transform;
		rTransform = GetComponent<RectTransform>();
	}

	public void Init(ItemValuePair item, int availableAmount, bool hasEnough)
	{
		Init(item.item, item.value, availableAmount, hasEnough);
	}

	/// <summary>
	/// Inventory items are always tinted as sufficient.
	/// </summary>
	public void Init(InventorySystem.SlotItem item, int availableAmount)
	{
		Init(item.data, item.amount, availableAmount, true);
	}

	public void Clear()
	{
		SetSlotActiveState(false);
		hasItem = false;
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		if (!hasItem)
			return;
		// Selection opens the popup through ShowViewportNormal and pointer hover through ShowFast;
		// both hide on leave.
		UISlotDescriptionPopupManager.inst.ShowViewportNormal(this);
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		if (!hasItem)
			return;
		UISlotDescriptionPopupManager.inst.Hide(this);
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		if (!hasItem)
			return;
		UISlotDescriptionPopupManager.inst.ShowFast(this);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		if (!hasItem)
			return;
		UISlotDescriptionPopupManager.inst.Hide(this);
	}

	/// <summary>
	/// The content images and count text are shown together, and the empty-slot image is shown in
	/// their place.
	/// </summary>
	private void SetSlotActiveState(bool turnOn)
	{
		frameImg.enabled = turnOn;
		itemImg.enabled = turnOn;
		bgImg.enabled = turnOn;
		valueTextGO.SetActive(turnOn);
		inactiveSlotImg.enabled = !turnOn;
	}
}
