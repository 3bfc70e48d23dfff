/*
 * Runs a weapon-assembly bench screen: the player picks a blueprint, moves weapon parts from the
 * bag or storage into bench slots, and assembles a weapon from them. Init binds slot views to the
 * player's equipment and bag, the current storage and a new GunBenchInventory, and registers input
 * actions. OnShow pauses gameplay, rebuilds the recipe list and navigation, and subscribes to
 * slot-selection, bench-change and filter events; OnHide and Close remove them. Selecting a slot
 * enables at most one transfer action, selecting a recipe reshapes the bench slots, and Run builds
 * the weapon and empties the bench.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Sounds;
using InventorySystem;
using Localization;
using TMPro;

public class UIGunBenchWindow : UIScreenTemplate
{
    /// <summary>
    /// Raised in Close before the frame's closing animation, so listeners hear it before the battle
    /// screen is shown.
    /// </summary>
    public static Action OnCloseWindow;
    /// <summary>
    /// Assigned in Awake; a later instance would replace it.
    /// </summary>
    public static UIGunBenchWindow inst;

    public RectTransform content;
    public RectTransform root;
    public RectTransform invRect;
    public RectTransform storRect;

    public Button invButton;
    public Button storButton;
    public UISlotManager inventoryView;
    public UISlotManager slotsView;
    public UISlotManager storageView;

    public UIScreenDescriptionInpuKey close;
    public UIScreenDescriptionInpuKey toInventory;
    public UIScreenDescriptionInpuKey toStorage;
    public UIScreenDescriptionInpuKey toBench;

    /// <summary>
    /// Created in Init, and slotsView is bound to this object's slots there.
    /// </summary>
    private GunBenchInventory benchInventory;
    private InventorySystem.PlayerInventorySystem inventory;
    private InventorySystem.StorageInventory storage;

    public RectTransform rectStorage;
    public RectTransform rectRecipies;
    public RectTransform filtRecipiesRoot;

    public UIRecipiesFilterItem[] filterItems;
    public UIRecipiesFilterItem[] storageFilters;
    public UIText filterHeader;
    private UIScreenInputAction toStorageAction;
    private UIScreenInputAction toInventoryAction;
    private UIScreenInputAction toBenchAction;

    public UIGunBenchStatsSubWindow statsWindow;
    public UIWeaponBlueprintTemplate recipeTemplate;

    /// <summary>
    /// Added to the recipe list after the profile's blueprints, whether or not the profile owns
    /// them.
    /// </summary>
    public RangedWeaponBlueprint[] debugBPlist;

    /// <summary>
    /// Filled by InitRecipesList; ClearAll destroys their GameObjects and empties the list.
    /// </summary>
    private List<UIWeaponBlueprintTemplate> templates = new List<UIWeaponBlueprintTemplate>();
    /// <summary>
    /// Stays null until a recipe is picked; Place and Run return early while it is null.
    /// </summary>
    private UIWeaponBlueprintTemplate selectedRecipe = null;

    /// <summary>
    /// Last slot reported by UISlotItem.OnSelectFrame or HandleFirstSelected; all three Drop
    /// methods act on it.
    /// </summary>
    private InventorySystem.Slot currentSlotActive;

    /// <summary>
    /// Read from the two header buttons in Init, so the inspector colours of invButton and
    /// storButton define the active and inactive looks that ShowInventory and ShowStorage swap.
    /// </summary>
    private Color activeHeaderColor;
    private Color inactiveHeaderColor;

    public GameObject[] customButtons;

    /// <summary>
    /// Localization text IDs passed to LocalizationManager.GetText.
    /// </summary>
    private const int noItemsTextID = 118;
    private const int doneTextID = 557;

    void Awake()
    {
        inst = this;
    }

    public override void Init()
    {
        base.Init();
        isControlInput = true;

        activeHeaderColor = invButton.targetGraphic.color;
        inactiveHeaderColor = storButton.targetGraphic.color;

        inventory = PlayerManager.instancePlayer.inventory;
        // Equip slots go in the first array and bag slots in the second; the storage view gets
        // null for the first array.
        inventoryView.InitSlots(inventory.Equip.slots.ToArray(), inventory.Bag.slots.ToArray(), true);

        // Storage is read once here; AddSlotToStorage keeps its view in step as slots are added,
        // and OnDestroy unsubscribes from this same object.
        storage = PlayerInventoryManager.GetCurrentStorageInventory();
        storageView.InitSlots(null, storage.slots.ToArray(), false);

        benchInventory = new GunBenchInventory();
        slotsView.InitSlots(benchInventory.slots.ToArray(), null);

        // All three drop actions share InterfaceActionKey.Action2 and start inactive;
        // CheckSlotForDrop enables at most one at a time, so the key always maps to a single
        // action.
        toStorageAction = new UIScreenInputAction(DropToStorage, InterfaceActionKey.Action2);
        toStorageAction.isActive = false;
        toInventoryAction = new UIScreenInputAction(DropToInventory, InterfaceActionKey.Action2);
        toInventoryAction.isActive = false;
        toBenchAction = new UIScreenInputAction(DropToBench, InterfaceActionKey.Action2);
        toBenchAction.isActive = false;

        storage.OnAddNewSlot += AddSlotToStorage;


        InitInputActions(new UIScreenInputAction[]
       {
            new UIScreenInputAction(Close,InterfaceActionKey.Back),
            toStorageAction,
            toInventoryAction,
            toBenchAction
       });

        // Prompts for Back and the three drop actions, each toggled in CheckSlotForDrop.
        InitDescriptionKey(new UIScreenDescriptionInpuKey[] { close, toStorage ,toInventory,toBench});
    }

    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        // Gameplay is paused and its input cut while the bench is open; Close hands control back
        // by showing the battle screen.
        GamePlayStateManager.Inst.SetPause(true);
        GamePlayStateManager.Inst.DisableInput();

        GlobalInputManager.SetActiveCursor(CursorType.UI);

        // Must run before InitButtons so the newly created recipe templates are added to
        // navigation.buttons.
        InitRecipesList();
        InitButtons();
        // Both subscriptions are removed in OnHide.
        UISlotItem.OnSelectFrame += SelectSlot;
        benchInventory.OnGroupChange += UpdateStatsView;
        // Runs after InitButtons, so the Pistol filter and the current selectable act on the fresh
        // navigation list.
        HandleFirstSelected();

        rectStorage.gameObject.SetActive(true);

        UIGunBenchTV.Inst.SetScreen(content);
        // Unlike the two above, this subscription is removed in Close, not OnHide.
        UIRecipiesFilterItem.OnFilterSelected += SelectFilter;
        
        // If the frame is not yet active, screen input is enabled only in its activation callback;
        // otherwise at once.
        if (!UIGunBenchFrame.Inst.isActive)
        {
            UIGunBenchFrame.Inst.SetActiveFrame(true, () =>
            {
                EnableInput();
            });
        }
        else
        {
            EnableInput();
        }


        UISoundsManager.Instance.PlayUISound(UISoundClipType.UIScreen);
    }

    public void Close()
    {
        // Input goes off first, so no action can fire during the closing animation.
        DisableInput();

        rectStorage.gameObject.SetActive(false);
        UIRecipiesFilterItem.OnFilterSelected -= SelectFilter;

        OnCloseWindow?.Invoke();

        // The battle screen is shown only from the frame's PlayOff callback, after that animation.
        UIGunBenchFrame.Inst.PlayOff(() =>
        {
            GameplayUIManager.Inst.Show(UIScreenName.Battle);
        });

    }

    protected override void OnHide(bool isHideView = true)
    {
        // With isHideView false the TV screen is left as is, but the event handlers are still
        // removed.
        if (isHideView)
        {
            UIGunBenchTV.Inst.DisableScreen(root, content);
        }
        

        UISlotItem.OnSelectFrame -= SelectSlot;
        benchInventory.OnGroupChange -= UpdateStatsView;
    }

    private void InitButtons()
    {
        // Builds the whole navigation order: custom buttons, the three slot views, recipe
        // templates, recipe filters, storage filters; it replaces navigation.buttons rather than
        // appending.
        List<GameObject> listButtons = new List<GameObject>(customButtons);
        listButtons.AddRange(inventoryView.navigation.buttons);
        listButtons.AddRange(slotsView.navigation.buttons);
        listButtons.AddRange(storageView.navigation.buttons);
        foreach (var template in templates)
        {
            listButtons.Add(template.gameObject);
        }

        foreach (var item in filterItems)
        {
            listButtons.Add(item.gameObject);
        }

        foreach (var item in storageFilters)
        {
            listButtons.Add(item.gameObject);
        }

        navigation.buttons = listButtons;
    }

    private void HandleFirstSelected()
    {
        //Can Change first filter
        SelectFilter(ItemFilterType.Pistol);

        // If nothing is selected or the selectable has no UISlotItem, currentSlotActive is left
        // unchanged and the drop prompts are not refreshed here.
        UISlotItem slotItem = null;
        if (navigation.currentSelectable != null)
        {
            slotItem = navigation.currentSelectable.gameObject.GetComponent<UISlotItem>();
        }

        if (slotItem != null)
        {
            currentSlotActive = slotItem.slot;
            SelectSlot(currentSlotActive);
        }
    }

    private void SelectSlot(InventorySystem.Slot slot)
    {
        currentSlotActive = slot;
        CheckSlotForDrop(slot);
    }

    private void ClearAll()
    {
        foreach (var t in templates)
        {
            Destroy(t.gameObject);
        }
        templates.Clear();
        selectedRecipe = null;
    } 

    /// <summary>
    /// Picks the one drop action for a slot. A busy slot outside the bench (bag or storage) that
    /// the bench accepts gives 3. A bench slot gives 1 if the inventory panel is shown and it can
    /// be equipped or the bag has room, or 2 if storage is shown and has room. A null or empty slot
    /// leaves 0 and disables all three.
    /// </summary>
    private void CheckSlotForDrop(InventorySystem.Slot slot)
    {
        int sw = 0; //0 - nothing , 1 - inventory , 2 - storage , 3 - Menu


        if (slot != null && slot.IsBusy)
        {
            if (!benchInventory.isContainSlot(slot))
            {
                if (benchInventory.IsCanAddItem(slot.Item, false) != null)
                {
                    sw = 3;
                }
            }
            else
            {
                if (invRect.gameObject.activeSelf)
                {
                    // Equipment is checked before the bag, matching the order DropToInventory
                    // tries.
                    if (inventory.Equip.CanEquip(slot))
                    {
                        sw = 1;
                    }
                    else
                    {
                        if (InventoryUtility.IsCanAddItem(slot.Item, inventory.Bag) != null)
                        {
                            sw = 1;
                        }
                    }
                }
                else
                {
                    if (InventoryUtility.IsCanAddItem(slot.Item, storage) != null)
                    {
                        sw = 2;
                    }
                }

            }
        }

        // Each action and its prompt key are set together, so the shown hint always matches
        // whether the key works.
        toInventoryAction.isActive = sw == 1;
        toInventory.SetStateAndApplyView(toInventoryAction.isActive);

        toStorageAction.isActive = sw == 2;
        toStorage.SetStateAndApplyView(toStorageAction.isActive);

        toBenchAction.isActive = sw == 3;
        toBench.SetStateAndApplyView(toBenchAction.isActive);


    }

    /// <summary>
    /// Tries equipment first, then the bag; it does not look at which panel is visible and relies
    /// on CheckSlotForDrop enabling it only for bench slots.
    /// </summary>
    private void DropToInventory()
    {
        if (currentSlotActive == null) return;

        ResultAddItem checkRes = InventoryUtility.IsCanAddItem(currentSlotActive.Item, inventory.Equip);
        if(checkRes == null)
        {
            checkRes = InventoryUtility.IsCanAddItem(currentSlotActive.Item, inventory.Bag);
        }

        if (checkRes == null) return;

        // Moves the item by swapping the active slot with the target slot chosen by IsCanAddItem.
        InventoryUtility.TrySwapSlots(currentSlotActive,checkRes.slot);

    }

    private void DropToStorage()
    {
        if (currentSlotActive == null) return;

        ResultAddItem checkRes = InventoryUtility.IsCanAddItem(currentSlotActive.Item, storage);

        if (checkRes == null) return;

        InventoryUtility.TrySwapSlots(currentSlotActive, checkRes.slot);
    }

    private void DropToBench()
    {
        if (currentSlotActive == null) return;

        // Passes false as the second argument, while Place passes true.
        ResultAddItem checkRes = benchInventory.IsCanAddItem(currentSlotActive.Item, false);

        if (checkRes == null) return;

        InventoryUtility.TrySwapSlots(currentSlotActive, checkRes.slot);
    }

    /// <summary>
    /// Rebuilt on every show: profile blueprints are looked up by name in DataBaseManager and cast
    /// to RangedWeaponBlueprint, then debugBPlist entries follow.
    /// </summary>
    private void InitRecipesList()
    {
        ClearAll();
        var profile = PlayerProfileController.Profile;

        // A null gun list only skips profile blueprints; the debug ones are still added.
        if (profile.blueprints.guns != null)
        {
            foreach (var r in profile.blueprints.guns)
            {
                UIWeaponBlueprintTemplate newTemplate = Instantiate(recipeTemplate, rectRecipies);
                RangedWeaponBlueprint bp = (RangedWeaponBlueprint)DataBaseManager.GetItem(r.name);
                newTemplate.Init(bp, SelectRecipe);
                templates.Add(newTemplate);
            }
        }

        foreach (var d in debugBPlist)
        {
            UIWeaponBlueprintTemplate newTemplate = Instantiate(recipeTemplate, rectRecipies);
            newTemplate.Init(d, SelectRecipe);
            templates.Add(newTemplate);
        }
    }

    /// <summary>
    /// The changed slot is ignored; stats are recomputed from every part on the bench.
    /// </summary>
    private void UpdateStatsView(Slot s)
    {
        statsWindow.UpdateStats(benchInventory.GetAllWeaponParts());
    }

    private bool CanRunSelectedRecipe()
    {
        return WeaponPartTools.CanAssembleWeaponFromBlueprint
            (
            selectedRecipe.Task,
            benchInventory.GetAllWeaponParts()
            );
    }

    /// <summary>
    /// Returns false with nothing changed if the parts don't satisfy the blueprint. Otherwise the
    /// weapon is built, added to the bag or dropped on the player when the bag refuses it, and only
    /// then is the bench emptied and the template's Run called.
    /// </summary>
    private bool TryRunSelectedUpgrade()
    {
        if (!CanRunSelectedRecipe()) return false;

        var weapon = WeaponPartTools.GetWeaponFromParts
            (
                selectedRecipe.Task,
                benchInventory.GetAllWeaponParts()
            );

        // The new weapon is a single-unit stack.
        SlotItem slot = new SlotItem { data = weapon, amount = 1 };
        
        if(!InventoryUtility.TryAddItem(slot,inventory.Bag))
        {
            ItemDroperHelper.DropItemOnPlayer(slot);
        }

        benchInventory.RemoveAllItems();
        selectedRecipe.Run();

        // Shows the done text followed by the blueprint's localized name.
        GameUIMessages.DisplayText(LocalizationManager.GetText(doneTextID) +": "+ LocalizationManager.GetText(selectedRecipe.Task.nameId), Color.white);

        return true;
    }

    /// <summary>
    /// Passed to each template as its selection callback. Dims the previous recipe, brightens the
    /// new one, shows its rarity, empties the bench, then reshapes the bench slots from the
    /// blueprint's allowed-slot mask and extra slot count.
    /// </summary>
    public void SelectRecipe(UIWeaponBlueprintTemplate bp)
    {
        if (selectedRecipe != null)
        {
            selectedRecipe.SetBright(false);
        }

        selectedRecipe = bp;
        selectedRecipe.SetBright(true);

        if (selectedRecipe != null)
        {
            statsWindow.SetRarity(selectedRecipe.Task.rarity);
        }
        else
        {
            statsWindow.DisableRarity();
        }


        DropAllItemsFromWeaponSlots();
        benchInventory.SetupSlotsByMask(bp.Task.allowSlotsMask,bp.Task.additionalSlotsCount);
    }

    public void DropAllItemsFromWeaponSlots()
    {
        benchInventory.DropAll();
    }

    /// <summary>
    /// Fills the bench automatically from the bag when the inventory panel is shown, otherwise from
    /// storage; equipment is not scanned. A part must be universal or match the recipe's weapon
    /// subtype.
    /// </summary>
    public void Place()
    {
        if (selectedRecipe == null) return;

        // Passed as true to the bench's IsCanAddItem, unlike DropToBench.
        bool isAfterAssembling = true;

        SlotGroup checkGroup;

        if (!invRect.gameObject.activeSelf)
        {
            checkGroup = storage;
        }
        else
        {
            checkGroup = inventory.Bag;
        }

        foreach (var invSlot in checkGroup.slots)
        {

            if (invSlot.IsBusy)
            {
                WeaponPart checkPart = invSlot.Item.data as WeaponPart;

                if (checkPart != null)
                {

                    //Check sub type
                    if (checkPart.universal || checkPart.subtypeMask.HasFlag(selectedRecipe.Task.weaponSubType))
                    {

                        //Check Part rarity
                        if(checkPart.partType == RangedWeaponSlotType.Main)
                        {
                            if(checkPart.rarity != selectedRecipe.Task.rarity)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if(!checkPart.universal && checkPart.rarity > selectedRecipe.Task.rarity)
                            {
                                continue;
                            }
                        }

                        // A part is moved only when the bench reports a slot that can take it.
                        ResultAddItem result = benchInventory.IsCanAddItem(invSlot.Item,isAfterAssembling);
                        if (result != null)
                        {
                            InventoryUtility.TrySwapSlots(invSlot,result.slot);
                        }
                    }
                }


            }

        }

    }

    /// <summary>
    /// Needs a selected recipe; when assembly fails, the red no-items message is shown.
    /// </summary>
    public void Run()
    {
        Debug.Log("RunBenchPressed");
        if (selectedRecipe == null) return;
        if (!TryRunSelectedUpgrade())
        { 
            
            GameUIMessages.DisplayText(LocalizationManager.GetText(noItemsTextID), Color.red);
        }
    }

    /// <summary>
    /// For blueprint filters, the matching recipe filter button is brightened, the header is set,
    /// and templates are shown or hidden by their FilterType. Other values highlight the matching
    /// storage filter and filter the storage view by item type.
    /// </summary>
    private void SelectFilter(ItemFilterType type)
    {
        if ((int)type > 6) //Bluprints Filter
        {
            foreach (var item in filterItems)
            {
                item.SetBright(item.type == type);
            }

            filterHeader.text = LocalizationManager.GetText(GetFilterLocID(type));
            foreach (var template in templates)
            {
                bool isValid = template.FilterType == type;
                // Hidden templates are also moved out of rectRecipies, so only matching ones stay
                // under that parent.
                template.transform.SetParent(isValid ? rectRecipies : filtRecipiesRoot);
                template.gameObject.SetActive(isValid);
            }
        }
        else
        {
            foreach (var item in storageFilters)
            {
                item.SetBright(item.type == type);
            }
            storageView.FilterSlots(GetPredicateByFilterType(type));
        }


    }

    /// <summary>
    /// Returns the header text ID for a blueprint filter; any other type gives 0.
    /// </summary>
    private int GetFilterLocID(ItemFilterType type)
    {
        switch (type)
        {
            case ItemFilterType.Pistol: return 637;
            case ItemFilterType.Rifle: return 638;
            case ItemFilterType.Machinegun: return 639;
            case ItemFilterType.Heavy: return 641; 
            case ItemFilterType.Special: return 640; 
            default: return 0;
        }
    }
    
    /// <summary>
    /// All and unlisted types match every slot, Trash matches none, and Weapons covers both Weapon
    /// and SpecialItem items.
    /// </summary>
    private Predicate<UISlotItem> GetPredicateByFilterType(ItemFilterType filter)
    {
        switch (filter)
        {
            case ItemFilterType.All:
                {
                    return x => true;
                }
            case ItemFilterType.Equips:
                {
                    return x => x.slot.Item.data.Type == ItemType.Clothes;
                }
            case ItemFilterType.Usable:
                {
                    return x => x.slot.Item.data.Type == ItemType.UsableItem;
                }
            case ItemFilterType.WeaponParts:
                {
                    return x => x.slot.Item.data.Type == ItemType.WeaponPart;
                }
            case ItemFilterType.Weapons:
                {
                    return x => x.slot.Item.data.Type == ItemType.Weapon || x.slot.Item.data.Type == ItemType.SpecialItem;
                }
            case ItemFilterType.Trash:
                {
                    return x => false;
                }
            default:
                {
                    return x => true;
                }
        }


    }

    /// <summary>
    /// Switching panels also changes Place's source group and where CheckSlotForDrop sends bench
    /// items.
    /// </summary>
    public void ShowInventory()
    {
        storRect.gameObject.SetActive(false);
        invRect.gameObject.SetActive(true);
        invButton.targetGraphic.color = activeHeaderColor;
        storButton.targetGraphic.color = inactiveHeaderColor;
    }

    public void ShowStorage()
    {
        invRect.gameObject.SetActive(false);
        storRect.gameObject.SetActive(true);
        invButton.targetGraphic.color = inactiveHeaderColor;
        storButton.targetGraphic.color = activeHeaderColor;
    }

    /// <summary>
    /// Storage slots added at runtime get a view and are appended to navigation.
    /// </summary>
    private void AddSlotToStorage(Slot slot)
    {
        navigation.AddButton(storageView.AddViewSlot(slot).gameObject);
    }

    /// <summary>
    /// Removes the handler from the storage captured in Init.
    /// </summary>
    private void OnDestroy()
    {
        storage.OnAddNewSlot -= AddSlotToStorage;
    }

}
