/*
 * Shows one shop offer as a selectable button. It holds a stock entry and its price, swaps to a
 * stub icon and locks itself when stock runs out, and opens or hides the shared description popup
 * on selection and hover. Selection and buy requests go out through static events, so listeners
 * hear about every slot. Init must run before use, because the popup texts and the sold-out checks
 * read the stored item.
 */
using System;
using System.Runtime.CompilerServices;
using InventorySystem;
using Localization;
using Sounds;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class UIShopSlotItem : Button, ICanShowPopup
{
	public static event Action<UIShopSlotItem> OnShopSlotSelected;

	public static event Action<UIShopSlotItem> OnShopSlotBuy;
	public Image ico;

	public Image selectFrame;

	public Image back;

	public Image currencyIco;

	public UIText priceView;
	public CanvasGroup canvas;

	public Color normalColor;

	public Sprite stubIco;

	public Sprite moneyIco;

	public Sprite infoIco;

	public Button buyButton;

	public Color noMoneyColor;

	private Transform MainCanvas => GetComponentInParent<Canvas>().transform;

	private RectTransform RTransform => GetComponent<RectTransform>();

	private Vector3[] corners = new Vector3[4];

	private int nameId;

	/// <summary>
	/// Setting goes through OnSetItem, which reads the value's data at once, so the value must not
	/// be null.
	/// </summary>
	public SlotItem Item
	{
		get
		{
			return item;
		}
		set
		{
			OnSetItem(value);
		}
	}

	public int Price { get; private set; }

	public bool IsBusy => Item != null;

	/// <summary>
	/// False both for an empty slot and for an entry whose amount has dropped to zero or below.
	/// </summary>
	public bool HasStock => IsBusy && Item.amount > 0;

	private bool infinite;

	private SlotItem item;

	private const int noStockID = 698;


	
	public Selectable Selectable => this;

	public GameObject GameObject => base.gameObject;

	public Transform ParentTransform => MainCanvas;

	/// <summary>
	/// Refills and returns the same four-element array on each read, so every caller shares one
	/// buffer.
	/// </summary>
	public Vector3[] WorldCorners
	{
		get
		{
			RTransform.GetWorldCorners(corners);
			return corners;
		}
	}

	public ItemData Data
	{
		get
		{
			// A blueprint is described by its first result item, so its result list needs at least
			// one entry.
			if (item.data is ItemBlueprint itemBlueprint)
			{
				return itemBlueprint.resultItems[0].item;
			}
			return item.data;
		}
	}

	public string DescriptionText
	{
		get
		{
			if (!HasStock)
			{
				return LocalizationManager.GetText(noStockID);
			}
			return Data.Description;
		}
	}

	public string HeaderText
	{
		get
		{
			string text = "";
			if (item.data is ItemBlueprint)
			{
				text = text + LocalizationManager.GetText(703) + " ";
			}
			return text + LocalizationManager.GetText(nameId);
		}
	}

	
	/// <summary>
	/// Item is set first so the icon is in place. Its sold-out check is then undone by the
	/// interactable resets below, which is why CheckSoldOut runs again at the end.
	/// </summary>
	public void Init(SlotItem item, int price, bool infinite, bool info = false)
	{
		Item = item;
		Price = price;
		priceView.text = price.ToString();
		this.infinite = infinite;
		buyButton.interactable = true;
		base.interactable = true;
		currencyIco.sprite = (info ? infoIco : moneyIco);
		CheckSoldOut();
	}

	private void SetAlpha(float val)
	{
		canvas.alpha = val;
	}

	private void OnSetItem(SlotItem item)
	{
		this.item = item;
		nameId = item.data.nameId;
		ico.sprite = item.data.icon;
		CheckSoldOut();
	}

	private void CheckSoldOut()
	{
		// Only locks the slot and nothing here unlocks it, so a restocked slot needs Init again.
		if (!HasStock)
		{
			ico.sprite = stubIco;
			priceView.text = 0.ToString();
			buyButton.interactable = false;
			base.interactable = false;
		}
	}

	public void RemoveOneItem()
	{
		// Infinite offers never lose stock, so they stay buyable.
		if (!infinite)
		{
			item.amount--;
		}
		CheckSoldOut();
	}

	private Color GetBackColor()
	{
		if (!IsBusy)
		{
			return normalColor;
		}
		// Halves the rarity color's channels but keeps alpha: (1, 0.6, 0.2, 1) becomes (0.5, 0.3,
		// 0.1, 1).
		Color a = ColorHelper.Rarity2Color(Item.data.rarity);
		float num = 0.5f;
		return new Color(a.r * num, a.g * num, a.b * num, a.a);
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		if (selectFrame != null)
		{
			selectFrame.enabled = true;
		}
		// Sold-out slots still raise the selection event but show no popup.
		if (base.interactable)
		{
			UISlotDescriptionPopupManager.inst.ShowViewportNormal(this);
		}
		UIShopSlotItem.OnShopSlotSelected?.Invoke(this);
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		if (selectFrame != null)
		{
			selectFrame.enabled = false;
		}
		UISlotDescriptionPopupManager.inst.Hide(this);
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		if (base.interactable)
		{
			UISlotDescriptionPopupManager.inst.ShowFast(this);
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		if (base.interactable)
		{
			UISlotDescriptionPopupManager.inst.Hide(this);
		}
	}

	public void Buy()
	{
		UIShopSlotItem.OnShopSlotBuy?.Invoke(this);
	}

	
	public void MoneyChanged(float newMoney)
	{
		// With a price of 50, money of 49.5 paints the price in noMoneyColor and 50 paints it
		// white.
		priceView.color = ((newMoney >= Price) ? Color.white : noMoneyColor);
	}
}
