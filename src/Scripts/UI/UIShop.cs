/*
 * Runs a shop screen where the player buys listed items and sells inventory items for Money, or
 * for Intelligence when the shop is marked as an info shop. OnShow reads the shop arguments,
 * builds the bag, equip and shop slots, rebuilds navigation and subscribes to slot, filter and
 * currency events, which OnHide unsubscribes. Selecting a shop slot or an inventory slot remembers
 * it, switches the buy or sell button and key action on, and shows a price; Buy and Sell then act
 * on that remembered slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using InventorySystem;

using Localization;

using TMPro;

using ItemFilter = System.Predicate<UISlotItem>;

public class UIShop : UIScreenTemplate
{
    public UISlotManager bagSlots;
    public UISlotManager equipSlots;

    public RectTransform content, root;

    public UIStorageFilterItem[] filterItems;

    public UIScreenDescriptionInpuKey close, buy, sell;

    public UIShopSlotItem slotPrefab;
    public RectTransform slotsGrid;

    public UIText buyPrice;
    public UIText headerText;
    public UIText[] moneyAmount;
    public UIText[] intelligenceAmount;
    public Button[] buttons;
    public Button buyButton, sellButton;

    public GameObject equipView, bagView;

    public static Action OnCloseWindow;

    /// <summary>
    /// Screen that Close returns to; Battle until shop arguments supply another.
    /// </summary>
    private UIScreenName openFromScreen = UIScreenName.Battle;

    private PlayerInventorySystem inventory;
    private PlayerResources resources;

    private ShopSettings currentSettings;
    private SlotItem[] currentItems;

    private float nextRerollTime;

    /// <summary>
    /// Switches the currency: CanBuy, Buy, Sell and the currency updates all branch on it.
    /// </summary>
    private bool infoShop;

    private List<UIShopSlotItem> slots = new List<UIShopSlotItem>();

    /// <summary>
    /// At most one is set: selecting a shop slot clears the inventory slot and the other way round.
    /// </summary>
    private UIShopSlotItem lastSelectedShopSlot;
    private Slot lastSelectedInventorySlot;

    private UIScreenInputAction sellAction;
    private UIScreenInputAction buyAction;

    /// <summary>
    /// Localization text ids passed to LocalizationManager.GetText for the no-funds message, the
    /// price labels and the buy and sell confirmations.
    /// </summary>
    private const int noMoneyID = 80;
    private const int buyTextID = 693;
    private const int sellTextID = 694;
    private const int doneBuyID = 695;
    private const int doneSellID = 696;

    /// <summary>
    /// The buy and sell actions start inactive; SetInterfaceActionsActive turns on at most one of
    /// them as selection changes.
    /// </summary>
    public override void Init()
    {
        base.Init();

        isControlInput = true;

        buyAction = new UIScreenInputAction(Buy, default(InterfaceActionKey));
        buyAction.isActive = false;

        sellAction = new UIScreenInputAction(Sell, default(InterfaceActionKey));
        sellAction.isActive = false;

        InitInputActions(
            new UIScreenInputAction(Close, InterfaceActionKey.Back),
            buyAction,
            sellAction
            );

        InitDescriptionKey(close, buy, sell);
    }

    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        GamePlayStateManager.Inst.SetPause(true);
        GamePlayStateManager.Inst.DisableInput();

        GlobalInputManager.SetActiveCursor(CursorType.UI);

        // With null arguments the settings, items and currency mode from the previous opening are
        // kept; otherwise they must be UIShopScreenArgs.
        if (screenArgs != null)
        {
            UIShopScreenArgs shopScreenArgs = screenArgs as UIShopScreenArgs;
            currentSettings = shopScreenArgs.settings;
            currentItems = shopScreenArgs.items;
            nextRerollTime = shopScreenArgs.nextRerollTime;
            openFromScreen = shopScreenArgs.openFromScreen;
            infoShop = shopScreenArgs.infoShop;
            headerText.text = LocalizationManager.GetText(shopScreenArgs.nameId);
        }

        inventory = PlayerManager.instancePlayer.inventory;
        resources = PlayerManager.instancePlayer.resources;

        bagSlots.InitSlots(null, inventory.Bag.slots.ToArray());
        equipSlots.InitSlots(inventory.Equip.slots.ToArray());

        InitSlots();
        InitTimer();
        InitButtons();

        // Removing before adding keeps a single subscription even if OnShow runs twice without
        // OnHide.
        UIShopSlotItem.OnShopSlotSelected -= SelectShopSlot;
        UIShopSlotItem.OnShopSlotSelected += SelectShopSlot;

        UIShopSlotItem.OnShopSlotBuy -= Buy;
        UIShopSlotItem.OnShopSlotBuy += Buy;

        UISlotItem.OnSelectFrame -= SelectInventorySlot;
        UISlotItem.OnSelectFrame += SelectInventorySlot;

        UIRecipiesFilterItem.OnFilterSelected -= SelectFilter;
        UIRecipiesFilterItem.OnFilterSelected += SelectFilter;

        UnitPlayer player = PlayerManager.instancePlayer;

        player.resources.OnChangeIntelligence -= UpdateIntelligence;
        player.resources.OnChangeIntelligence += UpdateIntelligence;

        player.resources.OnChangeMoney -= UpdateMoney;
        player.resources.OnChangeMoney += UpdateMoney;

        // Runs after InitButtons because it reads the navigation's current selection.
        HandleFirstSelected();

        UpdateMoney(player.resources.Money);
        UpdateIntelligence(player.resources.Intelligence);

        UIShopTV.Inst.SetScreen(content);
        UIShopTVFrame.Inst.SetActiveFrame(true);
        EnableInput();

        UISoundsManager.Instance.PlayUISound(Sounds.UISoundClipType.UIScreen);
    }

    /// <summary>
    /// Input is turned off first, then the TV-off effect plays and the screen that opened the shop
    /// is shown.
    /// </summary>
    public void Close()
    {
        DisableInput();

        ClearWindow();
        OnCloseWindow?.Invoke();
        UIShopTVFrame.Inst.PlayOff(null);
        GameplayUIManager.Inst.Show(openFromScreen);
    }

    /// <summary>
    /// Unsubscribes everything OnShow subscribed; the TV screen is disabled only when the view
    /// itself is hidden.
    /// </summary>
    protected override void OnHide(bool isHideView = true)
    {
        if (isHideView)
        {
            UIShopTV.Inst.DisableScreen(root, content);
        }
        UIShopSlotItem.OnShopSlotSelected -= SelectShopSlot;
        UIShopSlotItem.OnShopSlotBuy -= Buy;
        UISlotItem.OnSelectFrame -= SelectInventorySlot;
        UIRecipiesFilterItem.OnFilterSelected -= SelectFilter;

        UnitPlayer player = PlayerManager.instancePlayer;
        player.resources.OnChangeIntelligence -= UpdateIntelligence;
        player.resources.OnChangeMoney -= UpdateMoney;
    }

    private void ClearWindow()
    {
    }

    /// <summary>
    /// Slots from the previous opening, handed out again by GetSlot before any new instance is
    /// created.
    /// </summary>
    private List<UIShopSlotItem> slotsCache = new List<UIShopSlotItem>();

    /// <summary>
    /// Example: 5 slots from before and 3 items: 3 slots are reused in order and the other 2 are
    /// hidden. currentSettings.slots needs an entry for each item index.
    /// </summary>
    private void InitSlots()
    {
        slotsCache = new List<UIShopSlotItem>(slots);
        slots.Clear();

        for (int i = 0; i < currentItems.Length; i++)
        {
            SlotItem item = currentItems[i];
            UIShopSlotItem slot = GetSlot();
            // The shop's sell price is what the player pays for the item.
            int price = ShopUtility.GetSellPrice(item.data, currentSettings);
            slot.gameObject.SetActive(true);
            slot.Init(item, price, currentSettings.slots[i].infiniteItems, infoShop);
            slots.Add(slot);
        }

        foreach (var unusedSlot in slotsCache)
            unusedSlot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes the first cached slot, or instantiates a new one in the grid when the cache is empty.
    /// </summary>
    private UIShopSlotItem GetSlot()
    {
        if (slotsCache.Count < 1)
            return Instantiate(slotPrefab, slotsGrid);
        else
        {
            UIShopSlotItem item = slotsCache[0];
            slotsCache.RemoveAt(0);
            slotsCache.TrimExcess();
            return item;
        }
    }

    private void InitTimer()
    {

    }

    /// <summary>
    /// Replaces the navigation list outright: bag slots, equip slots, buttons, filters, then shop
    /// slots.
    /// </summary>
    private void InitButtons()
    {
        List<GameObject> temp = new List<GameObject>();

        temp.AddRange(bagSlots.navigation.buttons);
        temp.AddRange(equipSlots.navigation.buttons);

        foreach (var item in buttons)
            temp.Add(item.gameObject);

        foreach (var item in filterItems)
            temp.Add(item.gameObject);

        foreach (var itemSlot in slots)
            temp.Add(itemSlot.gameObject);

        navigation.buttons = temp;
    }

    /// <summary>
    /// Applies the All filter, then, if navigation currently sits on an inventory slot, selects it
    /// for selling.
    /// </summary>
    private void HandleFirstSelected()
    {
        SelectFilter(ItemFilterType.All);

        UISlotItem slot = null;

        if (navigation.currentSelectable != null)
        {
            slot = navigation.currentSelectable.gameObject.GetComponent<UISlotItem>();
        }

        if (slot != null)
        {
            SelectInventorySlot(slot.slot);
        }
    }

    /// <summary>
    /// An empty shop slot or a null slot turns both key actions off but is still remembered.
    /// </summary>
    private void SelectShopSlot(UIShopSlotItem slot)
    {
        ChangeRunButton(true);

        if (SetDescriptionPanelActive(slot != null && slot.HasStock))
        {
            FillDescriptionPanel(slot.Item.data, true);
            SetInterfaceActionsActive(1);
        }
        else
        {
            SetInterfaceActionsActive(0);
        }

        lastSelectedShopSlot = slot;
        lastSelectedInventorySlot = null;
    }

    private void SelectInventorySlot(Slot slot)
    {
        if (slot == null)
            return;

        // Only an occupied slot holding a sellable item can be sold; otherwise the buy button
        // shows and actions are off.
        bool sell = slot.IsBusy && slot.Item.data.isSellable;
        ChangeRunButton(!sell);

        if (sell)
        {
            FillDescriptionPanel(slot.Item.data, false);
            SetInterfaceActionsActive(2);
        }
        else
        {
            SetInterfaceActionsActive(0);
        }

        lastSelectedInventorySlot = slot;
        lastSelectedShopSlot = null;
    }

    private bool SetDescriptionPanelActive(bool active)
    {
        return active;
    }

    /// <summary>
    /// Example result: the localized buy label, a colon, then a price such as 120.
    /// </summary>
    private void FillDescriptionPanel(ItemData item, bool buy)
    {
        int textID = buy ? buyTextID : sellTextID;
        // Buying shows the shop's sell price; selling shows its buy price, the amount the player
        // receives.
        int price = buy ? ShopUtility.GetSellPrice(item, currentSettings) : ShopUtility.GetBuyPrice(item, currentSettings);

        buyPrice.text = LocalizationManager.GetText(textID) + ": " + price;
    }

    private void ChangeRunButton(bool buy)
    {
        buyButton?.gameObject.SetActive(buy);
        sellButton?.gameObject.SetActive(!buy);
    }

    /// <summary>
    /// 0 turns both actions off, 1 turns on buy only, 2 turns on sell only, and each key hint is
    /// updated to match.
    /// </summary>
    private void SetInterfaceActionsActive(int index)
    {
        buyAction.isActive = index == 1;
        buy.SetStateAndApplyView(buyAction.isActive);

        sellAction.isActive = index == 2;
        sell.SetStateAndApplyView(sellAction.isActive);
    }

    /// <summary>
    /// Example: price 50 with 50 Money passes, since the balance may reach exactly zero.
    /// </summary>
    private bool CanBuy(int price)
    {
        return price <= (infoShop ? resources.Intelligence : resources.Money);
    }

    /// <summary>
    /// Entry point for the shop slot's own buy event, which makes the slot the current selection
    /// first.
    /// </summary>
    public void Buy(UIShopSlotItem slot)
    {
        lastSelectedShopSlot = slot;
        Buy();
    }

    public void Buy()
    {
        // Nothing happens without a selected shop slot that still has stock.
        if (lastSelectedShopSlot == null || !lastSelectedShopSlot.HasStock)
            return;

        if (!CanBuy(lastSelectedShopSlot.Price))
        {
            GameUIMessages.DisplayText(LocalizationManager.GetText(noMoneyID), Color.red);
            return;
        }

        AsusAuraEffects.AsusAuraController.Instance.VerticalWaveLeft(Color.yellow);

        if (infoShop)
        {
            resources.Intelligence -= lastSelectedShopSlot.Price;
        }
        else
        {
            resources.Money -= lastSelectedShopSlot.Price;
        }

        // Exactly one unit is granted per purchase, whatever quantity the slot holds.
        var lastSelectedItemInSlot = new SlotItem(lastSelectedShopSlot.Item.data, 1);
        ItemData data = lastSelectedItemInSlot.data;
        // Blueprints are added to the player profile instead of the inventory; other items that do
        // not fit are dropped at the player.
        switch (data.Type)
        {
            case ItemType.WeaponBlueprint:
            case ItemType.ItemBlueprint:
                PlayerProfileController.AddBlueprint(data.Id, data.Type);
                break;
            default:
                bool wasAdded = inventory.TryAddItem(lastSelectedItemInSlot);
                if (!wasAdded)
                {
                    ItemDroperHelper.DropItemOnPlayer(lastSelectedItemInSlot);
                }
                break;
        }

        GameUIMessages.DisplayText(LocalizationManager.GetText(doneBuyID) + ": " + LocalizationManager.GetText(lastSelectedShopSlot.Item.data.nameId), Color.white);
        // The stock is reduced after the message is built, since the message reads the slot's item
        // name.
        lastSelectedShopSlot.RemoveOneItem();
    }

    public void Sell()
    {
        // Requires a selected inventory slot that holds a sellable item.
        if (lastSelectedInventorySlot == null || !lastSelectedInventorySlot.IsBusy)
            return;

        if (!lastSelectedInventorySlot.Item.data.isSellable)
            return;

        AsusAuraEffects.AsusAuraController.Instance.VerticalWaveRight(Color.yellow);

        // The shop's buy price is what the player receives for the item.
        int sellPrice = ShopUtility.GetBuyPrice(lastSelectedInventorySlot.Item.data, currentSettings);
        if (infoShop)
        {
            resources.Intelligence += sellPrice;
        }
        else
        {
            resources.Money += sellPrice;
        }

        GameUIMessages.DisplayText(LocalizationManager.GetText(doneSellID) + ": " + LocalizationManager.GetText(lastSelectedInventorySlot.Item.data.nameId), Color.white);
        lastSelectedInventorySlot.RemoveOneItemInSlot();
        // Re-selecting the same slot updates the buttons and actions, turning selling off once the
        // slot is empty.
        SelectInventorySlot(lastSelectedInventorySlot);
    }

    private void SelectFilter(ItemFilterType type)
    {
        foreach (var item in filterItems)
        {
            item.SetBright(item.type == type);
        }

        // The chosen filter is highlighted and its predicate is applied to the bag slots.
        FilterSlots(GetPredicateByFilterType(type));
    }

    /// <summary>
    /// Equips maps to clothes, Weapons also takes special items, and Trash takes sellable items and
    /// resources; unknown values show everything.
    /// </summary>
    private ItemFilter GetPredicateByFilterType(ItemFilterType filter)
    {
        switch (filter)
        {
            case ItemFilterType.All:
                return x => true;

            case ItemFilterType.Equips:
                return x => x.slot.Item.data.Type == ItemType.Clothes;

            case ItemFilterType.Usable:
                return x => x.slot.Item.data.Type == ItemType.UsableItem;

            case ItemFilterType.WeaponParts:
                return x => x.slot.Item.data.Type == ItemType.WeaponPart;

            case ItemFilterType.Weapons:
                return x => x.slot.Item.data.Type == ItemType.Weapon || x.slot.Item.data.Type == ItemType.SpecialItem;

            case ItemFilterType.Trash:
                return x => x.slot.Item.data.Type == ItemType.SellableItem || x.slot.Item.data.Type == ItemType.Resource;


            default:
                return x => true;
        }
    }

    private void FilterSlots(ItemFilter predicate)
    {
        bagSlots.FilterSlots(predicate);
    }

    public void SetEquipViewActive(bool active)
    {
        equipView.SetActive(active);
        bagView.SetActive(!active);
    }

    /// <summary>
    /// Every money label is updated, but shop slots react only when the shop trades in Money.
    /// </summary>
    private void UpdateMoney(int money)
    {
        foreach (UIText mt in moneyAmount)
            mt.text = money.ToString();

        if (!infoShop)
        {
            foreach (var slot in slots)
                slot.MoneyChanged(money);
        }
    }

    /// <summary>
    /// Shop slots react to Intelligence only in an info shop.
    /// </summary>
    private void UpdateIntelligence(int intelligence)
    {
        foreach (UIText it in intelligenceAmount)
            it.text = intelligence.ToString();

        if (infoShop)
        {
            foreach (var slot in slots)
                slot.MoneyChanged(intelligence);
        }
    }
}

/// <summary>
/// Arguments passed when opening the shop; OnShow copies each field into the screen.
/// </summary>
public class UIShopScreenArgs : UIScreenArgs
{
    public ShopSettings settings;
    public SlotItem[] items;
    public float nextRerollTime;
    public UIScreenName openFromScreen;
    public int nameId;
    public bool infoShop;

    /// <summary>
    /// The screen parameter becomes openFromScreen, the screen Close returns to.
    /// </summary>
    public UIShopScreenArgs(ShopSettings settings, SlotItem[] items, float nextRerollTime, UIScreenName screen, int nameId, bool infoShop) : base()
    {
        this.settings = settings;
        this.items = items;
        this.nextRerollTime = nextRerollTime;
        this.nameId = nameId;
        this.infoShop = infoShop;
        openFromScreen = screen;
    }
}
