/*
 * Represents one craftable recipe as a selectable button in the crafting list, and Init must run
 * before anything else uses it. Init stores the blueprint, takes the icon, the text ids and the
 * filter category from the blueprint's first result item, and reads the saved flag that shows the
 * new badge. Selecting the button highlights it, reports its id to the callback given to Init and
 * shows the description popup. After one second of real time it also clears the new badge and its
 * saved flag; deselecting hides the popup and cancels a pending clear. Hovering the pointer shows
 * and hides the same popup independently of selection.
 */
using System;
using System.Collections;
using Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class CraftRecipeTemplate : UnityEngine.UI.Button, ICanShowPopup
{
	public UnityEngine.CanvasGroup canvas;
	public UIText descriptionText;
	public Image itemImg;
	public Image selectionImg;
	public Image newSignImg;

	private Action<string> OnSelectedAction;

	private RectTransform _rT;

	public ItemFilterType FilterType { get; private set; }
	private ItemData _itemData;

	private bool _selected;

	public ItemBlueprint Task
	{
		get;
		private set;
	}
	
	public string Id { get; private set; }

	public bool Selected
	{
		get { return _selected; }
		set
		{
			selectionImg.enabled = value;
			_selected = value;
		}
	}

	/// <summary>
	/// These members serve the popup manager; the button itself is both the selectable and the
	/// popup source.
	/// </summary>
	public Selectable Selectable => this;
	public GameObject GameObject => gameObject;
	public Transform ParentTransform { get; private set; }
	public ItemData Data => _itemData;

	private Vector3[] _corners = new Vector3[4];
	/// <summary>
	/// One four-element array is reused, so each read overwrites the corners returned by the
	/// previous read. GetWorldCorners needs _rT, which is set only in Init.
	/// </summary>
	public Vector3[] WorldCorners
	{
		get
		{
			_rT.GetWorldCorners(_corners);
			return _corners;
		}
	}

	private int _itemDescriptionLocID;
	private int _itemNameLocID;
	public string HeaderText => LocalizationManager.GetText(_itemNameLocID);
	public string DescriptionText => LocalizationManager.GetText(_itemDescriptionLocID);

	BlueprintSaveData saveData;
	private Coroutine disablingNewSign;

	protected override void OnDestroy()
	{
		StopAllCoroutines();
		base.OnDestroy();
	}

	/// <summary>
	/// Expects bp.resultItems to hold at least one entry. Index 0 supplies the icon, the popup
	/// texts and, through SetFilterType, the filter category.
	/// </summary>
	public void Init(ItemBlueprint bp, Action<string> onSelect)
	{
		Id = bp.Id;
		descriptionText.text = LocalizationManager.GetText(bp.nameId);
		Task = bp;
		OnSelectedAction = onSelect;
		Selected = false;
		_rT = GetComponent<RectTransform>();
		var itemData = bp.resultItems[0].item;
		itemImg.sprite = itemData.icon;
		_itemData = itemData;
		_itemNameLocID = itemData.nameId;
		_itemDescriptionLocID = itemData.descriptionId;

		// The badge follows the saved state and is turned off only by IEDisableNewSign.
		saveData = PlayerProfileController.GetBlueprintData(Id, ItemType.ItemBlueprint);
		newSignImg.enabled = saveData.isNew;

		SetFilterType();
	}

	public void Run()
	{
		if(Task.onCraftEvents != null)
		{
			foreach (var item in Task.onCraftEvents)
			{
				item.Run();
			}
		}
	}

	/// <summary>
	/// Does nothing when the recipe is no longer new, so reselecting a recipe that has already been
	/// seen starts no timer.
	/// </summary>
	private void StartNewSignDisablingCoroutine()
	{
		if (saveData != null && saveData.isNew)
		{
			disablingNewSign = StartCoroutine(IEDisableNewSign());
		}
	}

	private void StopDisablingNewSignCoroutine()
	{
		if (disablingNewSign != null)
		{
			StopCoroutine(disablingNewSign);
		}
		disablingNewSign = null;
	}

	/// <summary>
	/// WaitForSecondsRealtime is unaffected by Time.timeScale, so the one-second delay still runs
	/// when the time scale is zero.
	/// </summary>
	IEnumerator IEDisableNewSign()
    {
		yield return new WaitForSecondsRealtime(1);
		newSignImg.enabled = false;
		saveData.isNew = false;
    }


	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		Selected = true;
		// The callback fires only once Init has set Task.
		if (Task != null)
		{
			OnSelectedAction?.Invoke(Id);
		}
		UISlotDescriptionPopupManager.inst.ShowViewportNormal(this);

		StartNewSignDisablingCoroutine();
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		Selected = false;
		UISlotDescriptionPopupManager.inst.Hide(this);

		// Deselecting during the one-second wait leaves the recipe marked new.
		StopDisablingNewSignCoroutine();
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

	public void SetBright(bool b)
	{
		canvas.alpha = b ? 1.0f : 0.5f;
	}

	/// <summary>
	/// For example, a Clothes result gives Equips and a SellableItem gives Resources; any type not
	/// listed falls into Trash.
	/// </summary>
	private void SetFilterType()
	{
		switch (Task.resultItems[0].item.Type)
		{
			case ItemType.Weapon:
			case ItemType.SpecialItem:
				FilterType = ItemFilterType.Weapons;
				break;
			case ItemType.UsableItem:
				FilterType = ItemFilterType.Usable;
				break;
			case ItemType.Clothes:
				FilterType = ItemFilterType.Equips;
				break;
			case ItemType.WeaponPart:
				FilterType = ItemFilterType.WeaponParts;
				break;
			case ItemType.Resource:
			case ItemType.SellableItem:
				FilterType = ItemFilterType.Resources;
				break;
			default:
				FilterType = ItemFilterType.Trash;
				break;
		}
	}
}
