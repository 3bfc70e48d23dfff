/*
 * Points an on-screen arrow at the tracked quest's marker in the current zone, shows the distance
 * to it, and toggles that marker on the minimap. Init runs once, when gameplay initializes. It
 * maps every IQuestMarker under the zone's main container to its QuestEventData, creates a room
 * pathfinder, tracks the profile's current quest, and subscribes to quest completed and quest
 * tracked events. Each frame, UpdatePointerPosition places the arrow at the marker when the player
 * is in the marker's room, otherwise at the next door toward it, clamped inside the screen edges.
 * The arrow fades out as the player gets close.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using ZoneGeneration;
using RoomsPathFinding;

public class UIBattleQuestMarkers : MonoBehaviour
{
    public UIText distanceText;
    public float gap = 15f;

    private IRoomsPathfinder _pathfinder;
    private QuestEventData _trackedQuest;
    private IQuestMarker _currentActiveMarker;
    /// <summary>
    /// One marker per quest. When several markers resolve to the same quest data, the first one
    /// found is kept and the rest are ignored.
    /// </summary>
    private Dictionary<QuestEventData, IQuestMarker> _zoneQuestsToMarkersDict = new Dictionary<QuestEventData, IQuestMarker>();

    private QuestDatabase QuestsDbInst => QuestDatabase.Inst;
    private CanvasGroup _activeQuestPointer;
    /// <summary>
    /// Looks up the child named "CurrentActiveMarker" on first use. Init also assigns it eagerly,
    /// so both paths rely on that child existing.
    /// </summary>
    private CanvasGroup ActiveQuestPointer
    {
        get
        {
            if (_activeQuestPointer == null)
            {
                _activeQuestPointer = transform.Find("CurrentActiveMarker").GetComponent<CanvasGroup>();
			}
            return _activeQuestPointer;
        }
    }

    private void Awake()
    {
        // Init removes itself from this event, so the scan and subscription happen only once per
        // instance.
        GamePlayStateManager.OnGamePlayIsInitialize += Init;
    }

    void Update()
    {
        UpdatePointerPosition();
    }

    void OnDestroy()
    {
        Unsubscribe();
    }
    
    private void Init()
    {
        GamePlayStateManager.OnGamePlayIsInitialize -= Init;

        _activeQuestPointer = transform.Find("CurrentActiveMarker").GetComponent<CanvasGroup>();

		// Поиск всех маркеров в сцене и сопоставление их с квестами
		var questMarkers = ZoneGenerationManager.Instance.mainContainer.GetComponentsInChildren<IQuestMarker>(true);
		// Passing true includes inactive markers, so markers in disabled rooms are mapped too.
		foreach (var t in questMarkers)
		{
			QuestEventData questEventData = QuestsDbInst.GetQuestDataByName(t.LineName, t.QuestName);
			if (!_zoneQuestsToMarkersDict.ContainsKey(questEventData))
			{
				_zoneQuestsToMarkersDict.Add(questEventData, t);
			}
		}

        _pathfinder = new RoomsPathfinder();

        TrackQuestViaMarker(PlayerProfileController.Profile.trackedQuest);

        Subscribe();
    }

    private void OnQuestCompleted(string questGroup, string questName)
    {
        if (questGroup == null || questName == null) return;

        var completedQuest = QuestDatabase.Inst.GetQuestDataByName(questGroup, questName);

        // Only reacts when the completed quest is the tracked one. This check uses != on the quest
        // data, while tracking elsewhere compares with IsEqualByFieldsTo.
        if (_trackedQuest != completedQuest) return;

        ActiveQuestPointer.gameObject.SetActive(false);
        _trackedQuest = null;
        if (_currentActiveMarker != null)
        {
			DebugHelper.Yellow("Toggling quest mark off for quest " + _currentActiveMarker.QuestProp.DebugName);
            MiniMap.Instance.RemoveObject(_currentActiveMarker.Transform);
        }
        // Clearing the marker makes UpdatePointerPosition return early from the next frame on.
        _currentActiveMarker = null;
    }

    private void OnQuestTracked(QuestEventData trackedQuest)
    {
        if (trackedQuest == null) return;

        TrackQuestViaMarker(trackedQuest);
    }

    private void TrackQuestViaMarker(QuestEventData questToTrack)
    {
        // Re-tracking a quest that is equal by fields is ignored, so the minimap is not changed
        // twice for the same quest.
        if (questToTrack == null || (_trackedQuest!= null && _trackedQuest.IsEqualByFieldsTo(questToTrack)))
		{
            return;
        }

        //выключить все маркеры
        if (_currentActiveMarker != null)
        {
            DebugHelper.Yellow($"Toggling quest mark off for quest {_currentActiveMarker.QuestProp.DebugName}");
            MiniMap.Instance.RemoveObject(_currentActiveMarker.Transform);
        }

        bool hasQuestMarkerInZone = false;

        //включить маркер выбранного квеста
        foreach (var questEvent in _zoneQuestsToMarkersDict.Keys)
        {
            if (questEvent.IsEqualByFieldsTo(questToTrack))
            {
                _currentActiveMarker = _zoneQuestsToMarkersDict[questEvent];
                hasQuestMarkerInZone = true;
                break;
            }
        }

        // The arrow is visible only when this zone holds a marker for the quest.
        ActiveQuestPointer.gameObject.SetActive(hasQuestMarkerInZone);
        _trackedQuest = questToTrack;
        // Markers that ZoneManager reports as map quest markers are switched on through
        // ZoneManager instead of being added to the minimap directly.
        if (hasQuestMarkerInZone && !ZoneManager.Instance.IsMapQuestMarker(_currentActiveMarker.QuestProp))
        {
            DebugHelper.Green("Toggling quest mark on for quest " + _currentActiveMarker.QuestProp.DebugName);
            MiniMap.Instance.AddQuestObject(_currentActiveMarker.Transform);
        }
        else if (hasQuestMarkerInZone)
        {
            // квест мог начаться в другой зоне: его предмет на карте включаем здесь
            ZoneManager.Instance.SwitchMapQuestMarker(_currentActiveMarker.QuestProp, true);
        }
    }

    private void UpdatePointerPosition()
    {
        if(_currentActiveMarker == null) return;

        Transform trackedMarkerT = ActiveQuestPointer.transform;

        Vector3 targetPosition;

        if (TryGetReliablePositionForQuestMarker(_currentActiveMarker, out Vector3 reliablePosition))
        {
            targetPosition = reliablePosition;
        }
        else
        {
            targetPosition = _currentActiveMarker.Transform.position;
        }

        // Clamps the screen point to [gap, size - gap]. For example, with gap 15 and a width of
        // 1920, a point at x = 2100 is drawn at x = 1905.
        var initialPosition = (Vector2)Camera.main.WorldToScreenPoint(targetPosition);
        var newPosition = new Vector2(
            Mathf.Clamp(initialPosition.x, gap, Screen.width - gap),
            Mathf.Clamp(initialPosition.y, gap, Screen.height - gap));

        trackedMarkerT.position = newPosition;
        // Distance is measured in the XY plane from the marker itself, not from the door point, to
        // the player's center. The label is blank under 1 unit and otherwise has one decimal, so
        // 7.34 shows "7.3".
        float dist = ((Vector2)_currentActiveMarker.Transform.position - (Vector2)PlayerManager.instancePlayer.Center).magnitude;
        distanceText.text = dist < 1f ? string.Empty : dist.ToString("F1");
        dist = Mathf.Min(dist, 10f);
        // Alpha is min(dist, 10) / 10. At 4 units it is 0.4, and the arrow is fully opaque at 10
        // units or more.
        ActiveQuestPointer.alpha = Mathf.Lerp(0, 1, dist / 10);
    }

    /// <summary>
    /// In the same room it returns the marker's position. Otherwise it asks the pathfinder for the
    /// door toward the target room and uses that door's middle point, falling back to the door
    /// transform when the middle point is Vector3.zero. It returns false when no door is found,
    /// leaving the output at zero so the caller uses the marker position.
    /// </summary>
    private bool TryGetReliablePositionForQuestMarker(IQuestMarker marker, out Vector3 reliablePosition)
    {
        reliablePosition = Vector2.zero;
        if (marker == null)
		{
            return false;
		}

        var playerRoom = PlayerManager.instancePlayer.currentRoom;
        var targetRoom = marker.ParentRoom;

        if (playerRoom == targetRoom)
        {
            reliablePosition = marker.Transform.position;
            return true;
        }

        var nextDoor = _pathfinder.GetClosestDoorToTargetRoom(playerRoom, targetRoom);

        if (nextDoor != null)
        {
            var doorPoint = nextDoor.GetREALDoorMiddlePoint();
            reliablePosition = doorPoint != Vector3.zero ? doorPoint : nextDoor.position;
            return true;
        }
        return false;
    }

    private void Subscribe()
	{
        PlayerProfileController.OnQuestCompleted += OnQuestCompleted;
        PlayerProfileController.OnQuestTracked += OnQuestTracked;
    }

    private void Unsubscribe()
	{
        // Removing Init here covers the case where this object is destroyed before gameplay ever
        // initialized.
        GamePlayStateManager.OnGamePlayIsInitialize -= Init;

        PlayerProfileController.OnQuestCompleted -= OnQuestCompleted;
        PlayerProfileController.OnQuestTracked -= OnQuestTracked;
    }
}
