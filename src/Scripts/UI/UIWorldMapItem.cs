/*
 * Button for one zone on the world map. Start copies the config's resource path into targetZone,
 * hides the item and its markers, and builds the list of active quests linked to this zone. It
 * also subscribes to quest start and completion so the quest marker stays current.
 * UpdateActiveState shows the item only for the safe zone or a listed zone. Selection through the
 * UI event system shows the select marker and raises OnWorldMapItemSelected.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIWorldMapItem : Button
{
    public ZoneConfigResource targetZone;
    public ZoneConfig targetZoneConfig;
    public UIText buttonText;
    public Image locationImage;
    public Image selectMarker;
    public Image questMarker;
    public string[] targetQuestLines;
    public Color locationInactiveColor;
    public Color locationActiveColor;

    public static System.Action<UIWorldMapItem> OnWorldMapItemSelected;

    public List<QuestEventData> LastActiveQuests { get { return activeQuests; } }

    private readonly List<QuestEventData> activeQuests = new List<QuestEventData>();
    private Transform buttonImageTransform;

    protected override void Start()
    {
        base.Start();
        buttonImageTransform = transform.Find("ButtonImage");

        // A non-blank config path overrides targetZone.path, while a null config leaves it
        // unchanged.
        if (!string.IsNullOrWhiteSpace(targetZoneConfig?.resourcePath))
        {
            targetZone.path = targetZoneConfig.resourcePath;
        }

        // Outside play mode only the path copy runs; subscribing and hiding happen only while
        // playing.
        if (!Application.isPlaying)
        {
            return;
        }

        Subscribe();

        selectMarker.enabled = false;
        questMarker.enabled = false;

        gameObject.SetActive(false);

        UpdateActiveQuestsList();
        UpdateQuestmarkerState();
        locationImage.color = locationActiveColor;
    }

    protected override void OnDestroy()
    {
        // Unsubscribing on destroy stops the static events from calling a destroyed item.
        Unsubscribe();
        base.OnDestroy();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        selectMarker.enabled = true;
        OnWorldMapItemSelected?.Invoke(this);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        selectMarker.enabled = false;
    }

    public void InitLocalization()
    {
        buttonText.text = Localization.LocalizationManager.GetText(targetZone.idLocName);
    }

    /// <summary>
    /// World position of the ButtonImage child found in Start, used as the item's point for
    /// distance and direction.
    /// </summary>
    public Vector2 Center => buttonImageTransform.position;

    private bool _active;
    public bool IsShown => _active;

    public void UpdateActiveState(List<string> zonesWithActiveQuests)
    {
        // The item is shown only when its path is non-empty and listed among zones with active
        // quests. The safe zone overrides this and is always shown.
        _active = targetZone.path != string.Empty && zonesWithActiveQuests.Contains(targetZone.path);

        if (targetZone.path == ZonesManager.SafeZone.path)
        {
            _active = true;
        }

        interactable = _active;
        locationImage.color = (_active) ? locationActiveColor : locationInactiveColor;

        gameObject.SetActive(_active);

        InitLocalization();
    }

    public void SelectItem()
    {
        // Refuses to select an item that UpdateActiveState has hidden, and logs an error instead.
        if (!gameObject.activeSelf)
        {
            Debug.LogError("Trying to select inactive world map item");
            return;
        }

        Select();
    }

    private void UpdateQuestmarkerState()
    {
        questMarker.enabled = LastActiveQuests.Count > 0;
    }

    private void UpdateActiveQuestsList()
    {
        if (PlayerProfileController.Profile == null)
        {
            // With no profile loaded, the previous list is kept.
            return;
        }

        QuestSaveData[] profileQuests = PlayerProfileController.Profile.quests;
        // The list is cleared before rebuilding so that repeated calls do not add duplicates.
        activeQuests.Clear();

        // Collects every active event, across all quest lines, whose quest data links to this
        // item's zone config. For example, two such events give a count of 2 and turn the marker
        // on.
        foreach (var quest in profileQuests)
        {
            if (quest.activeEvents.Count > 0)
            {
                foreach (string eventName in quest.activeEvents)
                {
                    var questData = QuestDatabase.Inst.GetQuestDataByName(quest.line, eventName);
                    if (questData != null
                        && questData.customZoneLink != null
                        && questData.customZoneLink == targetZoneConfig)
                    {
                        activeQuests.Add(questData);
                    }
                }
            }
        }
    }

    private void Subscribe()
    {
        PlayerProfileController.OnZoneVisitedEvent += OnZoneVisitedUpdateActiveState;
        PlayerProfileController.OnQuestStarted += OnQuestStatusesChanged;
        PlayerProfileController.OnQuestCompleted += OnQuestStatusesChanged;
    }

    private void OnZoneVisitedUpdateActiveState(string visitedZone)
    {
    }

    private void OnQuestStatusesChanged(string questGroup, string questName)
    {
        QuestEventData questData = QuestDatabase.Inst.GetQuestDataByName(questGroup, questName);
        // The changed quest is removed first, and then the whole list is rebuilt from the profile.
        if (activeQuests.Contains(questData))
        {
            activeQuests.Remove(questData);
        }

        UpdateActiveQuestsList();
        UpdateQuestmarkerState();
    }

    private void Unsubscribe()
    {
        PlayerProfileController.OnZoneVisitedEvent -= OnZoneVisitedUpdateActiveState;
        PlayerProfileController.OnQuestStarted -= OnQuestStatusesChanged;
        PlayerProfileController.OnQuestCompleted -= OnQuestStatusesChanged;
    }

}
