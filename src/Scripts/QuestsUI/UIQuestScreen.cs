/*
 * Builds the quest log from the player profile and shows details for the chosen entry. On show,
 * gameplay is paused, each quest line's active and completed events are instantiated as entries
 * into two groups and registered with navigation, and the active group is shown with its first
 * entry selected. Selecting an entry shows its localized description with a track button, its zone
 * name and miniature, and debug ids. Entries live only while the screen is open: Close and the
 * inventory button destroy them, and the next OnShow builds them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class UIQuestScreen : UIScreenTemplate
{
    /// <summary>
    /// The screen handles its own input, and both the Back key and the Quests key close it.
    /// </summary>
    public override void Init()
    {
        base.Init();

        isControlInput = true;

        InitInputActions(
            new UIScreenInputAction(Close, InterfaceActionKey.Back),
            new UIScreenInputAction(Close, InterfaceActionKey.Quests)
            );

        InitDescriptionKey(close);
    }

    /// <summary>
    /// Static hook raised by Close after the entries are destroyed and before the Battle screen is
    /// shown.
    /// </summary>
    public static Action OnCloseWindow;
    public static UIQuestScreen inst;


    [Header("Default settings")]

    public UIScreenDescriptionInpuKey close;
    public RectTransform content, root;
    /// <summary>
    /// Localization ids for the header placed above a description, picked by whether the quest is
    /// main plot or side.
    /// </summary>
    public int mainQuestTextLocId, sideQuestTextLocId;

    [Header("Links")]

    public RectTransform decorRT;
    public RectTransform activeQuestsGroup, completeQuestsGroup;
    public RectTransform activeButton, completeButton;
    public RectTransform activeQuestsScrollRect, completeQuestsScrollRect;
    public GameObject questEntryPrefab;
    public UIText questZoneText;
    public Image questImage;

    [Header("Debug")]

    public UIQuestScrDebugPanel debugPanel;

    private List<UIQuestEntry> _questsEntries = new List<UIQuestEntry>();

    private GameObject _questDescriptionInstance;

    private GameObject ActiveQuestsSRGO => activeQuestsScrollRect.gameObject;
    private GameObject CompleteQuestsSRGO => completeQuestsScrollRect.gameObject;

    /// <summary>
    /// The static inst field holds whichever instance awoke last.
    /// </summary>
    private void Awake()
    {
        inst = this;
    }

    /// <summary>
    /// Input is turned off first so no key reaches the screen while its entries are destroyed and
    /// control passes to the Battle screen.
    /// </summary>
    public void Close()
    {
        DisableInput();

        RemoveChildrenFromQuestGroups();

        OnCloseWindow?.Invoke();
        GameplayUIManager.Inst.Show(UIScreenName.Battle, null);
    }

    /// <summary>
    /// Entries are appended, never replaced, so the groups must be emptied by
    /// RemoveChildrenFromQuestGroups before this runs again or every quest would appear twice.
    /// </summary>
    public void InitQuestGroups()
    {
        foreach (var questLine in PlayerProfileController.Profile.quests)
        {
            FillGroupWithChildrenFromList(activeQuestsGroup, questLine.line, questLine.activeEvents);
            FillGroupWithChildrenFromList(completeQuestsGroup, questLine.line, questLine.completedEvents);
        }
    }

    /// <summary>
    /// The description is rebuilt under the entry first, then the shared title panel and the debug
    /// panel are refreshed from the same event data.
    /// </summary>
    public void SelectQuestEntry(UIQuestEntry questEntry)
    {
        DisplayDescription(questEntry);
        SetupQuestTitleAndMiniature(questEntry);
        DisplayDebugInfo(questEntry.QuestEventData);
    }

    /// <summary>
    /// Shows one scroll view and hides the other, then selects the first entry of the visible
    /// group, which also refreshes the title panel.
    /// </summary>
    public void Button_OnClick_ToggleGroups(bool toggleActiveQuestsGroupOn)
    {
        ActiveQuestsSRGO.SetActive(toggleActiveQuestsGroupOn);
        CompleteQuestsSRGO.SetActive(!toggleActiveQuestsGroupOn);

        RectTransform questViewport = toggleActiveQuestsGroupOn ? activeQuestsGroup : completeQuestsGroup;
        FirstElementSelectionHack(questViewport);
    }

    public void Button_OnClick_ShowInventoryScreen()
    {
        // Entries are destroyed before switching screens because OnShow adds a fresh set without
        // clearing.
        RemoveChildrenFromQuestGroups();
        UIScreenManager.Instance.Show(UIScreenName.Inventory);
    }

    /// <summary>
    /// Order matters: groups must exist before they are added to navigation and before the toggle
    /// selects a first entry; UI input is enabled only after all of that.
    /// </summary>
    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        GamePlayStateManager.Inst.SetPause(true);
        GamePlayStateManager.Inst.DisableInput();

        InitQuestGroups();
        AddButtonsToNavigation();
        Button_OnClick_ToggleGroups(true);

        GlobalInputManager.SetActiveCursor(CursorType.UI);

        EnableInput();

        UISoundsManager.Instance.PlayUISound(Sounds.UISoundClipType.UIScreen);
    }

    /// <summary>
    /// The two tab buttons are added to navigation after the quest entries.
    /// </summary>
    private void AddButtonsToNavigation()
    {
        foreach (var questEntry in _questsEntries)
            navigation.buttons.Add(questEntry.gameObject);

        navigation.AddButton(activeButton.gameObject);
        navigation.AddButton(completeButton.gameObject);
    }

    private void RemoveChildrenFromQuestGroups()
    {
        // Walks child indices from childCount-1 down to 0; Destroy takes effect at the end of the
        // frame, so each child can still be fetched and taken out of navigation first.
        for (int i = activeQuestsGroup.childCount; i > 0; i--)
        {
            var child = activeQuestsGroup.GetChild(i-1).gameObject;
            navigation.RemoveButton(child);
            Destroy(child);
        }

        for (int i = completeQuestsGroup.childCount; i > 0; i--)
        {
            var child = completeQuestsGroup.GetChild(i-1).gameObject;
            navigation.RemoveButton(child);
            Destroy(child);
        }

        _questsEntries.Clear();
    }

    private void FillGroupWithChildrenFromList(
        RectTransform group, string questGroup, List<string> questEvents)
    {
        foreach (var questEvent in questEvents)
        {
            // Each entry is parented straight into the target group and registered with
            // navigation.
            var entryGO = Instantiate(questEntryPrefab, group);
            var entry = entryGO.GetComponent<UIQuestEntry>();
            // The event data is looked up by the quest line's name together with the event's name.
            entry.Init(QuestDatabase.Inst.GetQuestDataByName(questGroup, questEvent));
            // Moving each new entry to the top reverses list order: events a, b, c show as c, b,
            // a, and later quest lines sit above earlier ones.
            entry.transform.SetAsFirstSibling();

            navigation.AddButton(entryGO);
        }
    }

    private void DisplayDescription(UIQuestEntry entry)
    {
        // Only one description exists at a time; the one under the previously selected entry is
        // removed.
        if (_questDescriptionInstance) 
            Destroy(_questDescriptionInstance);

        QuestEventData data = entry.QuestEventData;

        // Example: the main-plot header text, a blank line, then the quest's own localized
        // description.
        var description =
            Localization.LocalizationManager.GetText(
                data.isMainPlotQuest ? mainQuestTextLocId : sideQuestTextLocId)
            + "\n\n"
            + Localization.LocalizationManager.GetText(data.locDescId);

        // The description is created as a child of the selected entry so it appears inside that
        // entry.
        _questDescriptionInstance = Instantiate(
            entry.questDescriptionPrefab, entry.transform);
        _questDescriptionInstance.GetComponentInChildren<UIText>().text = description;

        // The track button calls Track on the entry this description belongs to.
        _questDescriptionInstance.GetComponentInChildren<UIButton>()
            .onClick.AddListener(() => { entry.Track(); });

        var trackButton = _questDescriptionInstance.GetComponentInChildren<UIButton>();
        // If any quest line lists this event as completed, the track button is hidden and the loop
        // stops at the first match.
        foreach (var pquest in PlayerProfileController.Profile.quests)
        {
            if (pquest.completedEvents.Contains(data.name))
            {
                trackButton.gameObject.SetActive(false);
                return;
            }
        }
    }

    private void SetupQuestTitleAndMiniature(UIQuestEntry questEntry)
    {
        // Everything is reset and hidden first, so a null entry leaves the panel empty.
        questZoneText.text = string.Empty;
        questZoneText.transform.parent.gameObject.SetActive(false);
        questImage.gameObject.SetActive(false);
        decorRT.gameObject.SetActive(false);

        // A null entry is passed by FirstElementSelectionHack when the visible group has no
        // entries.
        if (!questEntry) return;

        QuestEventData nextEntry = questEntry.QuestEventData;

        // The event's own image comes first; the zone's map miniature is used only when it has
        // none.
        questImage.sprite = nextEntry?.customImage;

        if (nextEntry.customZoneLink)
        {
            questZoneText.text = Localization.LocalizationManager.GetText(
                nextEntry.customZoneLink.localizationZoneName);

            if (!questImage.sprite)
                questImage.sprite = nextEntry.customZoneLink.mapMiniature;
        }

        // The image and its decoration are shown only when some sprite was found.
        questImage.gameObject.SetActive(questImage.sprite != null);
        decorRT.gameObject.SetActive(questImage.sprite != null);

        questZoneText.transform.parent.gameObject.SetActive(true);

        // A missing or blank zone name is shown as UNKNOWN LOCATION, since the zone panel is
        // always visible at this point.
        questZoneText.text = string.IsNullOrWhiteSpace(questZoneText.text) ? "UNKNOWN LOCATION" : questZoneText.text;
    }

    private void FirstElementSelectionHack(RectTransform targetGroup)
    {
        // The first child is the most recently added entry, because FillGroupWithChildrenFromList
        // moves each new entry to the top.
        if (targetGroup.childCount > 0)
        {
            // Clearing the selection first makes the following call register a change even if that
            // child was already selected.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(targetGroup.GetChild(0).gameObject);
            LayoutRebuilder.ForceRebuildLayoutImmediate(targetGroup);
        }
        else
            SetupQuestTitleAndMiniature(null);
    }

    private void DisplayDebugInfo(QuestEventData q)
    {
        // Shown when no quest line contains an event with this name.
        string lineName = "not found";
        QuestLine ql = QuestDatabase.Inst.GetQuestLineByEventName(q.name);
        if (ql != null)
        {
            lineName = ql.name;
        }

        debugPanel.LineName = lineName;
        debugPanel.QuestName = q.name;
        debugPanel.NameLocId = q.locNameId.ToString();
        debugPanel.DescLocId = q.locDescId.ToString();
    }
}
