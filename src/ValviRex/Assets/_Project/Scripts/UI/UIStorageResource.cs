/*
 * Shows one storage resource as a selectable icon with its amount, kept current through the
 * resource's change event. It opens the shared description popup on select or hover with the
 * item's localized name and description. Init must run first, because the popup texts read the
 * item it looks up.
 */
using Localization;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class UIStorageResource : Selectable, ICanShowPopup
{
	public UIText text;

	public Image ico;

	public RectTransform rTransform;

	private ItemData item;

	private Transform MainCanvas => GetComponentInParent<Canvas>().transform;

	private Vector3[] corners = new Vector3[4];

	
	public Selectable Selectable => this;

	public GameObject GameObject => base.gameObject;

	public Transform ParentTransform => MainCanvas;

	public ItemData Data => item;

	public Vector3[] WorldCorners
	{
		get
		{
			rTransform.GetWorldCorners(corners);
			return corners;
		}
	}

	public string HeaderText => LocalizationManager.GetText(item.nameId);

	public string DescriptionText => LocalizationManager.GetText(item.descriptionId);

	public void Init(StorageResource res)
	{
		// Removing before adding keeps repeated Init calls with the same resource from subscribing
		// SetText twice.
		res.OnChange -= SetText;
		res.OnChange += SetText;
		item = DataBaseManager.GetItem(res.itemID);
		SetText(res.amount);
		SetIco(item.icon);
	}

	private void SetText(int val)
	{
		text.text = val.ToString();
	}

	private void SetIco(Sprite sprite)
	{
		ico.sprite = sprite;
	}

	/// <summary>
	/// Unlike shop slots, the popup here opens with no interactable check.
	/// </summary>
	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		UISlotDescriptionPopupManager.inst.ShowViewportNormal(this);
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		UISlotDescriptionPopupManager.inst.Hide(this);
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		UISlotDescriptionPopupManager.inst.ShowFast(this);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		UISlotDescriptionPopupManager.inst.Hide(this);
	}
}
