/*
 * Runs a gameplay scene from start to play. It picks a load mode from the network controller and
 * scene flags, loads the needed zone config assets asynchronously, and asks the zone generation
 * singleton to plan and build the rooms. When the build is done it restores save data, places the
 * local player and starts the music, loading screen and comics. During play it moves the player
 * between rooms through doors, direct jumps and lift zone switches; each of these paths ends in
 * one shared enter-room routine, which also re-arms the timed room-complete check that Update
 * polls. It also holds the battle-music state machine, per-zone statistics, the quest object and
 * map marker registries, multiplayer spawn selection and remote-player placement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Debug = UnityEngine.Debug;

public class ZoneManager : MonoBehaviour
{
    #region Эдитор интерфейс
    /// <summary>
    /// Optional. When it is null, or no mission is active, ToggleInvisibility uses the constant
    /// monsterWakeUpDealy instead of the delay for the current difficulty.
    /// </summary>
    [Header("Настройки построения зон")]
    [Tooltip("База настроек игры с разными типами сложности")]
    public GameDifficultyDatabase gameDifficultyDatabase;

    [Header("Отладочные параметры")]
    [Tooltip("Тестовая зона")]
    public ZoneConfigResource testZone;
    /// <summary>
    /// Together with testZone this forms the set of lift-connected levels. If the current zone's
    /// path matches any of them, every one of them is loaded.
    /// </summary>
    [Tooltip("Этажи тестовой зоны")]
    public ZoneConfigResource[] testZoneFloors;
    [Space]
    [Tooltip("Тестовое событие выигрыша игрока")]
    public GamePlayEvents.GamePlayEvent winEventTest;
    [Tooltip("Тестовое событие проигрыша игрока")]
    public GamePlayEvents.GamePlayEvent loseEventTest;
    [Space]
    [Tooltip("Оружие, которое выдается игроку в тестовых зонах")]
    public ItemData testGun;
    [Tooltip("Стартовать с указанным игроком")]
    public CharacterTypeTest testCharacter = CharacterTypeTest.MummyPrologue;
    /// <summary>
    /// Blocks both the zone intro comics on the loading screen and the per-room comics subscription
    /// in OnFinishBuildZone.
    /// </summary>
    [Tooltip("Не проигрывать комикс")]
    public bool noComics;

    /// <summary>
    /// In non-Game modes this quest is marked completed when generation starts, but only if its
    /// lineIndex is above zero; zero counts as unset.
    /// </summary>
    [Header("Пометить указанный квест как пройденный")]
    public QuestProperty testComplQuest;
    /// <summary>
    /// In non-Game modes this quest is started when generation starts, under the same lineIndex
    /// above zero rule as the completed test quest.
    /// </summary>
    [Header("Стартовать указанный квест")]
    public QuestProperty testStartQuest;
    #endregion

    #region Private & serial data

    /// <summary>
    /// Colour for the lighting controller's progress bar. The bar is shown in Start and filled when
    /// the zone build finishes.
    /// </summary>
    private readonly Color DarkViolet = new Color32(35, 0, 67, 255);

    /// <summary>
    /// Seconds the player stays invisible after entering a room when no difficulty value can be
    /// read.
    /// </summary>
    private const float monsterWakeUpDealy = 0.5f;

    /// <summary>
    /// Static so that the static IsMultiplayer can read it. It is set once in Start, before any
    /// zone loading begins.
    /// </summary>
    public static GameplaySceneLoadMode sceneLoadMode;

    /// <summary>
    /// Found by child name in Start; stays null if no child has that name.
    /// </summary>
    [HideInInspector]
    public Transform gunEffectsContainer;
    /// <summary>
    /// The location the local player is in. PlaceLocalPlayer, JumpToRoom and the fade callback of
    /// OnRoomExit set it. It is null until the first placement, which is why CheckRoomComplete and
    /// OnRoomExit test for null.
    /// </summary>
    [HideInInspector]
    public ILocation actualLocation;
    /// <summary>
    /// A new pool is created in StartGenerationOfZones, so this is null before generation starts.
    /// </summary>
    public ObjectsPool ZoneObjectPool
    {
        get { return pool; }
        private set { pool = value; }
    }

    // Текущая зона (в multiplayer)
    private ZoneConfigResource currentZoneConfig;

    // Ресурсы всех зон, которые требуются для данного уровня
    private ZoneConfigResource[] allZoneConfigs;

    /// <summary>
    /// A new instance is made each time generation starts.
    /// </summary>
    public ZoneObjectsStatus objectsStatus { get; private set; }
    /// <summary>
    /// Created near the end of OnFinishBuildZone from the room catalog. The Increase counter
    /// methods below depend on it, so they must only run after the zone build finishes.
    /// </summary>
    public ZonePlayStatistic PlayStatistic { get; private set; }

    /// <summary>
    /// While true, Update skips the room-complete poll. RebuildZone sets it and its completion
    /// callback clears it.
    /// </summary>
    private bool isRebuilding = false;

    /// <summary>
    /// Taken from this object or a parent in Start. colorEffects is read from its profile and stays
    /// null if the profile has no ColorAdjustments override.
    /// </summary>
    [HideInInspector]
    public Volume globalVolume;
    [HideInInspector]
    public ColorAdjustments colorEffects;

    private ObjectsPool pool;
    /// <summary>
    /// Prefabs registered into the new pool at the start of generation, before the player's own
    /// pool sources.
    /// </summary>
    [HideInInspector]
    public GameObject[] objectsSourcePool;

    /// <summary>
    /// Seconds between room-complete checks. For example, entering a room at time 100 runs one
    /// check at once and the next check from Update at 107 or later.
    /// </summary>
    private const float timeWaitcheckRoomComplete = 7.0f;
    /// <summary>
    /// Both the enter-room routine and CheckRoomComplete push this forward, so the checks stay at
    /// least seven seconds apart.
    /// </summary>
    private float nextTimeCheckRoomComplete = 0;

    /// <summary>
    /// Toggle state for ToggleDebugInvisibility. Only switching it off changes the player here.
    /// </summary>
    private bool debugInvisibility = false;

    private bool debugQuestMarkers;

    /// <summary>
    /// Set in the first navmesh callback of PlaceLocalPlayer, before the player is positioned.
    /// Nothing here resets it.
    /// </summary>
    public bool firstNavmeshBuilt { get; private set; } = false;
    #endregion

    #region Events
    /// <summary>
    /// Arguments are the previous room and the new room. The previous room is null when the player
    /// was not in a Room before, as on first placement or a jump from a non-room location.
    /// </summary>
    public event Action<Room, Room> OnRoomChanged;
    /// <summary>
    /// Raised inside DoOnEnterRoomCommonActions. JumpToRoom raises it again in its fade callback,
    /// so a jump raises it twice.
    /// </summary>
    public event Action OnChangeLocation;
    /// <summary>
    /// Raised right after OnChangeLocation on each room entry. OnFinishBuildZone attaches the room
    /// comics handler to it.
    /// </summary>
    public event Action OnEnterRoom;

    /// <summary>
    /// Only CallOnRoomComplete raises it.
    /// </summary>
    public event Action OnRoomComplete;

    /// <summary>
    /// Raised once per build, after placement and music have started. Placement finishes inside a
    /// navmesh callback, so the player may not be positioned yet when this fires.
    /// </summary>
    public event Action OnZoneBuildComplete;
    #endregion

    public static bool gameIsRestarted = false;

    #region Music
    private Coroutine startBattleMusicCoroutine;
    private Coroutine stopBattleMusicCoroutine;
    /// <summary>
    /// Transitions: Stopped goes to Starting and, after a delay, to Playing; Playing goes to
    /// Stopping and, after a delay, to Stopped. A start request during Stopping cancels the stop,
    /// and a stop request during Starting cancels the start.
    /// </summary>
    private enum BattleMusicState
    {
        Stopped,
        Starting,
        Playing,
        Stopping
    }
    /// <summary>
    /// Reset to Stopped each time generation starts.
    /// </summary>
    BattleMusicState battleMusicState = BattleMusicState.Stopped;
    #endregion

    #region QuestLogic
    // Объекты на карте для квестов с возможностью управлени мигающими иконками на карте
    Dictionary<string, RoomItem> questMapItems;

    // Активные квестовые объекты в зоне (все, что нужно подобрать/сломать)
    private ActiveQuestObjectsList activeQuestObjects = null;
    #endregion

    #region MultiplayerLogic
    /// <summary>
    /// Makes LookupMultiplayerSpawnpoints scan the rooms only once for the life of this component.
    /// </summary>
    private bool isMpSpawnpointsLookupDone = false;

    /// <summary>
    /// Are there any multiplayer spawnpoints
    /// </summary>
    private bool isMpSpawnpoints = false;

    /// <summary>
    /// Rooms with spawnpoints
    /// </summary>
    private Room[] mpSpawnpointRooms;

    // Spawnpoints with min player count
    private List<Room> minPlayerCountRooms;
    #endregion

    /// <summary>
    /// Read fresh from the zone generation manager on every access, so it reflects whatever rooms
    /// the generator currently holds.
    /// </summary>
    public Room[] roomCatalog
    {
        get { return ZoneGeneration.ZoneGenerationManager.Instance.curZoneRooms; }
    }
    /// <summary>
    /// Assigned in Awake. Code that runs before this Awake sees null, and when several instances
    /// exist the last one to wake wins.
    /// </summary>
    static ZoneManager instance;
    public static ZoneManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Branches on the load mode. Game loads the mission zone and its lift-connected levels.
    /// Multiplayer builds a one-zone mission from the network zone index. TestRoom loads an editor
    /// zone synchronously. Test sets up saving and the profile for the test zone. TestMultiplayer
    /// joins or creates a game first and carries on in its callback. Every mode except TestRoom
    /// finishes through LoadAsyncAllZoneConfigs, with StartGenerationOfZones as the completion
    /// callback.
    /// </summary>
    void Start()
    {
        // Only the TestMultiplayer branch assigns and uses this.
        PUN2Controller p2c;
        // Lighting effects are held in loading mode here. OnFinishBuildZone fills the bar and
        // allows permanent effects again.
        AsusAuraEffects.AsusAuraController.Instance.DisallowPermanentEffects();
        AsusAuraEffects.AsusAuraController.Instance.ProgressBar(DarkViolet);
        globalVolume = GetComponentInParent<Volume>();
        globalVolume.profile.TryGet(out colorEffects);
        gunEffectsContainer = transform.Find("GunEffectsContainer");

        Game.state = GameState.Play;

        sceneLoadMode = GetGameplaySceneLoadMode();

        if (sceneLoadMode == GameplaySceneLoadMode.Game)
        {
            PlayerProfileController.SwitchMode(PlayerProfileController.ProfileMode.SinglePlayer);

            // Gives either the whole test level set or just the mission zone; see GetZoneLevels.
            allZoneConfigs = GetZoneLevels(MissionController.currentMission.zoneList.CurrentZone);
            // Picks the entry from the loaded array whose path matches the mission zone, so
            // currentZoneConfig is the same object the async load fills in.
            currentZoneConfig = GetCurrentZoneConfig(allZoneConfigs, MissionController.currentMission.zoneList.CurrentZone);

            // Generation has to wait because each entry's zoneConfig is only filled in by this
            // load.
            LoadAsyncAllZoneConfigs(allZoneConfigs, StartGenerationOfZones);
        }
        else if (sceneLoadMode == GameplaySceneLoadMode.Multiplayer)
        {
            PlayerProfileController.SwitchMode(PlayerProfileController.ProfileMode.Multiplayer);

            var characterName = PlayerProfileController.Profile?.profileSettings?.profileName;
            var gameName = PlayerProfileController.Profile?.gameName;

            var zoneIdx = PUN2Controller.Instance.GetCurrentZoneIdx();
            // A negative index means no zone is set for the network game. The exception ends Start
            // before anything is loaded.
            if (zoneIdx < 0){
                throw new Exception("Multiplayer zone index is not defined");
            }

            DebugHelper.Green($"Starting game in multiplayer mode. Character name: '{characterName}'. Game name: '{PlayerProfileController.Profile.gameName}'. Zone index: {zoneIdx}");

            var mpZone = MultiplayerZoneList.Instance.multiplayerZones[zoneIdx];

            // Replaces the profile mission with a one-zone list. The next lines read the zone back
            // through MissionController.currentMission.
            PlayerProfileController.Profile.mission = new PlayerProfileMission(new ZoneList(mpZone));

            allZoneConfigs = new ZoneConfigResource[] { MissionController.currentMission.zoneList.CurrentZone };
            currentZoneConfig = MissionController.currentMission.zoneList.CurrentZone;

            LoadAsyncAllZoneConfigs(allZoneConfigs, StartGenerationOfZones);
        }
        else if (sceneLoadMode == GameplaySceneLoadMode.TestRoom)
        {
            PlayerProfileController.SwitchMode(PlayerProfileController.ProfileMode.SinglePlayer);

            // Synchronous load, so generation can start at once, without the async loader.
            var zoneRsrc = Resources.Load<ZoneConfig>("Zones/_EditorRoomTest");
            currentZoneConfig = ZoneConfigResource.FromZoneConfig("EditorTestZone", zoneRsrc);
            allZoneConfigs = new ZoneConfigResource[] { currentZoneConfig };

            StartGenerationOfZones();
        }
        else if (sceneLoadMode == GameplaySceneLoadMode.Test)
        {
            // Test mode creates the file save system and initializes the profile itself before
            // switching mode.
            SaveSystem.saveSystem = new GenericFileSaveSystem();

            PlayerProfileController.Initialize();
            PlayerProfileController.SwitchMode(PlayerProfileController.ProfileMode.SinglePlayer);

            // Старая зона - для совместимости
            PlayerProfileController.Profile.mission = new PlayerProfileMission(new ZoneList(testZone));
            allZoneConfigs = GetZoneLevels(testZone);
            currentZoneConfig = testZone;
            LoadAsyncAllZoneConfigs(allZoneConfigs, StartGenerationOfZones);
        }
        else if (sceneLoadMode == GameplaySceneLoadMode.TestMultiplayer)
        {
            PlayerProfileController.SwitchMode(PlayerProfileController.ProfileMode.Multiplayer);

            p2c = PUN2Controller.Instance;
            // Everything below runs only when the join or create attempt reports back. A failure
            // throws inside this callback, not in Start.
            p2c.JoinOrCreateGame((result) =>
            {
                if (!result) {
                    throw new Exception("Attempt to join of create multiplayer game failed");
                }

                var mpZone = p2c.testMultiplayerZone;
                PlayerProfileController.Profile.mission = new PlayerProfileMission(new ZoneList(mpZone));

                allZoneConfigs = new ZoneConfigResource[] { MissionController.currentMission.zoneList.CurrentZone };
                currentZoneConfig = MissionController.currentMission.zoneList.CurrentZone;

                LoadAsyncAllZoneConfigs(allZoneConfigs, StartGenerationOfZones);
            });
        }
        else
        {
            throw new Exception("Unknown scene load mode");
        }
    }

    /// <summary>
    /// The poll is paused while a rebuild is running, because the room set is being replaced.
    /// </summary>
    private void Update()
    {
        if (!isRebuilding)
        {
            CheckRoomComplete();
        }
    }

    public ZoneConfigResource[] AllZoneConfigs
    {
        get { return allZoneConfigs; }
    }
    // Must be called in update every frame
    public void CallOnEnterRoom()
    {
        OnEnterRoom?.Invoke();
    }
    // Must be called in update every frame
    public void CallOnRoomComplete()
    {
        OnRoomComplete?.Invoke();
    }
    /// <summary>
    /// Moves the player straight to a room without using a door. The old location is hidden, the
    /// destination is shown and prepared, the player gets a random start position and facing,
    /// corridors are shown, the common enter actions run and OnRoomChanged is raised. Unlike
    /// OnRoomExit, the room swap happens at once; only the camera refocus waits for the 0.45 s
    /// cross-fade.
    /// </summary>
    public void JumpToRoom(Room destRoom, bool debug = false)
    {
        var pc = PlayerManager.instancePlayer;
        // The player is detached before the old location is hidden so that it does not stay a
        // child of that location.
        pc.transform.parent = null;
        actualLocation.HasPlayer = false;
        actualLocation.Hide();

        // Null when the old location is not a Room. In that case no player removal happens and
        // OnRoomChanged receives null as the previous room.
        var ar = actualLocation as Room;
        if (ar != null)
        {
            ar.RemovePlayer(pc);
        }

        actualLocation = destRoom;
        destRoom.HasPlayer = true;
        destRoom.Show();
        // The navmesh is rebuilt before PrepareForPlayer and before the player is positioned on
        // the floor.
        destRoom.RebuildNavMesh();
        destRoom.PrepareForPlayer(pc);
        pc.InvokeOnEnterRoomEvents(destRoom);
        destRoom.IsVisited = true;
        destRoom.AddPlayer(pc);
        pc.currentRoom = destRoom;
        pc.transform.parent = destRoom.PcContainer;
        // The random start position also returns a four-way direction, which is converted to the
        // player's eight-way facing.
        pc.transform.position = AngleHelper.OnFloor(destRoom.GetRandIniPlayerPosFC(out var dir4));
        pc.FaceDirection = AngleHelper.Dir4toDir8(dir4);
        pc.SetIdleState();

        var cors = destRoom.GetCorridors(true);
        Corridor.Show(cors);

        DoOnEnterRoomCommonActions(destRoom);

        OnRoomChanged?.Invoke(ar, destRoom);

        // The camera snaps to the player and starts following inside the fade callback, then
        // OnChangeLocation is raised a second time.
        UIFade.Instance.XFade(() =>
        {
            CameraManager.Instance.HardFocusOnPoint((Vector2)PlayerManager.instancePlayer.transform.position);
            CameraManager.Instance.FollowPlayer();
            OnChangeLocation?.Invoke();
        }, 0.45f);
    }

    #region Statistic
    /// <summary>
    /// This and the two counters below write to PlayStatistic, so they need the zone build to have
    /// finished.
    /// </summary>
    public void IncreaseKilledEnemiesCounter()
    {
        PlayStatistic.KilledEnemiesCounter += 1;
    }

    public void IncreaseMoneyCounter(int value)
    {
        PlayStatistic.LootedMoneyCounter += value;
    }

    public void IncreaseIntelligenceCounter(int value)
    {
        PlayStatistic.LootedIntelligenceCounter += value;
    }
    #endregion

    /// <summary>
    /// Needs both a live Photon connection and one of the two multiplayer load modes. A multiplayer
    /// scene whose connection has dropped is treated as single player.
    /// </summary>
    public static bool IsMultiplayer {
        get {
            return PhotonNetwork.IsConnected
                   && (
                       (sceneLoadMode == GameplaySceneLoadMode.Multiplayer) ||
                       (sceneLoadMode == GameplaySceneLoadMode.TestMultiplayer)
                   );
        }
    }

    /// <summary>
    /// Subscribed to the player's OnDie in StartGenerationOfZones. In single player it calls
    /// EndGame on every non-null enemy in the current room. In multiplayer, and outside rooms, it
    /// does nothing.
    /// </summary>
    public void OnPlayerDeath()
    {
        if (IsMultiplayer) {
            return;
        }

        // нет смерти в редакторе
        if (actualLocation.LocationType != LocationType.Room)
        {
            return;
        }

        Room room =  actualLocation as Room;
        if(room == null)
            return;

        // стопаем мобов в комнате
        foreach (var e in room.enemyList)
        {
            if(e == null)
                continue;
            
            e.EndGame();
        }
    }

    /// <summary>
    /// Moves the player through a door. The connected door opens at once; the room swap itself
    /// happens inside a 0.15 s cross-fade. Inside it the player is placed at the arrival door, the
    /// camera is refocused, the common enter actions run, OnRoomChanged is raised and, in
    /// multiplayer, the room change is broadcast.
    /// </summary>
    public void OnRoomExit(Door door)
    {
        if (actualLocation == null || actualLocation.LocationType != LocationType.Room)
            return;

        // The room being left is taken from the door's own props, not from actualLocation.
        var prevRoom = door.props.room;
        prevRoom.HasPlayer = false;

        // При выходе из редактора сбрасываем на случай, если он незакрытый
        prevRoom.enteredFrom = null;

        // A door with no connection stops the transition here, after the old room has already been
        // marked as empty.
        Door enteredDoor = door.ConnectedDoor;
        if (enteredDoor == null)
            return;

        enteredDoor.Open();

        var delay = 0.15f;

        UIFade.Instance.XFade(() =>
        {
            var pc = PlayerManager.instancePlayer;
            pc.transform.parent = null;
            prevRoom.RemovePlayer(pc);
            prevRoom.Hide();

            var enteredRoom = enteredDoor.props.room;
            enteredRoom.Show();
            enteredRoom.RebuildNavMesh();
            enteredRoom.PrepareForPlayer(pc);
            actualLocation = enteredRoom;
            enteredRoom.HasPlayer = true;
            // Records the door of arrival; it is cleared again when this room is left.
            enteredRoom.enteredFrom = enteredDoor;
            enteredRoom.IsVisited = true;
            enteredRoom.AddPlayer(pc);
            pc.currentRoom = enteredRoom;
            // The position is set in world space first. The SetParent call below then keeps that
            // world position.
            pc.transform.position = AngleHelper.OnFloor(enteredDoor.GetPlayerIsoPosition());
            pc.transform.SetParent(enteredRoom.PcContainer, true);
            CameraManager.Instance.HardFocusOnPoint(pc.VisualCenter);
            CameraManager.Instance.FollowPlayer();
            pc.SetIdleState();
            pc.OnRoomExit();

            DoOnEnterRoomCommonActions(enteredRoom);

            OnRoomChanged?.Invoke(prevRoom, enteredRoom);

            // Уведомляем других игроков о перемещении в текущую комнату
            if (IsMultiplayer) {
                // Sent after the local move so the broadcast reflects the new room.
                PUN2Controller.playerEvents.RaisePlayerChangeRoomEvent();
            }
        }, delay);
    }

    /// <summary>
    /// Applies another client's room change. The unit moves from its old room roster to the new
    /// one, its coordinates are adjusted and it is re-parented with its world position kept. An
    /// unknown room number only logs a warning and leaves the unit where it was.
    /// </summary>
    public void OnRemotePlayerChangeRoom(UnitPlayer remotePlayerUnit, int roomNumber, Vector3 pos)
    {
        DebugHelper.Orange($"Adjusting remote player coord and room. View ID {remotePlayerUnit.photonView.ViewID}");
        var enteredRoom = GetRoomByNumber(roomNumber);
        if (enteredRoom == null) {
            Debug.LogWarning($"Room number {roomNumber} not found");
            return;
        }

        remotePlayerUnit.currentRoom.RemovePlayer(remotePlayerUnit);
        enteredRoom.AddPlayer(remotePlayerUnit);
        remotePlayerUnit.currentRoom = enteredRoom;

        remotePlayerUnit.AdjustCoord(pos);
        remotePlayerUnit.transform.SetParent(enteredRoom.PcContainer, true);
    }

    /// <summary>
    /// A RoomSongs object in the scene that has a clip overrides the zone's random song.
    /// FindObjectOfType returns the first active one it finds.
    /// </summary>
    public void PlayZoneMusic()
    {
        SoundManager sm = SoundManager.Instance;

        // Случай с тем, что комната в редакторе была настроена на конкретную песню
        RoomSongs rs = FindObjectOfType<RoomSongs>();
        // A RoomSongs object without a clip falls through to the zone song.
        if (rs != null)
        {
            if (rs.getMusicClip != null)
            {
                sm.StartMusic(rs.getMusicClip);
                return;
            }
        }
        sm.StartMusic(currentZoneConfig.zoneConfig.RandSong);
    }

    /// <summary>
    /// Sends a network event to the room with the given number, passing the object's guid. An
    /// unknown room number is logged and the event is dropped.
    /// </summary>
    public void OnPUN2CustomEvent(PUN2CustomEvents eventCode, ObjLocation objLocation)
    {
        var room = GetRoomByNumber(objLocation.roomNumber);
        if (room == null) {
            Debug.LogError($"Error processing PUN2 custom event {eventCode} Room number not found: {objLocation.roomNumber}");
            return;
        }
        room.OnPUN2CustomEvent(eventCode, objLocation.guid);
    }

    /// <summary>
    /// Rebuilds the zone: saves state of preservedRoom and rebuilds the whole zone,
    /// returning player to the preservedRoom.
    ///
    /// When zone is ready, `onFinish` callback is invoked.
    /// </summary>
    /// <param name="preservedRoom">the room to get back to</param>
    /// <param name="onFinish">a callback to invoke when zone is ready</param>
    public void RebuildZone(Room preservedRoom, Action onFinish)
    {
        // Pauses the room-complete poll in Update until the completion callback below clears this
        // flag.
        isRebuilding = true;
        Debug.Log($"Starting to rebuild zone: {Localization.LocalizationManager.GetEnglishText(ZoneConfig.idLocName)} ({ZoneConfig.name})");
        ZoneGeneration.ZoneGenerationManager.Instance.RebuildZone(preservedRoom, () =>
        {
            ZoneGeneration.ZoneGenerationManager.Instance.ConfigurateZone();
            // Runs after the zone is configured and before the flag is cleared and the caller is
            // notified.
            DataBaseManager.Init();
            isRebuilding = false;
            onFinish();
        });
    }

    /// <summary>
    /// Returns the new state. Switching it off clears the player's invisibility at once; switching
    /// it on changes nothing on the player here.
    /// </summary>
    public bool ToggleDebugInvisibility()
    {
        debugInvisibility = !debugInvisibility;
        if (!debugInvisibility)
        {
            // Сразу отключаем режим
            var player = PlayerManager.instancePlayer;
            if (player != null)
                player.isInvisible = false;
        }
        return debugInvisibility;
    }

    /// <summary>
    /// Unloads every ZoneConfig asset that was loaded and clears each reference, so later reads see
    /// null. Null entries are skipped. This relies on allZoneConfigs having been set by Start.
    /// </summary>
    public void UnloadZones()
    {
        var rs = allZoneConfigs;
        for (var i = 0; i < rs.Length; i++)
        {
            ZoneConfigResource rsrc = rs[i];
            if (rsrc != null)
            {
                if (rsrc.zoneConfig != null)
                {
                    Resources.UnloadAsset(rsrc.zoneConfig);
                    rsrc.zoneConfig = null;
                }
            }
        }
    }

    /// <summary>
    /// The current zone resource. SwitchZone replaces it when the player travels by lift.
    /// </summary>
    public ZoneConfigResource ZoneConfig
    {
        get { return currentZoneConfig; }
    }

    #region Private Methods
    /// <summary>
    /// First placement of the local player. actualLocation is set at once, but the rest waits for
    /// the destination navmesh. The spawn point is chosen in the order room config, then door, then
    /// room centre; in multiplayer it is moved to a walkable point. The player is then positioned,
    /// a saved position is restored in Game mode, the player is registered in the room and the
    /// camera is focused. In multiplayer the placement is announced. Finally the common enter
    /// actions run and OnRoomChanged is raised.
    /// </summary>
    private void PlaceLocalPlayer(Room destRoom)
    {
        var prevRoom = actualLocation as Room;
        actualLocation = destRoom;

        destRoom.RebuildNavMesh(() =>
        {
            // Set first in the callback, before the player is positioned.
            firstNavmeshBuilt = true;
            if (IsMultiplayer) {
                // Custom network events are only switched on once this first navmesh exists.
                PUN2Controller.Instance.EnableCustomPun2Events();
            }

            destRoom.PostProcess();
            var spawnPointType = GetPlayerSpawnpointType(destRoom);
            var spawnPointCoord = GetPlayerSpawnpointWorldCoord(destRoom, spawnPointType);
            Direction4 spawnDir = Direction4.None;
            // Only a door spawn gives a facing direction. For the other two spawn types the
            // player's current facing is kept.
            if (spawnPointType == PlayerSpawnpointType.NearDoor) {
                spawnDir = destRoom.GetPlayerSpawnPointDoor().GetPlayerDirection();
            }

            // Player iso position
            var pos = AngleHelper.OnFloor(destRoom.config.iPos(spawnPointCoord));
            // In multiplayer the floor position is replaced by a random walkable point computed
            // from it.
            if (IsMultiplayer) {
                pos = destRoom.GetRandomWalkablePointFC(pos);
            }

            var cors = destRoom.GetCorridors(true);
            Corridor.Show(cors);
            var pc = PlayerManager.instancePlayer;
            var pct = pc.transform;
            pct.position = pos;
            pct.SetParent(destRoom.PcContainer, true);
            // Rotation is reset so the player starts upright in its new parent.
            pct.eulerAngles = Vector3.zero;
            pc.InvokeOnEnterRoomEvents(destRoom);
            if (spawnDir != Direction4.None)
                pc.FaceDirection = AngleHelper.Dir4toDir8(spawnDir);

            // A saved position is only restored in the Game load mode.
            if (sceneLoadMode == GameplaySceneLoadMode.Game)
            {
                if (MissionController.currentMission?.zoneSaveData?.playerData != null) {
                    var plLocalPos = MissionController.currentMission.zoneSaveData.playerData.playerLocalPosition;
                    // A saved local position of exactly zero counts as "no saved position". For
                    // example, a player saved at the room's local origin is placed at the computed
                    // spawn instead.
                    pct.localPosition = plLocalPos == Vector3.zero ? pos : plLocalPos;
                    // Сохранившийся на лифте игрок стоит на нём, как только что приехавший
                    foreach (ILift lift in destRoom.GetComponentsInChildren<ILift>()) { lift.SetReceiveMode(); lift.ResetReceiveMode(); }
                }
            }
            destRoom.HasPlayer = true;
            destRoom.Show();
            destRoom.PrepareForPlayer(pc);
            destRoom.IsVisited = true;
            destRoom.AddPlayer(pc);
            pc.currentRoom = destRoom;

            CameraManager.Instance.HardFocusOnPoint(pos);

            // Tells the other clients which character was placed and in which room number, so they
            // can create their copy with PlaceRemotePlayer.
            if (IsMultiplayer) {
                var ct = PlayerManager.Inst.CurrentCharacterSettings.character;
                PUN2Controller.playerEvents.RaiseRemotePlayerPlacementEvent(pc.gameObject, ct, destRoom.Number);

                if (PUN2Controller.Instance.mpmInvulnerability) {
                    UnitPlayer.debugInvulnerability = true;
                }

                DebugHelper.Orange($"Placing local player {pc.photonView.ViewID}");
            }
            // Marked placed only after position, room roster and camera are all set.
            pc.isPlaced = true;

            DoOnEnterRoomCommonActions(destRoom);

            OnRoomChanged?.Invoke(prevRoom, destRoom);
        });
    }

    /// <summary>
    /// Places remote player to room
    /// </summary>
    /// <param name="rpd">data about remote player</param>
    public void PlaceRemotePlayer(RemotePlayerPlacementData rpd)
    {
        // Creates another client's player from the placement data. Both the room number and the
        // character type must resolve, otherwise the problem is logged and nothing is created.
        var room = GetRoomByNumber(rpd.roomNumber);
        if (room == null) {
            Debug.LogError("Cannot place remote player. Room not found");
            return;
        }

        var prefab = PlayerManager.Inst.GetCharacterPrefabByType(rpd.characterType);
        if (prefab == null) {
            Debug.LogError("Cannot place remote player. Unknown character type");
            return;
        }

        GameObject pobj = Instantiate(prefab);
        var pt = pobj.transform;
        // Parented without keeping the world position; the world position is then set directly, so
        // the result equals spawnCoord.
        pt.SetParent(room.PcContainer, false);
        pt.position = rpd.spawnCoord;
        pt.eulerAngles = Vector3.zero;

        var up = pobj.GetComponent<UnitPlayer>();
        room.AddPlayer(up);
        up.currentRoom = room;
        // Outside the Game mode remote players get a full magazine, as the local player does.
        if (sceneLoadMode != GameplaySceneLoadMode.Game) {
            up.DebugForceFullMagazine();
        }

        var pv = pobj.GetComponent<PhotonView>();
        // The view id is set by hand so that this copy matches the owner's PhotonView and network
        // messages reach it.
        pv.ViewID = rpd.viewId;

        DebugHelper.Orange($"Placing remote player {rpd.viewId}");
        DebugHelper.Log(rpd.spawnCoord);

        var pp = pobj.GetComponent<PlayerPUN2Manager>();
        // Sent only after the view id has been assigned.
        pp.SendOnRemotePlayerInstantiate(rpd.viewId);

        up.isPlaced = true;
    }

    /// <summary>
    /// Shared tail of every room entry. It starts a short invisibility window and checks completion
    /// at once, moving the next poll seven seconds away. It applies room effects, sets the global
    /// floor glossiness, raises OnChangeLocation then OnEnterRoom, and finally runs the room's own
    /// enter events when the location is a Room.
    /// </summary>
    private void DoOnEnterRoomCommonActions(Room destRoom)
    {
        StartCoroutine(ToggleInvisibility());
        destRoom.CheckComplete();
        // Prevents Update from running a second completion check right after the immediate one
        // above.
        nextTimeCheckRoomComplete = Time.time + timeWaitcheckRoomComplete;
        destRoom.ApplyRuntimeEffects();

        // A global shader property, so every material that reads it follows the current room's
        // floor setting.
        Shader.SetGlobalFloat("_GlobalGlossiness", destRoom.config.FloorGlossiness);
        OnChangeLocation?.Invoke();
        OnEnterRoom?.Invoke();

        if (actualLocation is Room) {
            ((Room)actualLocation).RunOnRoomEnterEvents();
        }
    }

    /// <summary>
    /// Shows the whole minimap when the save says so. It is called right after BuildMiniMap, so the
    /// map exists by then.
    /// </summary>
    private void CheckMapOpenOnSave()
    {
        var saveData = MissionController.currentMission?.zoneSaveData;
        if (saveData == null) {
            return;
        }

        if (saveData.isShowAllMap) {
            MiniMap.Instance.ShowAll(true, false);
        }
    }

    private void CheckQuestObjectsActivated(Room[] rooms, List<string> questActivated)
    {
        if (questActivated == null) {
            return;
        }
        if (questActivated.Count == 0) {
            return;
        }
    }

    /// <summary>
    /// Throttled check. It runs only after the wait time has passed, only in a Room, and only once
    /// GamePlayStateManager is initialized. The timer is re-armed only when a check actually runs.
    /// </summary>
    private void CheckRoomComplete()
    {
        if (Time.time < nextTimeCheckRoomComplete
            || actualLocation == null
            || actualLocation.LocationType != LocationType.Room
            || !GamePlayStateManager.Inst.isInitialized) {
            return;
        }

        nextTimeCheckRoomComplete = Time.time + timeWaitcheckRoomComplete;
        actualLocation.CheckComplete();
    }

    /// <summary>
    /// Matches by path and returns the entry from the array rather than the object passed in. For
    /// example, with levels [A, B, C] and a current zone whose path is B's, it returns the B entry
    /// of the array. A null current zone, or no match, gives the first entry, so the array must not
    /// be empty.
    /// </summary>
    private ZoneConfigResource GetCurrentZoneConfig(ZoneConfigResource[] zones, ZoneConfigResource currentZone)
    {
        if (currentZone == null) {
            return zones[0];
        }
        foreach (var zone in zones) {
            if (zone.path == currentZone.path) {
                return zone;
            }
        }

        // Zone not found
        return zones[0];
    }

    // Уровни зоны, соединённые лифтами: тестовая зона и её этажи, если зона - одна из них
    private ZoneConfigResource[] GetZoneLevels(ZoneConfigResource zone)
    {
        // For example, with floors [F1, F2] and zone F2 the result is [testZone, F1, F2]; for an
        // unrelated zone X it is just [X]. The path of every entry is read, so none may be null.
        var levels = new List<ZoneConfigResource> { testZone };
        levels.AddRange(testZoneFloors);
        return levels.Exists(level => level.path == zone.path) ? levels.ToArray() : new ZoneConfigResource[] { zone };
    }

    /// <summary>
    /// Checks run in priority order, and the first match wins. For example, a network game that is
    /// already running gives Multiplayer even when a room test indicator is present.
    /// </summary>
    private GameplaySceneLoadMode GetGameplaySceneLoadMode()
    {
        if (PUN2Controller.Instance.inGame) {
            return GameplaySceneLoadMode.Multiplayer;
        }

        if (RoomTestSceneIndicator.Instance != null) {
            return GameplaySceneLoadMode.TestRoom;
        }

        if (PUN2Controller.Instance.testMultiplayer) {
            return GameplaySceneLoadMode.TestMultiplayer;
        }

        // A gameplay scene opened without the scene loader counts as a standalone test run.
        if (!SceneLoader.isGamePlaySceneLoaded) {
            return GameplaySceneLoadMode.Test;
        }

        return GameplaySceneLoadMode.Game;
    }

    /// <summary>
    /// Precedence is coordinates set in the room config, then a spawn door, then the room centre.
    /// </summary>
    private PlayerSpawnpointType GetPlayerSpawnpointType(Room destRoom)
    {
        if (destRoom.config.setPlayerCoord) {
            return PlayerSpawnpointType.FromRoomConfig;
        }
        if (destRoom.GetPlayerSpawnPointDoor() != null) {
            return PlayerSpawnpointType.NearDoor;
        }
        return PlayerSpawnpointType.Center;
    }

    /// <summary>
    /// Turns the chosen spawn type into a world coordinate. It must receive the type
    /// GetPlayerSpawnpointType returned for the same room, because NearDoor reads that room's spawn
    /// door again.
    /// </summary>
    private Vector3 GetPlayerSpawnpointWorldCoord(Room destRoom, PlayerSpawnpointType spawnPointType)
    {
        if (spawnPointType == PlayerSpawnpointType.FromRoomConfig) {
            return destRoom.PlayerIniPos;
        }
        if (spawnPointType == PlayerSpawnpointType.NearDoor) {
            return destRoom.GetPlayerSpawnPointDoor().GetPlayerWorldPosition();
        }
        return destRoom.Center;
    }

    /// <summary>
    /// Linear scan of the live room catalog. Returns the first room with the number, or null if
    /// none has it.
    /// </summary>
    public Room GetRoomByNumber(int number)
    {
        foreach (var item in roomCatalog)
        {
            if (item.Number == number) {
                return item;
            }
        }
        return null;
    }

    #region Asynchronous

    /// <summary>
    /// The loading runs as a coroutine on this component, so it stops if the component is disabled
    /// or destroyed.
    /// </summary>
    private void LoadAsyncAllZoneConfigs(ZoneConfigResource[] zones, Action onFinish)
    {
        StartCoroutine(LoadAsyncAllZoneConfigsCoroutine(zones, onFinish));
    }

    /// <summary>
    /// Loads the paths one after another, checking each request once per frame until it is done.
    /// Each entry is filled in place, so anything holding the same ZoneConfigResource, such as
    /// currentZoneConfig, sees the asset. onFinish runs once after the last entry, whatever each
    /// load returned.
    /// </summary>
    private IEnumerator LoadAsyncAllZoneConfigsCoroutine(ZoneConfigResource[] zones, Action onFinish)
    {
        foreach (var zone in zones) {
            var resource = Resources.LoadAsync(zone.path);
            while (!resource.isDone) {
                yield return null;
            }
            // Set to null when the asset is not a ZoneConfig.
            zone.zoneConfig = resource.asset as ZoneConfig;
        }
        onFinish();
    }
    #endregion

    /// <summary>
    /// Chooses the spawn room and places the player. The first generated room is the default.
    /// Multiplayer ignores save data and uses a random least-populated spawnpoint room when any
    /// exist. Single player with no save uses the default room. With a save, the room data is
    /// applied first and then the saved room is used.
    /// </summary>
    private void LoadZoneSaveDataAndPlacePlayer()
    {
        // Обработка сохраненя в режиме мультиплеера
        var saveData = MissionController.currentMission?.zoneSaveData;
        var spawnRoom = ZoneGeneration.ZoneGenerationManager.Instance.firstRoom;

        Room restoreRoom;

        if (IsMultiplayer)
        {
            // The room scan happens only on the first call.
            LookupMultiplayerSpawnpoints();
            if (isMpSpawnpoints)
            {
                var mpPRooms = GetMinPlayerCountRooms();
                DebugHelper.Green(mpPRooms.Count + " rooms to place player");

                // Random.Range with ints excludes the upper bound. For example, with three
                // candidate rooms the index is 0, 1 or 2.
                spawnRoom = mpPRooms[UnityEngine.Random.Range(0, mpPRooms.Count)];
            }

            // Важно! При каждом вызове create room, photon pun вызывает OnCreatedRoom() в классе MasterClientOnCreateRoom,
            // что приводит к тому, что в коде, который будет вызван после этого, random может воспроизвести неверную случайную
            // последовательность - она будет соответствовать той, которая получится сразу после старта игры - она используется в
            // пункте меню создать игру. Такое поведение предсказуемо, но, всеже, выглядит как ошибка photon pun library
            // Пример, когда random дает неверное значение: QuestManager.GetRandomConspiracy()
            // Reference to fix: https://doc.photonengine.com/krypton/current/real-time-multiplayer/using-the-photon-server/creating-rooms#MasterClientRoomSetup
            // TLDR:  Filling public room properties, opening / closing and listing the room should be done only by the master client. (?!)
            if (IsMultiplayer) {
                // Reseeds from real time in milliseconds. For example, 12.345 s since start gives
                // seed 12345.
                UnityEngine.Random.InitState((int)(Time.realtimeSinceStartup * 1000f));
            }
            AddPlayerToRoom(spawnRoom);
        }
        else if (saveData == null)
        {
            AddPlayerToRoom(spawnRoom);
        }
        else
        {
            // Every saved room is restored before the player is placed, so the spawn room and its
            // neighbours already hold their saved state.
            foreach (var roomSavedData in saveData.rooms)
            {
                var currentRoom = GetRoomByNumber(roomSavedData.number);
                if (currentRoom != null) {
                    ApplySaveDataToRoom(currentRoom, roomSavedData);
                } else {
                    Debug.LogError($"Applying save data to room. Room number not found: {roomSavedData.number}");
                }
            }

            // If the saved room number cannot be found, the default room is kept; the error is
            // only logged in Game mode.
            restoreRoom = GetRoomByNumber(saveData.playerData.RoomNumber);
            if (restoreRoom != null) {
                spawnRoom = restoreRoom;
            } else if (sceneLoadMode == GameplaySceneLoadMode.Game) {
                Debug.LogError($"Wrong number of spawn room in save data. Room number not found: {saveData.playerData.RoomNumber}");
            }

            CheckQuestObjectsActivated(roomCatalog, saveData.questsActivated);
            AddPlayerToRoom(spawnRoom);
        }
    }

    /// <summary>
    /// The room is shown before placement, because placement waits for the navmesh callback.
    /// </summary>
    private void AddPlayerToRoom(Room spawnRoom)
    {
        DebugHelper.Green($"Add player to room: {spawnRoom.Name}");
        spawnRoom.Show();

        PlaceLocalPlayer(spawnRoom);
    }

    /// <summary>
    /// Populates list of rooms with multiplayer spawnpoints
    /// </summary>
    private void LookupMultiplayerSpawnpoints()
    {
        // The flag is set before the scan, so even a scan that finds nothing is not repeated.
        if (isMpSpawnpointsLookupDone) {
            return;
        }
        isMpSpawnpointsLookupDone = true;

        // isMpSpawnpoints becomes true only when at least one room is a multiplayer spawnpoint.
        List<Room> mpSpawnpointRoomsList = new List<Room>();
        foreach (var room in roomCatalog)
        {
            if (room.IsMultiplayerSpawnpoint) {
                isMpSpawnpoints = true;
                mpSpawnpointRoomsList.Add(room);
            }
        }

        mpSpawnpointRooms = mpSpawnpointRoomsList.ToArray();
    }

    /// <summary>
    /// Returns list of rooms with multiplayer spawnpoints that have min player count in each room
    /// </summary>
    /// <returns></returns>
    private List<Room> GetMinPlayerCountRooms()
    {
        // Returns null when no spawnpoint exists. The caller checks isMpSpawnpoints before
        // calling.
        if (!isMpSpawnpoints) {
            Debug.LogError("No multiplayer spawnpoint found");
            return null;
        }

        // The same list is cleared and refilled on each call, so a result held by the caller
        // changes on the next call.
        if (minPlayerCountRooms == null) {
            minPlayerCountRooms = new List<Room>(mpSpawnpointRooms.Length);
        } else {
            minPlayerCountRooms.Clear();
        }
        var pc = PUN2Controller.Instance;

        var maxPlayerCount = int.MinValue;
        foreach (var room in mpSpawnpointRooms)
        {
            var pc2 = pc.GetPlayerCountInRoom(room.Number);
            if (pc2 > maxPlayerCount) {
                maxPlayerCount = pc2;
            }
        }
        DebugHelper.Green("Max player count in spawnpoint rooms: " + maxPlayerCount);

        // Lowest player count across the spawnpoint rooms, read from the network controller.
        var minPlayerCount = int.MaxValue;
        foreach (var room in mpSpawnpointRooms)
        {
            var pc2 = pc.GetPlayerCountInRoom(room.Number);
            if (pc2 < minPlayerCount) {
                minPlayerCount = pc2;
            }
        }
        DebugHelper.Green("Min player count in spawnpoint rooms: " + minPlayerCount);

        // Keeps every room tied at the minimum. For example, counts R1 = 2, R2 = 0 and R3 = 0 give
        // [R2, R3].
        foreach (var room in mpSpawnpointRooms)
        {
            if (pc.GetPlayerCountInRoom(room.Number) == minPlayerCount) {
                minPlayerCountRooms.Add(room);
            }
        }

        return minPlayerCountRooms;
    }

/******************************
 *
 * When zone is built: Player and callbacks
 *
 *****************************/
    private void OnFinishBuildZone()
    {
        // Completion callback of the zone build. Camera, achievements and zone configuration come
        // first, then input is disabled, placement and music start and OnZoneBuildComplete is
        // raised. The game is paused and a loading-screen callback is registered. After that, the
        // minimap, debug items, global effects, stats and statistics are set up, and the elapsed
        // time is printed.
        Stopwatch sw = Stopwatch.StartNew();

        CameraManager.Instance.Init();
        GameAchievemntsController.LoadData();
        var zgm = ZoneGeneration.ZoneGenerationManager.Instance;
        zgm.ConfigurateZone();

        GamePlayStateManager.Inst.DisableInput();
        // Input stays disabled from here; GamePlayStateManager.Initialize is only called later,
        // inside the loading-screen callback.
        LoadZoneSaveDataAndPlacePlayer();
        // Анимируем переход музыки
        PlayZoneMusic();

        OnZoneBuildComplete?.Invoke();

        Options.GraphicsSettingsController.SetCurrentBrightness();

        if (!noComics) {
            // Subscribed once per build, so every later OnEnterRoom raise runs the room comics
            // check.
            OnEnterRoom += RunComicsOnRoomEnter;
        }

        AsusAuraEffects.AsusAuraController.Instance.FillProgressBar(DarkViolet);
        // The pause is lifted in the no-comics branch below. The comics branch does not lift it
        // inside that callback.
        GamePlayStateManager.Inst.SetPause(true);

        // The callback runs when the loading screen is ready to close. Code after this call does
        // not wait for it.
        LoadingScreen.WaitCloseScreen(() =>
        {
            AsusAuraEffects.AsusAuraController.Instance.ResetAllEffects(true);
            var comics = currentZoneConfig.zoneConfig.zoneIntroComics;
            // The intro plays only when comics are allowed, the zone has an intro, and its id is
            // not in the profile's viewed list.
            var playComics = !noComics && comics != null && !PlayerProfileController.Profile.comicsesViewed.Contains(comics.comicsID);

            AsusAuraEffects.AsusAuraController.Instance.AllowPermanentEffects();
            if (playComics) {
                // The comics path initializes with true and hides the screen before fading in and
                // starting the comics.
                GamePlayStateManager.Inst.Initialize(true);
                LoadingScreen.HideScreen(() =>
                {
                    UIFade.Instance.FadeIn();
                    ComicsController.Instance.RunComics(currentZoneConfig.zoneConfig.zoneIntroComics);
                });
            } else {
                LoadingScreen.HideScreen(() =>
                {
                    GamePlayStateManager.Inst.Initialize(false);
                    ShowNewZoneMessage();
                    GamePlayStateManager.Inst.SetPause(false);
                });
            }
        });
        // Built after the loading-screen callback has been registered; CheckMapOpenOnSave needs
        // it.
        zgm.BuildMiniMap();
        CheckMapOpenOnSave();

        // Each entry is either "id" or "id:count". For example, "abc:3" adds abc three times,
        // while "abc:0" or a negative count adds it once. A count that is not a number makes
        // int.Parse throw.
        if (Config.debug.AddItems != null)
            foreach (var itmStr in Config.debug.AddItems)
            {
                var i = itmStr;
                var am = 1;
                if (i.Contains(":"))
                {
                    var ii = i.IndexOf(":");
                    if (ii >= 0)
                    {
                        am = int.Parse(i.Substring(ii + 1));
                        i = i.Substring(0, ii);
                        if (am <= 0)
                            am = 1;
                    }
                }

                if (!DataBaseManager.IsKeyContains(i))
                {
                    Debug.LogError("Debug: item " + i + " is not found in database");
                    continue;
                }

                Debug.Log("Adding " + am + " item(s) to inventory: " + i);
                // The same SlotItem instance, with amount 1, is passed on each repeat of the loop.
                var item = new InventorySystem.SlotItem(DataBaseManager.GetItem(i), 1);
                for (var ii = 0; ii < am; ii++)
                    ItemActionManager.TryAddItem(item);
            }
        var pl = PlayerManager.instancePlayer;
        // Global effects are copied one by one, so the player's effect manager never holds the
        // mission's own instances.
        var globalState = MissionController.currentMission?.zoneList.globalState;
        if (globalState?.currentGlobalEffects != null)
            foreach (var globalEffect in globalState.currentGlobalEffects)
                pl.GetEffectManager().SetEffect(globalEffect.GetCopy());
        pl.UpdateEffectsManager();

        pl.playerStatsManager.SetMainStatsValuesFromProfile();

        // Overwrites the static debug flag with the value from Config.
        UnitPlayer.debugInvulnerability = Config.debug.DebugInvulnerability;
        // Created only here, so the statistic counters work only from this point on.
        PlayStatistic = new ZonePlayStatistic(roomCatalog);

        // Test weapon and full magazine apply in every non-Game mode.
        if (sceneLoadMode != GameplaySceneLoadMode.Game && testGun != null)
            ItemActionManager.TryAddItem(new InventorySystem.SlotItem() { data = testGun, amount = 1 });

        if (sceneLoadMode != GameplaySceneLoadMode.Game) {
            PlayerManager.instancePlayer.DebugForceFullMagazine();
        }
        sw.Stop();
        // Measures only the synchronous part of this method. For example, 2350 ms prints as 2.35
        // s.
        print($"Starting zone. Took {sw.ElapsedMilliseconds / 1000f} s");
    }

    /// <summary>
    /// Check zone is new or not, in case of first visit message return
    /// </summary>
    private void ShowNewZoneMessage()
    {
        // Only single player tracks first visits.
        if (IsMultiplayer) {
            return;
        }

        // IsZoneNew also returns the visit record. isNew is cleared on the first visit even when
        // the zone shows no message.
        var zoneNew = PlayerProfileController.IsZoneNew(currentZoneConfig.path, out var zoneVisitedData);
        if (zoneNew)
        {
            zoneVisitedData.isNew = false;

            // Вывод сообщения о первом посещении
            if (currentZoneConfig.zoneConfig.showFirstVisitMessage)
            {
                // Localized text 812 is joined directly to the localized zone name, and the result
                // is shown at the player's effects pivot.
                var message = Localization.LocalizationManager.GetText(812) +
                              Localization.LocalizationManager.GetText(currentZoneConfig.zoneConfig.localizationZoneName);
                GameUIMessages.DisplayBubbleText(message, PlayerManager.instancePlayer.effectsPivot.transform.position);
            }
        }
    }
/*****************************
 *
 *  Comics Handling Behavior
 *
 ****************************/
    private void RunComicsOnRoomEnter()
    {
        // Runs the room's comics event only when its comics id has not been viewed. Non-room
        // locations are ignored.
        Room enteredRoom = actualLocation as Room;
        if (enteredRoom != null)
        {
            var comics = enteredRoom.config.comicsEvent;
            if (comics != null && !PlayerProfileController.IsComicsViewed(comics.comics.comicsID))
            {
                comics.Run();
            }
        }
    }
/*******************************
 *
 *  Save Rooms Behavior
 *
 *******************************/
    #region Save
    private void ApplySaveDataToRoom(Room room, RoomSaveData data)
    {
        // Restores one room from its save record: the visited flag, the monsters, the dropped
        // pickables, the opened chests, a disposable storage and a mini quest.
        room.IsVisited = data.isVisited;
        room.isAliveMonsterInSaveData = data.isLiveMonsters;
        // When no monsters were alive, every spawn point and enemy under the container is switched
        // off, inactive ones included, so nothing can respawn.
        if (!data.isLiveMonsters)
        {
            foreach (var spawnMonsterPoint in room.EnemiesContainer.GetComponentsInChildren<MonsterSpawnPoint>(true)) {
                spawnMonsterPoint.gameObject.SetActive(false);
            }

            foreach (var unitMonster in room.EnemiesContainer.GetComponentsInChildren<UnitEnemy>(true)) {
                unitMonster.gameObject.SetActive(false);
            }
        }

        // Spawn pickable items
        if (data.pickableItems != null)
        {
            foreach (var item in data.pickableItems)
            {
                SpawnPickableItem(item, room);
            }
        }

        // Opened chests are saved by index in this list, so the restore depends on GetAllChests
        // returning them in the same order as when the save was made.
        List<Chest> chests = room.GetAllChests();
        if (data.chestsOpened != null)
        {
            foreach (var idx in data.chestsOpened)
            {
                // Indexes outside the list are skipped. For example, with three chests, a saved
                // list [0, 5] opens only chest 0.
                if (idx < 0 || idx >= chests.Count) continue;
                chests[idx].isFakeOpen = true;
            }
        }

        // The storage is looked up with inactive children included, then CheckHide is run against
        // the new state.
        if (data.isActivateDisposableStorage)
        {
            var disposableStorage = room.transform.GetComponentInChildren<DisposableStorage>(true);
            if (disposableStorage != null)
            {
                disposableStorage.isActivate = true;
                disposableStorage.CheckHide();
            }
        }

        if (data.miniQuestActivated)
        {
            var miniQuestHelper = room.transform.GetComponentInChildren<MiniQuestHelper>(true);
            if (miniQuestHelper != null)
            {
                miniQuestHelper.ActivateMiniQuest();
            }
        }
    }

    /// <summary>
    /// Recreates one saved pickable under the room's pickable container. Money and intelligence
    /// keep the saved amount. Any other type is rebuilt from the database by item id, with amount
    /// 1.
    /// </summary>
    private void SpawnPickableItem(PickableItemData item, Room room)
    {
        if (item.typeItem == PickableItemData.TypeItem.Money)
        {
            var moneyObject = GameObject.Instantiate(ChestItemUtility.money, room.PickableItemsContainer);
            var moneyScript = moneyObject.GetComponent<Money>();
            // A local position, so the saved offset is relative to the pickable container.
            moneyScript.transform.localPosition = item.itemLocalPosition;
            moneyScript.amount = item.amount;
            // Money must be initialized after all properties have been set
            moneyScript.Initialize();
        }
        else if (item.typeItem == PickableItemData.TypeItem.Intelligence)
        {
            var intelligenceObject = GameObject.Instantiate(ChestItemUtility.intelligence, room.PickableItemsContainer);
            var intelligenceScript = intelligenceObject.GetComponent<Intelligence>();
            intelligenceScript.transform.localPosition = item.itemLocalPosition;
            intelligenceScript.amount = item.amount;
            // Intelligence must be initialized after all properties have been set
            intelligenceScript.Initialize();
        }
        // II.3. Если это предмет
        else
        {
            var itemObject = GameObject.Instantiate(ChestItemUtility.DroppableItem, room.PickableItemsContainer);
            var itemObjectScript = itemObject.GetComponent<PickableObject>();
            itemObjectScript.transform.localPosition = item.itemLocalPosition;
            // Built from the database by item id; the saved amount field is not used for this
            // type.
            InventorySystem.SlotItem containerItem =
                new InventorySystem.SlotItem(DataBaseManager.GetItem(item.itemId), 1);
            itemObjectScript.Initialize(containerItem);
        }
    }
    #endregion

    /// <summary>
    /// Start of generation. A new pool and object status are created, pool sources registered, the
    /// game initialized if needed, and the inventory cache reset. The player is created and parked,
    /// a new quest list is made and the test quests are applied. Then the zone is built: TestRoom
    /// builds the room-testing zone directly; every other mode plans all zones and then builds the
    /// current one. Both routes end in OnFinishBuildZone.
    /// </summary>
    private void StartGenerationOfZones()
    {
        print("Application Version : " + Application.version);
        pool = new ObjectsPool();
        objectsStatus = new ZoneObjectsStatus();
        pool.AddNewPools(objectsSourcePool);
        // Game initialization runs at most once, guarded by its static flag.
        if (!GameInitializer.isInitialized)
            GameInitializer.InitGame();
        PlayerInventoryManager.ResetCacheAllInventory();

        PlayerManager.Inst.InstantiatePlayer();
        UnitPlayer pc = PlayerManager.instancePlayer;
        pc.OnDie += OnPlayerDeath;
        // Parked far outside the map until PlaceLocalPlayer gives it a real position.
        pc.transform.position = new Vector2(-10000, 10000);

        // The player's pool sources are added after the zone's own, once the player exists.
        pool.AddNewPools(PlayerManager.instancePlayer.poolSourceObject);
        var zgManager = ZoneGeneration.ZoneGenerationManager.Instance;

        // Quest object registration is ignored before this point, because the methods return early
        // while the list is null.
        activeQuestObjects = new ActiveQuestObjectsList();

        if (sceneLoadMode != GameplaySceneLoadMode.Game) {
            if (testComplQuest.lineIndex > 0) {
                PlayerProfileController.AddCompletedEvent(testComplQuest, true);
            }

            if (testStartQuest.lineIndex > 0) {
                PlayerProfileController.AddActiveEvent(testStartQuest, true);
            }
        }

        if (sceneLoadMode == GameplaySceneLoadMode.TestRoom)
        {
            print("Preparing to build room test zone...");
            zgManager.BuildZoneForRoomTesting(OnFinishBuildZone);
        }
        else
        {
            print("--- Preparing to plan and build zone.");
            print("*ZoneConfigResource* English Name: " + Localization.LocalizationManager.GetEnglishText(ZoneConfig.idLocName) + "; Object Name: " + ZoneConfig.name );
            var cfg = ZoneConfig.zoneConfig;
            print("*ZoneConfig* English Name: " + Localization.LocalizationManager.GetEnglishText(cfg.localizationZoneName) + "; English Description: " + Localization.LocalizationManager.GetEnglishText(cfg.descriptionZone) +"; Object Name: " + cfg.name );
            // Planning covers all loaded levels first; only the current zone is then built.
            zgManager.PlanAllZones(() =>
            {
                zgManager.BuildCurrentZone(OnFinishBuildZone);
            });

        }
        battleMusicState = BattleMusicState.Stopped;
    }

    /// <summary>
    /// Lift travel to another zone. The current zone is replaced both here and in the mission, the
    /// generator switches, and the player jumps to the lift's room. Its random start position is
    /// then overwritten with the lift's position.
    /// </summary>
    public void SwitchZone(ZoneGeneration.LiftLocation destLiftLocation)
    {
        currentZoneConfig = destLiftLocation.zoneGenerator.zoneConfigResource;
        MissionController.currentMission.zoneList.currentZone = currentZoneConfig;
        ZoneGeneration.ZoneGenerationManager.Instance.SwitchZone(destLiftLocation);

        // Игрок выходит из лифта в комнате, куда тот приехал
        JumpToRoom(destLiftLocation.room);
        PlayerManager.instancePlayer.transform.position = destLiftLocation.lift.position;
    }

    /// <summary>
    /// Keeps the player invisible for a short delay after entering a room. If the player is already
    /// invisible it exits without changing anything, so rapid re-entries do not extend the first
    /// window. The delay comes from the difficulty database for the profile's difficulty when both
    /// the database and a mission exist; otherwise it is 0.5 s.
    /// </summary>
    private IEnumerator ToggleInvisibility()
    {
        if (PlayerManager.instancePlayer.isInvisible) {
            yield break;
        }

        var pdelay = monsterWakeUpDealy;
        if (gameDifficultyDatabase != null && MissionController.currentMission != null) {
            pdelay = gameDifficultyDatabase.GetStatOfType(
                PlayerProfileController.Profile.profileSettings.gameDifficultyType
                ).monsterWakeUpDealy;
        }

        PlayerManager.instancePlayer.isInvisible = true;
        yield return new WaitForSeconds(pdelay);

        PlayerManager.instancePlayer.isInvisible = false;
    }
    #endregion

    #region MusicBehaviour

    /// <summary>
    /// Stopping cancels the stop timer and goes straight back to Playing without restarting the
    /// track. Stopped starts the delayed start. Starting and Playing ignore the call.
    /// </summary>
    public void StartBattleMusic()
    {
        if (battleMusicState == BattleMusicState.Stopping)
        {
            if (stopBattleMusicCoroutine != null)
                StopCoroutine(stopBattleMusicCoroutine);
            battleMusicState = BattleMusicState.Playing;
        }
        else if (battleMusicState == BattleMusicState.Stopped)
            startBattleMusicCoroutine = StartCoroutine(StartBattleMusicTimer());
    }

    /// <summary>
    /// Mirror of StartBattleMusic. Starting cancels the start timer and goes back to Stopped.
    /// Playing starts the delayed stop. Stopped and Stopping ignore the call.
    /// </summary>
    public void StopBattleMusic()
    {
        if (battleMusicState == BattleMusicState.Starting)
        {
            if (startBattleMusicCoroutine != null)
                StopCoroutine(startBattleMusicCoroutine);
            battleMusicState = BattleMusicState.Stopped;
        }
        else if (battleMusicState == BattleMusicState.Playing)
            stopBattleMusicCoroutine = StartCoroutine(StopBattleMusicTimer());
    }

    /// <summary>
    /// Battle music starts only if the player is still in the same room after the delay. Otherwise
    /// the state stays Stopped and nothing plays.
    /// </summary>
    private IEnumerator StartBattleMusicTimer()
    {
        if (actualLocation == null || actualLocation.LocationType != LocationType.Room)
            yield break;
        Room roomOnStart = actualLocation as Room;
        if (roomOnStart == null)
            yield break;
        SoundManager sm = SoundManager.Instance;
        battleMusicState = BattleMusicState.Starting;
        
        yield return new WaitForSeconds(sm.battleMusicDelay);
        // Reset before the room check, so a changed room during the delay leaves the state at
        // Stopped.
        battleMusicState = BattleMusicState.Stopped;
        if (actualLocation.LocationType == LocationType.Room)
        {
            Room room = actualLocation as Room;
            if (room != null && room == roomOnStart)
            {
                sm.OverrideMusic(sm.GetSpecialMusic(SpecialMusicType.Battle), SpecialMusicType.Battle);
                battleMusicState = BattleMusicState.Playing;
            }
        }
    }

    /// <summary>
    /// After the delay the music override is removed and the state returns to Stopped.
    /// </summary>
    private IEnumerator StopBattleMusicTimer()
    {
        SoundManager sm = SoundManager.Instance;
        battleMusicState = BattleMusicState.Stopping;
        yield return new WaitForSeconds(sm.battleMusicDelay);
        battleMusicState = BattleMusicState.Stopped;
        sm.OverrideMusicReset();
    }
    #endregion

    #region QuestLogic
    // Регистрирует квестовый объект в зоне (трансформ корневого объекта). Все, что нужно
    // сломать/подобрать для выполнения квеста в текущей зоне
    public void RegisterQuestObject(Transform t)
    {
        // The list exists only after generation starts. Earlier calls are ignored.
        if (activeQuestObjects == null) {
            return;
        }
        // Nulls and duplicates are filtered inside the list.
        activeQuestObjects.Add(t);
    }

    // Удаляет квестовый объект в зоне
    public void UnregisterQuestObject(Transform t)
    {
        if (activeQuestObjects == null) {
            return;
        }
        // Removing a transform that was never added has no effect.
        activeQuestObjects.Remove(t);
    }

    /// <summary>
    /// False before generation starts. Otherwise it asks the list, which also logs whatever
    /// remains.
    /// </summary>
    public bool IsQuestObjectsRemaining
    {
        get
        {
            if (activeQuestObjects == null) {
                return false;
            }
            return activeQuestObjects.IsObjsRemaining;
        }
    }

    // Включает/выключает квестовый характер объекта на карте (подсветка мигающей иконки)
    public void SwitchMapQuestMarker(QuestProperty quest, bool state)
    {
        // Returns after logging an error when the quest is null.
        if (quest == null) {
            Debug.LogError("Quest property is null");
            return;
        }

        // The marker map is filled only on first use, by scanning the room items that exist at
        // that moment.
        if (questMapItems == null) {
            questMapItems = new Dictionary<string, RoomItem>();
            GetMapQuestMarkRoomItems();
        }

        // Key format as built by GetKey.
        string key = GetKey(quest);
        if (!questMapItems.ContainsKey(key))
        {
            if (debugQuestMarkers)
                Debug.LogError("RoomItem for quest is not found. Can't switch quest marker");
            return;
        }

        RoomItem ri = questMapItems[key];
        // A key can point to an item destroyed since the scan. Unity's null comparison then sends
        // it to the else branch.
        if (ri != null)
        {
            if (state)
                DebugHelper.Green($"Toggling room item quest mark on for quest {quest.DebugName}", key);
            else
                DebugHelper.Yellow($"Toggling room item quest mark off for quest {quest.DebugName}", key);
            ri.ToggleQuestObject(state);
        }
        else if (state && debugQuestMarkers)
        {
            Debug.LogError("RoomItem for quest is null. Can't enable quest marker");
        }
    }

    /// <summary>
    /// Fills the marker map on first use, as SwitchMapQuestMarker does. Returns true only when the
    /// quest has an entry whose item still exists.
    /// </summary>
    public bool IsMapQuestMarker(QuestProperty quest)
    {
        if (questMapItems == null)
        {
            questMapItems = new Dictionary<string, RoomItem>();
            GetMapQuestMarkRoomItems();
        }

        string key = GetKey(quest);
        return questMapItems.ContainsKey(key) && questMapItems[key] != null;
    }

    /// <summary>
    /// Top-level items include inactive ones. A complex item adds itself and its active child
    /// items, because GetComponentsInChildren without true includes the object itself and skips
    /// inactive children.
    /// </summary>
    private void GetMapQuestMarkRoomItems()
    {
        var roomItems = ZoneGeneration.ZoneGenerationManager.Instance.mainContainer.GetComponentsInChildren<RoomItem>(true);
        foreach (var ri in roomItems)
        {
            if (!ri.isComplex)
                AddRoomItem(ri);
            else
            {
                var ris = ri.GetComponentsInChildren<RoomItem>();
                foreach (var rris in ris)
                {
                    AddRoomItem(rris);
                }
            }
        }
    }

    private void AddRoomItem(RoomItem roomItem)
    {
        // A lineIndex of zero means no quest is assigned, so the item is not registered.
        if (roomItem.quest.lineIndex == 0)
        {
            if (roomItem.isQuestObject && !roomItem.scriptControlled && debugQuestMarkers)
            {
                Debug.LogError($"Found room item '{roomItem.name} that is marked as quest object but no quest is specified. Quest system will not turn off this mark when the quest is completed");
            }
            return;
        }

        string key = GetKey(roomItem.quest);
        string questName = roomItem.quest.questLine + " : " + roomItem.quest.questName;
        Debug.Log($"Adding map quest marker room item: '{questName}'");
        // For duplicate quests the first item found keeps the key; later ones are logged and
        // dropped.
        if (questMapItems.ContainsKey(key))
        {
            Debug.LogError($"Cannot add room item '{roomItem.name}' for '{questName}' because another item for this quest already exists");
            return;
        }

        questMapItems.Add(key, roomItem);
    }

    /// <summary>
    /// Joins quest line and quest name with an underscore. For example, line "A" and name "B" give
    /// "A_B".
    /// </summary>
    private string GetKey(QuestProperty qp)
    {
        return qp.questLine + "_" + qp.questName;
    }

    #endregion

    #region QuestLogic - Popup on Zone and Room Enter

    /// <summary>
    /// Listed in the order GetPlayerSpawnpointType checks them.
    /// </summary>
    private enum PlayerSpawnpointType
    {
        FromRoomConfig,
        NearDoor,
        Center,
    }

    /// <summary>
    /// Holds the transforms of quest objects still to be picked up or broken in the zone.
    /// </summary>
    public class ActiveQuestObjectsList
    {
        public void Add(Transform t)
        {
            // Null and already present transforms are ignored, so each object is held at most
            // once.
            if (t == null || objects.Contains(t)) {
                return;
            }

            objects.Add(t);
        }

        public void Remove(Transform t)
        {
            objects.Remove(t);
        }

        /// <summary>
        /// True while any object is held. As a side effect the getter logs each remaining object,
        /// using the item id for pickables and the object name otherwise. For example, two objects
        /// log as "Remaining quest objects in zone: X, Y".
        /// </summary>
        public bool IsObjsRemaining
        {
            get
            {
                if (objects.Count > 0)
                {
                    string log = "Remaining quest objects in zone: ";
                    for (int i = 0; i < objects.Count; i++)
                    {
                        var t = objects[i];
                        PickableObject po = t.GetComponent<PickableObject>();
                        if (po != null)
                            log += po.itemObj.item.data.Id;
                        else
                            log += t.name;

                        if (i < objects.Count - 1)
                            log += ", ";
                    }
                    Debug.Log(log);

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Kept in insertion order, which is the order used in the log.
        /// </summary>
        private List<Transform> objects = new List<Transform>();
    }
    #endregion
}
