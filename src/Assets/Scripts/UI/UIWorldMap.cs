/*
 * World map screen for travelling between zones. OnShow pauses gameplay, refreshes which
 * UIWorldMapItem children are shown from the zones with active quests, and subscribes to item
 * selection, input-device changes and the GlobalTime update. OnHide removes those handlers. An
 * item can be chosen through the UI event system, the Action2 switch key or the shoot stick on a
 * gamepad. Choosing one fills the info panel and enables the select key, which runs LoadZone.
 * LoadZone either completes the zone straight away or first asks for confirmation and reloads the
 * saved profile.
 */
using InControl;
using Localization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a sector with the object that SelectSector shows only while that sector is chosen.
/// </summary>
[System.Serializable]
public class WorldMapProperty
{
    public WorldMapSector sector;
    public GameObject root;
}

public class UIWorldMap : UIScreenTemplate
{
    public List<WorldMapProperty> sectors = new List<WorldMapProperty>();
    public RectTransform content;
    public RectTransform root;
    public UIScreenDescriptionInpuKey close;
    public UIScreenDescriptionInpuKey select;
    public UIScreenDescriptionInpuKey swtch;
    public UIWorldMapPanel panel;
    /// <summary>
    /// LoadZone treats true as "opened by the map hotkey", and Close resets it to false.
    /// </summary>
    public bool isMapHotkeyPressedBeforeShowingScreen = false;

    public static System.Action OnCloseWindow;
    public static UIWorldMap inst;

    /// <summary>
    /// Starts empty so that length checks work before Init fills it with all child items, inactive
    /// ones included.
    /// </summary>
    private UIWorldMapItem[] mapItems = new UIWorldMapItem[0];
    private ZoneConfigResource currentSelectedZone;
    private UIScreenInputAction selectAction;
    private UIScreenInputAction backAction;
    private UIScreenInputAction switchAction;
    private InputDeviceType curInputDevice;

    /// <summary>
    /// Stick input is polled at most every 0.3 unscaled seconds and is ignored when its magnitude
    /// is below 0.3.
    /// </summary>
    private const float JOYST_UPDATE_INTERVAL = 0.3f;
    private const float JOYST_MIN_THRESHOLD_INPUT = 0.3f;
    private float joystUpdateTimer;

    private UIWorldMapItem selectedItem;
    private int selectedItemIdx;

    private void Awake()
    {
        inst = this;
    }

    public override void Init()
    {
        base.Init();
        isControlInput = true;
        InitButtons();

        mapItems = this.GetComponentsInChildren<UIWorldMapItem>(true);

        // Select uses the enum's default key and stays inactive until SetPanelActive(true) turns
        // it on for a chosen zone.
        selectAction = new UIScreenInputAction(LoadZone, default(InterfaceActionKey));
        selectAction.isActive = false;
        backAction = new UIScreenInputAction(Close, InterfaceActionKey.Back);
        switchAction = new UIScreenInputAction(SwitchItem, InterfaceActionKey.Action2);

        this.InitInputActions(backAction, selectAction, switchAction);
        this.InitDescriptionKey(close, select, swtch);
    }

    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        GamePlayStateManager.Inst.SetPause(true);
        GamePlayStateManager.Inst.DisableInput();

        // Removing the handler before adding it keeps a single subscription if OnShow runs twice
        // without OnHide.
        UIWorldMapItem.OnWorldMapItemSelected -= OnMapItemSelected;
        UIWorldMapItem.OnWorldMapItemSelected += OnMapItemSelected;

        // Passing null hides the panel until an item is selected.
        panel.FillPanel(null, null);
        List<string> zonesWithActiveQuests = PlayerProfileController.Profile.GetZonesWithActiveQuests();

        foreach (var item in mapItems)
        {
            item.UpdateActiveState(zonesWithActiveQuests);
        }

        GlobalInputManager.SetActiveCursor(CursorType.UI);
        this.EnableInput();
        UISoundsManager.Instance.PlayUISound(Sounds.UISoundClipType.UIScreen);
        curInputDevice = GlobalInputManager.currentInputDeviceType;
        // On a gamepad, the first shown item is selected right away so that stick navigation has a
        // starting point.
        if (curInputDevice == InputDeviceType.XJoystick)
        {
            SelectFirstItemAvailable();
        }

        GlobalInputManager.OnChangeInputDevice -= ChangeDevice;
        GlobalInputManager.OnChangeInputDevice += ChangeDevice;

        GlobalTime.onUpdate -= UpdateJoystickInput;
        GlobalTime.onUpdate += UpdateJoystickInput;
    }

    protected override void OnHide(bool isHideView = true)
    {
        UIWorldMapItem.OnWorldMapItemSelected -= OnMapItemSelected;
        GlobalInputManager.OnChangeInputDevice -= ChangeDevice;
        GlobalTime.onUpdate -= UpdateJoystickInput;
    }

    private void ChangeDevice(InputDeviceType device)
    {
        curInputDevice = device;
    }

    private void UpdateJoystickInput()
    {
        if (curInputDevice != InputDeviceType.XJoystick)
        {
            return;
        }

        // Unscaled time keeps polling regardless of Time.timeScale.
        joystUpdateTimer += UnityEngine.Time.unscaledDeltaTime;

        if (joystUpdateTimer >= JOYST_UPDATE_INTERVAL)
        {
            SelectItemWithJoystick();
            // The timer resets even when no item changes, so the next attempt waits a full
            // interval.
            joystUpdateTimer = 0f;
        }
    }

    private void SelectItemWithJoystick()
    {
        if (mapItems.Length == 0)
        {
            return;
        }
        // With a single item, or with nothing selected yet, the first shown item is selected
        // instead of navigating.
        if (mapItems.Length == 1 || selectedItem == null)
        {
            SelectFirstItemAvailable();
            return;
        }

        Vector2 playerInput = GlobalInputManager.PlayerActions.shoot.Vector;
        if (playerInput.magnitude < JOYST_MIN_THRESHOLD_INPUT)
        {
            return;
        }

        var items = GetMapItemsSortedByProximity(selectedItem);
        Vector2 startVector = selectedItem.Center;

        // let's find an item that's "ahead" of currently selected item
        // by testing different directions.

        Direction8 inDir = playerInput.Vector2Direction8();

        // The nearest item in the exact eight-way direction wins; for example, pushing the stick
        // up-right picks the closest item lying up-right of the current center.
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            if (item == selectedItem)
            {
                continue;
            }

            Direction8 curDir = (item.Center - startVector).Vector2Direction8();
            if (curDir == inDir)
            {
                SelectMapItem(item);
                return;
            }
        }

        // If no item lies in that direction, the same nearest-first search repeats with coarser
        // four-way and then two-way directions, each of which matches more items.
        Direction4 inDir4 = playerInput.Vector2Direction4();

        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            if (item == selectedItem)
            {
                continue;
            }

            Direction4 curDir = (item.Center - startVector).Vector2Direction4();
            if (curDir == inDir4)
            {
                SelectMapItem(item);
                return;
            }
        }

        Direction2 inDir2 = playerInput.Vector2Direction2();

        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            if (item == selectedItem)
            {
                continue;
            }

            Direction2 curDir = (item.Center - startVector).Vector2Direction2();
            if (curDir == inDir2)
            {
                SelectMapItem(item);
                return;
            }
        }
    }

    /// <summary>
    /// Only active children are found here, unlike mapItems, and UpdateActiveState localizes each
    /// item again on show.
    /// </summary>
    private void InitButtons()
    {
        var items = this.GetComponentsInChildren<UIWorldMapItem>();
        foreach (var item in items)
        {
            item.InitLocalization();
        }
    }

    public void Close()
    {
        DisableInput();
        OnCloseWindow?.Invoke();
        isMapHotkeyPressedBeforeShowingScreen = false;
        GameplayUIManager.Inst.Show(UIScreenName.Battle);

    }

    public void SelectSector(WorldMapSector sector)
    {
        for (int i = 0; i < sectors.Count; i++)
        {
            WorldMapProperty wmp = sectors[i];
            wmp.root.SetActive(wmp.sector == sector);
        }
    }

    private void OnMapItemSelected(UIWorldMapItem item)
    {
        if (item == null)
        {
            return;
        }

        selectedItem = item;
        currentSelectedZone = item.targetZone;
        panel.FillPanel(currentSelectedZone, item.LastActiveQuests);
        SetPanelActive(true);
        // Keeps SwitchItem's position in sync when the selection comes from the pointer or the
        // stick. An item that is not in mapItems maps to index 0.
        selectedItemIdx = GetItemIdx(item);
    }

    public void LoadZone()
    {
        if (currentSelectedZone == null)
        {
            Debug.LogError("No zone is selected. Cannot load zone");
            return;
        }

        var gpsmInst = GamePlayStateManager.Inst;

        // no progress loss if in safe zone or if teleportation wasn't triggered with the map hotkey
        if (MissionController.currentMission.zoneList.IsInSafeZone || !isMapHotkeyPressedBeforeShowingScreen)
        {
            gpsmInst.SetPause(false);
            gpsmInst.ZoneCompleted(NextZoneType.Specified, currentSelectedZone);
            return;
        }

        // Otherwise a confirmation is shown. On Yes, the game is saved, the profile is reloaded
        // from the save and the zone is loaded with saving skipped. On No, the world map reopens.
        ShowRequestAboutDataLoss(() =>
        {
            DebugHelper.Cyan("Saving game only. The inventory progress will be lost");
            Game.SaveGame();
            PlayerProfileController.SetUserProfile(SaveSystem.LoadUserCurrentProfile());
            ZoneManager.gameIsRestarted = true;
            gpsmInst.LoadNextZone(
                MissionController.currentMission,
                NextZoneType.Specified,
                currentSelectedZone,
                ignoreSaving: true);

            GlobalTime.SetActivePause(false);
        });
    }

    public void SetPanelActive(bool active)
    {
        this.panel.gameObject.SetActive(active);
        select.SetStateAndApplyView(active);
        // The select action follows the key description's state, so loading is possible only while
        // a zone panel is shown.
        selectAction.isActive = select.state;
    }

    private void ShowRequestAboutDataLoss(System.Action callback)
    {
        UIRequestScreen.ShowRequest(
            false,
            new UIRequestArgs
            {
                message = LocalizationManager.GetText(479),
                OnYes = callback,
                OnNo = () => { UIScreenManager.Instance.Show(UIScreenName.WorldMap); }
            });
    }

    private void SelectMapItem(UIWorldMapItem item)
    {
        if (item == null)
        {
            Debug.LogError("World map item is null");
            return;
        }

        // Selecting the item triggers its OnSelect, which raises OnWorldMapItemSelected and so
        // reaches OnMapItemSelected.
        item.SelectItem();
    }

    private void SelectFirstItemAvailable()
    {
        if (mapItems.Length == 0)
        {
            return;
        }

        for (int i = 0; i < mapItems.Length; i++)
        {
            // Hidden items are skipped. If no item is shown, nothing is selected and
            // selectedItemIdx keeps its value.
            if (mapItems[i].IsShown)
            {
                SelectMapItem(mapItems[i]);
                selectedItemIdx = i;
                return;
            }
        }
    }

    private List<UIWorldMapItem> GetMapItemsSortedByProximity(UIWorldMapItem item)
    {
        if (item == null)
        {
            return null;
        }

        var selectedItemCenter = item.Center;
        var visibleItems = new List<UIWorldMapItem>(mapItems)
            .FindAll(x => x.IsShown);

        // Items are ordered by squared distance from the given item's center, which gives the same
        // order as true distance. The item itself is included at distance zero.
        var sorted = visibleItems.OrderBy(x => (x.Center - selectedItemCenter).sqrMagnitude);
        return sorted.ToList();
    }

    private void SwitchItem()
    {
        if (mapItems.Length == 0)
        {
            return;
        }
        if (selectedItem == null)
        {
            SelectFirstItemAvailable();
            return;
        }

        // Steps through mapItems in array order, not screen order. For example, with items 0 to 4
        // and index 4 selected, the increment reaches 5 and wraps to the first shown item.
        selectedItemIdx++;

        if (selectedItemIdx >= mapItems.Length)
        {
            selectedItemIdx = 0;
            SelectFirstItemAvailable();
            return;
        }

        for (int i = selectedItemIdx; i < mapItems.Length; i++)
        {
            if (mapItems[i].IsShown)
            {
                SelectMapItem(mapItems[i]);
                selectedItemIdx = i;
                return;
            }
        }

        // there are no available items in the "right" direction
        // so just start from the start of the array
        SelectFirstItemAvailable();
    }

    private int GetItemIdx(UIWorldMapItem item)
    {
        for (int i = 0; i < mapItems.Length; i++)
        {
            if (mapItems[i] == item)
            {
                return i;
            }
        }

        // An unknown item falls back to index 0.
        return 0;
    }
}
