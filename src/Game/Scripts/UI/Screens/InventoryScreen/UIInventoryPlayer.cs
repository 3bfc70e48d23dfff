/*
 * Runs the player inventory screen. It shows slot views for the equipment, the bag and the quest
 * storage, and binds input actions for close, drop, equip and take-off. Init must run before the
 * screen is used because it caches the inventory and quest storage that the other methods read; a
 * player change runs Init again. OnShow pauses gameplay, subscribes to stat and resource events,
 * refreshes the displays and dresses the hero view, and OnHide unsubscribes. SelectSlot turns
 * actions on or off for the selected slot, and Close saves the quest storage before returning to
 * the battle screen.
 */
using InventorySystem;
using Sounds;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIInventoryPlayer : UISlotManager
{
    public UIScreenDescriptionInpuKey close;
    public UIScreenDescriptionInpuKey drop;
    public UIScreenDescriptionInpuKey equip;
    public UIScreenDescriptionInpuKey takeOff;

    private UIScreenInputAction dropAction;
    private UIScreenInputAction equipAction;
    private UIScreenInputAction takeOffAction;

    private PlayerInventorySystem inventory;
    private StorageInventory questStorage;
    public UISlotManager questStorageSlots;
    public GameObject bagGO;
    public GameObject questStorageGO;

    public RectTransform effectsPanel;
    public RectTransform content;
    public RectTransform root;
    public StatFlaskManager healthFlask;
    public StatFlaskManager manaFlask;

    public AudioClip takeItemSound;
    public AudioClip putItemSound;

    public UIText intelligenceAmount;
    public UIText moneyAmount;

    public Image playerImage;
    public UIHeroView heroSkeleton;

    private UIEffectsPanel _battleScreenEffectPanel;
    private UIEffectItem[] _effects;

    public override void Init()
    {
        base.Init();
        inventory = PlayerManager.instancePlayer.inventory;
        questStorage = PlayerInventoryManager.GetCurrentQuestStorageInventory();

        // Equipment and bag slots share this manager, and quest storage gets its own manager
        // below.
        InitSlots(inventory.Equip.slots.ToArray(), inventory.Bag.slots.ToArray());
        questStorageSlots.InitSlots(null, questStorage.slots.ToArray(), false);
        // Adds the quest storage buttons to this screen's navigation so they can be reached
        // together with the equipment and bag slots.
        navigation.buttons.AddRange(questStorageSlots.navigation.buttons);

        // Drop, equip and take-off start inactive until SelectSlot enables them for a suitable
        // slot.
        dropAction = new UIScreenInputAction(SlotDrop, InterfaceActionKey.Addition);
        dropAction.isActive = false;
        equipAction = new UIScreenInputAction(Equip, InterfaceActionKey.Action2);
        equipAction.isActive = false;
        // Take-off shares Action2 with equip. SelectSlot enables at most one of them, because it
        // checks the equipment first and the bag only when the slot is not in the equipment.
        takeOffAction = new UIScreenInputAction(TakeOff, InterfaceActionKey.Action2);
        takeOffAction.isActive = false;
        questStorage.OnAddNewSlot += AddSlotToQuestStorage;

        InitInputActions(
            new UIScreenInputAction(Close, InterfaceActionKey.Back),
            new UIScreenInputAction(Close, InterfaceActionKey.Inventory),
            dropAction,
            equipAction,
            takeOffAction
        );


        InitDescriptionKey(close, drop, equip, takeOff);
        
        // The battle screen's effects panel may be missing; UpdateEffectsCopy checks for that
        // before using it.
        _battleScreenEffectPanel = FindObjectOfType<UIEffectsPanel>();
        _effects = effectsPanel.transform.GetComponentsInChildren<UIEffectItem>();
    }

    /// <summary>
    /// Gameplay is paused and its input disabled before the screen's own input is enabled at the
    /// end.
    /// </summary>
    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        GamePlayStateManager.Inst.SetPause(true);
        GamePlayStateManager.Inst.DisableInput();
        GlobalInputManager.SetActiveCursor(CursorType.UI);
        
        Subscribe();

        var player = PlayerManager.instancePlayer;

        UpdateMoneyString(player.resources.Money);
        UpdateIntelligenceString(player.resources.Intelligence);

        UpdateEffectsCopy();
        healthFlask.ForceVisualUpdate();
        manaFlask.ForceVisualUpdate();
        
        heroSkeleton.Show();
        EnableInput();
        UISoundsManager.Instance.PlayUISound(UISoundClipType.UIScreen);
    }

    protected override void OnHide(bool isHideView = true)
    {
        Unsubscribe();
    }

    private void Awake()
    {
        PlayerManager.OnPlayerDisabled += Unsubscribe;
        PlayerManager.OnPlayerChanged += OnPlayerChangedActions;
    }

    private void OnDestroy()
    {
        Unsubscribe();
        PlayerManager.OnPlayerDisabled -= Unsubscribe;
        PlayerManager.OnPlayerChanged -= OnPlayerChangedActions;
        questStorage.OnAddNewSlot -= AddSlotToQuestStorage;
    }

    private void UpdateEffectsCopy()
    {
        // Returns early with no battle panel or no effect items to fill.
        if (!_battleScreenEffectPanel || _effects.Length == 0)
            return;

        var activeEffects = _battleScreenEffectPanel.GetActiveEffects();
        
        // Copies active effects into the fixed set of effect items by index. For example, with 5
        // items and 2 effects, items 0–1 are filled and 2–4 hidden; effects beyond the item count
        // are not shown.
        for (int i = 0; i < _effects.Length; i++)
        {
            var effectItem = _effects[i];
            var active = i < activeEffects.Length;
            effectItem.gameObject.SetActive(active);
            if (!active)
                continue;
            
            var effect = activeEffects[i];
            effectItem.InitForInventory(effect.back.sprite, effect.filledIco.fillAmount, effect.effect);
        }
    }

    /// <summary>
    /// Input is disabled first so that no further actions run while the screen switches back to the
    /// battle screen.
    /// </summary>
    public void Close()
    {
        DisableInput();

        PlayerInventoryManager.SaveCurrentQuestStorageToUserProfile();
        GameplayUIManager.Inst.Show(UIScreenName.Battle);
    }

    public void ShowQuestsScreen()
    {
        UIScreenManager.Instance.Show(UIScreenName.Quests);
    }

    /// <summary>
    /// The slot is stored even when null, but then the actions keep their previous states.
    /// </summary>
    public override void SelectSlot(Slot slot)
    {
        currentSlotActive = slot;
        if (slot == null)
            return;

        // Drop needs a slot that both holds an item and is open.
        drop.SetStateAndApplyView(slot.IsBusy && slot.isOpen);
        dropAction.isActive = drop.state;

        bool canTakeOff = false;
        bool canEquip = false;

        if (inventory.Equip.isContainSlot(slot))
            canTakeOff = inventory.Equip.CanTakeOffItem(slot, inventory.Bag);
        else if (inventory.Bag.isContainSlot(slot))
            canEquip = inventory.Equip.CanEquip(slot);

        takeOff.SetStateAndApplyView(canTakeOff);
        takeOffAction.isActive = takeOff.state;

        equip.SetStateAndApplyView(canEquip);
        equipAction.isActive = equip.state;
    }

    private void Subscribe()
    {
        var player = PlayerManager.instancePlayer;
        var stats = player.playerStatsManager;

        stats.health.OnChange += healthFlask.ChangeCurrentAmount;
        stats.healthLimit.OnChange += healthFlask.ChangeMaxAmount;

        stats.energy.OnChange += manaFlask.ChangeCurrentAmount;
        stats.energyLimit.OnChange += manaFlask.ChangeMaxAmount;

        // The current values are pushed now because the handlers only fire on later changes.
        healthFlask.ChangeCurrentAmount(stats.health.Value);
        manaFlask.ChangeCurrentAmount(stats.energy.Value);

        healthFlask.ChangeMaxAmount(stats.healthLimit.Value);
        manaFlask.ChangeMaxAmount(stats.energyLimit.Value);

        UISlotItem.OnSelectFrame += SelectSlot;

        player.resources.OnChangeIntelligence += UpdateIntelligenceString;
        player.resources.OnChangeMoney += UpdateMoneyString;
    }

    /// <summary>
    /// Reads PlayerManager.instancePlayer at call time, so it detaches from whichever player is
    /// current then. Removing a handler that was never added does nothing.
    /// </summary>
    private void Unsubscribe()
    {
        var player = PlayerManager.instancePlayer;
        var stats = player.playerStatsManager;

        stats.health.OnChange -= healthFlask.ChangeCurrentAmount;
        stats.healthLimit.OnChange -= healthFlask.ChangeMaxAmount;

        stats.energy.OnChange -= manaFlask.ChangeCurrentAmount;
        stats.energyLimit.OnChange -= manaFlask.ChangeMaxAmount;
        
        UISlotItem.OnSelectFrame -= SelectSlot;
        
        player.resources.OnChangeMoney -= UpdateMoneyString;
        player.resources.OnChangeIntelligence -= UpdateIntelligenceString;
    }
    
    private void OnPlayerChangedActions()
    {
        Init();
    }

    private void AddSlotToQuestStorage(Slot slot)
    {
        // Slots added to quest storage at runtime get a view and become reachable through this
        // screen's navigation.
        navigation.AddButton(questStorageSlots.AddViewSlot(slot, false).gameObject);
    }

    public void TakeOff()
    {
        // Moves the item into the bag, then reselects the same slot so the action states match its
        // new contents.
        inventory.Equip.TakeOffItem(currentSlotActive, inventory.Bag);
        SelectSlot(currentSlotActive);

        SoundManager.Instance.GetAudioSource()
            .SetClip(putItemSound)
            .SetType(Sounds.AudioType.UI)
            .SetVolume(1)
            .SetPosition(Camera.main.transform.position)
            .Play();
    }

    public void Equip()
    {
        inventory.Equip.EquipItem(currentSlotActive);
        SelectSlot(currentSlotActive);

        SoundManager.Instance.GetAudioSource()
            .SetClip(takeItemSound)
            .SetType(Sounds.AudioType.UI)
            .SetVolume(1)
            .SetPosition(Camera.main.transform.position)
            .Play();
    }

    /// <summary>
    /// Not bound to an input action here; it uses the item in the selected slot and refreshes the
    /// action states.
    /// </summary>
    public void Use()
    {
        inventory.Use(currentSlotActive);
        SelectSlot(currentSlotActive);

        SoundManager.Instance.GetAudioSource()
            .SetClip(takeItemSound)
            .SetType(Sounds.AudioType.UI)
            .SetVolume(1)
            .SetPosition(Camera.main.transform.position)
            .Play();
    }

    private void UpdateMoneyString(int money)
    {
        moneyAmount.text = money.ToString();
    }

    private void UpdateIntelligenceString(int intelligence)
    {
        intelligenceAmount.text = intelligence.ToString();
    }
    /// <summary>
    /// Quest storage and the bag occupy the same area, so showing one hides the other.
    /// </summary>
    public void SetQuestSlotsActive(bool active)
    {
        questStorageGO.SetActive(active);
        bagGO.SetActive(!active);
    }
}
