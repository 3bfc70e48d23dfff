/*
 * Coordinates planning and building of the game's zones. It seeds the shared random generators and
 * creates one ZoneGenerator per zone config. Planning runs either on the main thread, or in
 * bounded batches of worker threads that a coroutine polls. It then builds the current zone and
 * queues the zones reached by its up and down lifts, building them one after another. State shared
 * between these steps includes curZoneGen, the cached room arrays (cleared on rebuild and zone
 * switch) and the completion callback stored by PlanAllZones.
 */
using System;
using System.Collections.Generic;
using InControl;
using Photon.Pun;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ZoneGeneration {

public class ZoneGenerationManager : MonoBehaviour {
	[Tooltip("Макс. количество малых роллбэков до большого")]
	public int maxSmallRollbacksBeforeLarge = 100;
	[Tooltip("Часть комнат, которую откатывает большой роллбэк")]
	public int largeRollbackPart            = 3;

	[Tooltip("Толщина слоя черной плитки вокруг комнаты")]
	public int blackTilesThikness = 4;

	[Tooltip("Контейнер, в котором строится зона")]
	public Transform mainContainer;

	[Tooltip("Seed для генератора случайных чисел")]
	public int seed;

	[Tooltip("Использовать указанный seed")]
	public bool useSeed;

	[HideInInspector] public List<UnitEnemy> possibleEnemies;

	[Header("Отладка построения лабиринта")]
	[Tooltip("Отладочный режим")]
	public  bool  debugMode;
	[Tooltip("Пауза между комнатами при построении в отладочном режиме")]
	public  float debugPause       = 0.1f;
	[Tooltip("Фокусировка на новой комнате при построении в отладочном режиме")]
	public  bool  debugFocus;
	[Tooltip("Размер камеры окна сцены при фокусировке на новой комнате при построении в отладочном режиме")]
	public  float debugCamSize     = 90.0f;
	[Tooltip("Использовать из стиля комнаты только пол и стену с указанным индексом")]
	public  bool  debugTiles;
	[Tooltip("Индекс пола")]
	public  int   debugFloorIdx;
	[Tooltip("Индекс стены")]
	public  int   debugWallIdx;

	/// <summary>
	/// Filled by PlanAllZones, one generator per config. Lookups by config (CountZonesNotBuilt,
	/// ScheduleZonesForLift) throw KeyNotFoundException for a config that was never planned.
	/// </summary>
	private Dictionary< ZoneConfigResource, ZoneGenerator > zoneGenerators
		= new Dictionary< ZoneConfigResource, ZoneGenerator >();
	/// <summary>
	/// FIFO queue consumed by BuildNextZoneFromList. The head is removed only after its build
	/// callback returns, so zones are built strictly one at a time.
	/// </summary>
	private List< ZoneGenerator > toBuildZones = new List< ZoneGenerator >();

	private static ZoneGenerationManager instance;
	public int CurrentSeed { get; private set; }
	public bool SeedIsSet { get; private set; }


	#region PUBLIC

	/// <summary>
	/// Lazily finds the component and caches it in the static field; while none exists the getter
	/// returns null and searches again on every access.
	/// </summary>
	public static ZoneGenerationManager Instance {
		get {
			if ( instance == null ) {
				instance = GameObjectHelper.FindAny< ZoneGenerationManager >();
			}
			return instance;
		}
	}

	/// <summary>
	/// Only the Game load mode reads the seed from save data. curZoneGen is picked by reference
	/// equality with the current zone config; if that config is absent from AllZoneConfigs,
	/// curZoneGen keeps its previous value. onFinish runs once, after every zone is planned and
	/// rooms are numbered.
	/// </summary>
	public void PlanAllZones(Action onFinish) {
		onPlanZonesComplete = onFinish;

		SeedRandomGenerator(ZoneManager.sceneLoadMode == GameplaySceneLoadMode.Game);

		ZoneManager instance            = ZoneManager.Instance;
		ZoneConfigResource[]            zcResources =
				instance.AllZoneConfigs;
		ZoneConfigResource              curZonezcr = instance.ZoneConfig;

		for ( int i = 0; i < zcResources.Length; i++ ) {
			ZoneConfigResource zcResource = zcResources[i];
			var zoneGen = new ZoneGenerator(zcResource, i);
			zoneGenerators[zcResource] = zoneGen;

			if ( zcResource == curZonezcr ) {
				curZoneGen = zoneGen;
			}
		}

		// single thread planning
		if ( Config.maxThreads == 0 ) {
			this.plannedZonesCounter = 0;

			for ( int i = 0; i < zcResources.Length; i++ ) {
				ZoneConfigResource zcResource = zcResources[i];
				ZoneGenerator      zoneGen    = zoneGenerators[zcResource];
				
				zoneGen.PlanAsync(CountZonesPlannedFromMainThread);
			}
			return;
		}

		// thread mode
		startedPlanningThreadsBunchCounter = 0;
		StartBunchOfPlanningThreads();

		StartCoroutine(MonitorZonePlanningThreads());
	}

	/// <summary>
	/// After the current zone is built, its first room becomes the starting point for collecting
	/// lifts. onFinish fires only when every queued upper and lower zone has been built.
	/// </summary>
	public void BuildCurrentZone(Action onFinish) {
		ZoneManager instance = ZoneManager.Instance;

		curZoneGen.Build(() =>
			BuildUpperAndLowerZones(curZoneGen.state.firstRoomDisp, onFinish));
	}

	/// <summary>
	/// The preserved room is moved far off to keep it out of the way, and its config is cloned
	/// before the zone is cleared. After regeneration the clone is used to find that room's new
	/// disposition, and the room is moved back there. Passing false means the seed never comes from
	/// save data, so unless useSeed, the multiplayer seed or a forced seed applies, a fresh random
	/// seed is used.
	/// </summary>
	public void RebuildZone(Room preservedRoom, Action onFinish) {
		ZoneManager instance = ZoneManager.Instance;

		MiniMap.Instance.Invalidate();

		preservedRoom.transform.position = new Vector2(-10000, -10000);
		preservedRoomConfig              = Object.Instantiate(preservedRoom.config);

		ClearZone(preservedRoom);
		// Clearing the caches makes the next access to curZoneRooms or AllZonesRooms rebuild them
		// from the regenerated state.
		_curZoneRooms = null;
		_allZonesRooms = null;

		SeedRandomGenerator(false);

		curZoneGen.GenerateZoneAgain(preservedRoom, () => {
			RoomDisposition roomDisp = curZoneGen.state.GetRoomDispositionByConfig(preservedRoomConfig);
			preservedRoom.transform.position = roomDisp.pos;
			CameraManager.Instance.HardFocusOnPoint(PlayerManager.instancePlayer.Center);
			MiniMap.Instance.Rebuild(curZoneGen.state);
			onFinish();
		});
	}

	/// <summary>
	/// Room testing needs no planning: a single room is built directly and stored in testRoom,
	/// which curZoneRooms and firstRoom then use.
	/// </summary>
	public void BuildZoneForRoomTesting(Action onFinish) {
		SeedRandomGenerator(false);

		testRoom = BuildTestRoom(onFinish);
	}

	/// <summary>
	/// Plans and builds only the current zone's corridor test layout; no other zones and no lifts
	/// are involved.
	/// </summary>
	public void BuildZoneForCorridorTesting(Action onFinish) {
		SeedRandomGenerator(false);

		ZoneConfigResource curZonezcr = ZoneManager.Instance.ZoneConfig;
		var zoneGen = new ZoneGenerator(curZonezcr, 1);
		this.curZoneGen = zoneGen;
		zoneGen.PlanCorridorTestZone(() => zoneGen.Build(() => onFinish()));
	}

	/// <summary>
	/// Numbers the rooms right after planning so the preview can show them; nothing is built.
	/// </summary>
	public void PlanZoneForPreview(ZoneConfigResource zcr, bool forceSeed, int forcedSeed, Action onFinish) {
		SeedRandomGenerator(false, forceSeed, forcedSeed);

		curZoneGen = new ZoneGenerator(zcr, 0);
		curZoneGen.PlanAsync(() => {
			curZoneGen.AssignNumbersToRooms();
			onFinish();
		});
	}

	/// <summary>
	/// A test room, when present, takes priority over the planned zone. The array is built once and
	/// reused until one of the callers clears _curZoneRooms.
	/// </summary>
	public Room[] curZoneRooms {
		get {
			if ( _curZoneRooms == null ) {
				if ( testRoom != null ) {
					_curZoneRooms = new[] {testRoom};
				}
				else {
					ZoneGenerationState state = curZoneGen.state;
					_curZoneRooms = new Room[state.rooms.Count];

					for ( int i = 0; i < state.rooms.Count; i++ ) {
						_curZoneRooms[i] = state.rooms[i].room;
					}
				}
			}
			return _curZoneRooms;
		}
	}

	/// <summary>
	/// Order is current zone, then higher zones, then lower zones. The getter reads higherZones and
	/// lowerZones, so it is only valid after BuildUpperAndLowerZones has assigned them.
	/// </summary>
	public Room[] AllZonesRooms {
		get {
			if ( _allZonesRooms == null ) {
				List< Room > rooms = new List< Room >();

				foreach ( RoomDisposition roomDisposition in curZoneGen.state.rooms ) {
					rooms.Add(roomDisposition.room);
				}
				foreach ( ZoneGenerator zoneGen in higherZones ) {
					foreach ( RoomDisposition roomDisposition in zoneGen.state.rooms ) {
						rooms.Add(roomDisposition.room);
					}
				}
				foreach ( ZoneGenerator zoneGen in lowerZones ) {
					foreach ( RoomDisposition roomDisposition in zoneGen.state.rooms ) {
						rooms.Add(roomDisposition.room);
					}
				}
				_allZonesRooms = rooms.ToArray();
			}
			return _allZonesRooms;
		}
	}

	public ZoneGenerationState curZoneState
		=> curZoneGen == null ? null : curZoneGen.state;

	/// <summary>
	/// With no current zone, onFinish is still invoked so callers waiting on it are not left
	/// hanging.
	/// </summary>
	public void BuildOneRoom(RoomDisposition roomToBuild, Action onFinish) {
		if ( curZoneGen == null ) {
			onFinish?.Invoke();
			return;
		}
		curZoneGen.BuildOneRoom(roomToBuild, onFinish);
	}

	// выровнять платформу так, чтобы ее выход совпал с заданной точкой
	public void AlignZoneWithCurrent(Vector3 posInCurZone, Vector3 posInAlignedZone, ZoneGenerator alinedZone) {
		// Shifts the zone so the point posInAlignedZone lands on posInCurZone; z is kept. Example:
		// posInCurZone (10, 5) and posInAlignedZone (3, 2) put the container at (7, 3).
		alinedZone.zoneContainer.position = new Vector3(
			posInCurZone.x - posInAlignedZone.x,
			posInCurZone.y - posInAlignedZone.y,
			alinedZone.zoneContainer.position.z
		);
	}

	public void ResetZoneXYPosition(ZoneGenerator alinedZone) {
		alinedZone.zoneContainer.position = new Vector3(0f, 0f, alinedZone.zoneContainer.position.z);
	}

	public void BuildMiniMap() {
		if ( curZoneGen == null ) {
			return;
		}
		MiniMap.Instance.Build(curZoneGen.state);
	}

	/// <summary>
	/// The Vector3 position is converted to Vector2, dropping z.
	/// </summary>
	public Vector2 curZonePos { get { return curZoneGen.zoneContainer.position; } }

	public Room firstRoom {
		get {
			return curZoneGen != null ? curZoneGen.state.firstRoom : testRoom;
		}
	}

	/// <summary>
	/// Clears possibleEnemies, then concatenates every list from the current zone config.
	/// Duplicates are kept, and a missing or empty config leaves the list empty.
	/// </summary>
	public void GenerateZoneMonsterList () {
		ZoneMonstersList[] zonePossibleMonsters = ZoneManager.Instance.ZoneConfig.zoneConfig.zonePossibleMonsters;
		possibleEnemies.Clear();
		if ( zonePossibleMonsters == null || zonePossibleMonsters.Length == 0 ) {
			return;
		}
		foreach ( ZoneMonstersList zonePossibleMonster in zonePossibleMonsters ) {
			possibleEnemies.AddRange(zonePossibleMonster.zonePossibleMonsters);
		}
	}

	/// <summary>
	/// Monsters are listed first, then loot, money and intelligence are generated, then each room
	/// refreshes its objects. The steps all draw on the seeded random state, so their order matters
	/// for reproducing results.
	/// </summary>
	public void ConfigurateZone () {
		GenerateZoneMonsterList();
		
		var lootManager = new LootManager();
		lootManager.GenerateLoot();
		lootManager.GenerateZoneMoneyAndIntelligence();
		foreach ( Room room in curZoneRooms ) {
			room.UpdateObjsWithPredictableRandom();
		}
	}

	#region DEBUG

	private ZoneGizmos zoneGizmos;

	#endregion DEBUG

	#region Dev

	/// <summary>
	/// The seed source is chosen in priority order: inspector seed, forced seed, multiplayer seed,
	/// saved seed, random. The saved seed applies only when readSeedFromSaveData is true and no
	/// restart flag was found. The restart flag is consumed on every call, even when a
	/// higher-priority source wins. Unity's Random and ThreadRandom both receive the same value.
	/// </summary>
	public void SeedRandomGenerator(bool readSeedFromSaveData, bool forceSeed = false, int forcedSeed = 0) {
		MonoBehaviour.print("Seeding random generator");

		int seedToSet;
		bool useRandomSeed = false;

		if ( ZoneManager.gameIsRestarted ) {
			Debug.Log("Restart game flag found");
			useRandomSeed = true;
			ZoneManager.gameIsRestarted = false;
		}

		if ( useSeed ) {
			seedToSet = seed;
			MonoBehaviour.print("Using seed: " + seedToSet);

		}
		else if ( forceSeed ) {
			seedToSet = forcedSeed;
			MonoBehaviour.print("Force seed: " + seedToSet);
		} 
		else if ( PUN2Controller.Instance != null && PUN2Controller.Instance.inGame ) {
			int multiplayerSeed = PUN2Controller.Instance.multiplayerSeed;
			seedToSet = multiplayerSeed;
			DebugHelper.Orange("Using multiplayer seed: " + seedToSet);
		} 
		else if ( 
			(MissionController.currentMission != null 
			&& MissionController.currentMission.zoneSaveData != null 
			&& MissionController.currentMission.zoneSaveData.seedIsSaved) 
			&& readSeedFromSaveData 
			&& !useRandomSeed
		) {
			seedToSet = MissionController.currentMission.zoneSaveData.seed;

			MonoBehaviour.print("Using save seed: " + seedToSet);
		} 
		else {
			seedToSet = RandomHelper.GetRandomSeed();
			MonoBehaviour.print("Using random seed: " + seedToSet);
		}

		UnityEngine.Random.InitState(seedToSet);

		ThreadRandom.SeedGlobal(seedToSet);
		CurrentSeed = seedToSet;
		SeedIsSet = true;
	}

	[Space]
	[Header("Debug")]
	public int _currentSeed;

	#endregion Dev

	#region SINGLE_ZONE

	/// <summary>
	/// The destination lift's room becomes the starting point for finding neighbouring zones. No
	/// completion callback is passed, so ConfigurateZone runs right after those zones are queued
	/// for building.
	/// </summary>
	public void SwitchZone(LiftLocation destLiftLocation) {
		MiniMap.Instance.Invalidate();

		curZoneGen = destLiftLocation.zoneGenerator;
		_curZoneRooms = null;
		_allZonesRooms = null;

		BuildUpperAndLowerZones(curZoneGen.state.GetRoomDispositionByRoom(destLiftLocation.room));
		MiniMap.Instance.Rebuild(curZoneGen.state);

		ConfigurateZone();
	}

	#endregion SINGLE_ZONE

	#region MULTIPLE_ZONES

	private void AssignNumbersToRooms () {
		foreach ( var pair in zoneGenerators ) {
			pair.Value.AssignNumbersToRooms();
		}
	}

	/// <summary>
	/// Builds the first room of the current zone config at the origin under mainContainer. Doors
	/// and post-processing happen in Build's callback, which then calls onFinish. The Room is
	/// returned as soon as Build has been started.
	/// </summary>
	private Room BuildTestRoom(Action onFinish) {
		ZoneManager instance = ZoneManager.Instance;
		RoomConfig roomConfig     = instance.ZoneConfig.zoneConfig.rooms[0];
		var        gameObject     = new GameObject(roomConfig.roomName);
		gameObject.transform.parent = mainContainer;
		var        room        = gameObject.AddComponent<Room>();

		room.Build(roomConfig, Vector2.zero, 1, () => {
			foreach ( DoorArea doorArea in roomConfig.doorAreas ) {
				room.AddDoor(doorArea);
			}
			room.PostProcess();

			onFinish();
		});
		return room;
	}

	private ZoneGenerator curZoneGen;
	private Room[] _curZoneRooms;
	private Room[] _allZonesRooms;
	/// <summary>
	/// Generators reached through up and down lifts from the current zone. They are assigned by
	/// BuildUpperAndLowerZones and read by AllZonesRooms and GetLift.
	/// </summary>
	private ZoneGenerator[] higherZones;
	private ZoneGenerator[] lowerZones;
	private Room testRoom;

	/// <summary>
	/// Finds every lift in the current zone and maps each one to the zone it connects to, split by
	/// direction. Zones not yet built are queued, and the queue is then drained one zone at a time.
	/// </summary>
	private void BuildUpperAndLowerZones(RoomDisposition startingRoom, Action onFinish = null) {
		ILift[] zoneLifts = GetZoneLifts();

		zoneLifts = SortLiftsByProximity(zoneLifts, startingRoom);

		ZoneConfigResource[] higherZoneConfigResources = GetZoneConfigsForLifts(zoneLifts, LiftDir.Up);
		ZoneConfigResource[] lowerZoneConfigResources  = GetZoneConfigsForLifts(zoneLifts, LiftDir.Down);

		higherZones = ScheduleZonesForLift(higherZoneConfigResources, 1);
		lowerZones  = ScheduleZonesForLift(lowerZoneConfigResources, -1);

		BuildZonesFromList(onFinish);
	}

	/// <summary>
	/// Every room except the preserved one, and every corridor, is destroyed. Unity defers Destroy
	/// until the end of the frame.
	/// </summary>
	private void ClearZone ( Room preservedRoom ) {
		foreach ( RoomDisposition roomDisposition in curZoneGen.state.rooms ) {
			if ( roomDisposition.room != preservedRoom ) {
				Destroy(roomDisposition.room.gameObject);
			}
		}

		foreach ( CorridorDisposition corridorDisposition in curZoneGen.state.corridors ) {
			Destroy(corridorDisposition.corridor.gameObject);
		}
	}

	/// <summary>
	/// Counts the listed zones whose generator has not been built yet.
	/// </summary>
	private int CountZonesNotBuilt ( ZoneConfigResource[] zoneConfigResources ) {
		int notBuilt = 0;
		foreach ( ZoneConfigResource zcResource in zoneConfigResources ) {
			if ( !zoneGenerators[zcResource].isBuilt ) {
				notBuilt++;
			}
		}
		return notBuilt;
	}

	/// <summary>
	/// Fires its completion work only when the count reaches the number of configs. Example: with 4
	/// configs, the fourth callback logs the threads, numbers the rooms and invokes
	/// onPlanZonesComplete.
	/// </summary>
	private void CountZonesPlannedFromMainThread() {
		plannedZonesCounter++;

		if ( plannedZonesCounter == ZoneManager.Instance.AllZoneConfigs.Length ) {
			foreach ( var pair in zoneGenerators ) {
				pair.Value.LogThread();
			}

			AssignNumbersToRooms();

			onPlanZonesComplete();
		}
	}

	/// <summary>
	/// Lifts whose connected zone cannot be found are skipped. A zone reached by two lifts appears
	/// twice, and BuildNextZoneFromList's isBuilt check later skips the second entry.
	/// </summary>
	private ZoneConfigResource[] GetZoneConfigsForLifts ( ILift[] zoneLifts, LiftDir dir ) {
		List< ZoneConfigResource > higherZoneConfigResources = new List< ZoneConfigResource >();
		foreach ( ILift zoneLift in zoneLifts ) {
			if ( zoneLift.direction.side == dir ) {
				ZoneConfigResource zcResource = GetZoneConnectedByLift(zoneLift);
				if ( zcResource != null ) {
					higherZoneConfigResources.Add(zcResource);
				}
			}
		}
		return higherZoneConfigResources.ToArray();
	}

	private ILift[] GetZoneLifts () {
		List<ILift> zoneLifts = new List<ILift>();
		// The true argument includes lifts on inactive objects.
		zoneLifts.AddRange(curZoneGen.zoneContainer.GetComponentsInChildren<ILift>(true));
		return zoneLifts.ToArray();
	}

	private ILift[] SortLiftsByProximity ( ILift[] lifts, RoomDisposition startingRoom ) {
		ILift[] sortedLifts = new ILift[lifts.Length];
		ZoneGenerationState state = curZoneGen.state;
		RoomDisposition[]   rooms = state.GetRoomsSortedByProximity(startingRoom);
		for ( int i = 0; i < lifts.Length; i++ ) {
			ILift zoneLift = lifts[i];
			RoomDisposition liftRoom = state.GetRoomDispositionByRoom(zoneLift.room);
			foreach ( RoomDisposition roomDisposition in rooms ) {
				if ( roomDisposition == liftRoom ) {
					sortedLifts[i] = zoneLift;
					break;
				}
			}
		}
		return sortedLifts;
	}

	/// <summary>
	/// Every connected generator is returned, but only unbuilt ones get a height and are queued.
	/// Example: if the current height is 2, upper zones get 3 and lower zones get 1. A config's
	/// startingRoom is resolved even for zones that are already built.
	/// </summary>
	private ZoneGenerator[] ScheduleZonesForLift(ZoneConfigResource[] zoneConfigResources, int heightInc) {
		ZoneGenerator[] zoneGens = new ZoneGenerator[zoneConfigResources.Length];

		for ( int i = 0; i < zoneConfigResources.Length; i++ ) {
			var zcResource = zoneConfigResources[i];
			ZoneGenerator zoneGen = zoneGenerators[zcResource];

			if ( zcResource.startingRoom != null ) {
				zoneGen.startingRoom = zoneGen.state.GetRoomDispositionByConfig(zcResource.startingRoom);
			}
			zoneGens[i] = zoneGen;

			if ( !zoneGen.isBuilt ) {
				zoneGen.height = curZoneGen.height + heightInc;
				AddZoneToBuildList(zoneGen);
			}
		}
		return zoneGens;
	}

	private void AddZoneToBuildList ( ZoneGenerator zoneGen ) => toBuildZones.Add(zoneGen);

	private Action onFinishBuildZonesFromList;

	/// <summary>
	/// onFinish may be null, as in SwitchZone. It is stored because it is only invoked once the
	/// queue is empty.
	/// </summary>
	private void BuildZonesFromList ( Action onFinish ) {
		onFinishBuildZonesFromList = onFinish;

		BuildNextZoneFromList();
	}

	/// <summary>
	/// Null or already-built entries are skipped through the same removal path as finished builds,
	/// so the queue keeps advancing.
	/// </summary>
	private void BuildNextZoneFromList () {
		if ( toBuildZones.Count == 0 ) {
			if ( onFinishBuildZonesFromList != null ) {
				onFinishBuildZonesFromList();
			}
			return;
		}

		ZoneGenerator zoneGen = toBuildZones[0];
		if ( zoneGen != null && !zoneGen.isBuilt ) {
			zoneGen.Build(OnFinishBuildZoneFromList);
			return;
		}
		OnFinishBuildZoneFromList();
	}

	private void OnFinishBuildZoneFromList () {
		toBuildZones.RemoveAt(0);
		BuildNextZoneFromList();
	}


	/// <summary>
	/// Starts the smaller of the unstarted count and the free slots. Example: with 5 unstarted
	/// zones, maxThreads 3 and 1 still running, 2 threads start. The bunch counter advances
	/// whenever the loop is reached, even if it breaks early.
	/// </summary>
	private void StartBunchOfPlanningThreads () {
		int numThreadsToStart = CountPlanningThreadsToStart();
		if ( numThreadsToStart <= 0 ) {
			return;
		}

		int numThreadsCanStart = Config.maxThreads - CountPlanningThreadsStarted();
		if ( numThreadsCanStart <= 0 ) {
			return;
		}

		int numToStart = numThreadsToStart > numThreadsCanStart ? numThreadsCanStart : numThreadsToStart;
		for ( int i = 0; i < numToStart; i++ ) {
			ZoneGenerator zoneGenOnPlanning = GetNextGeneratorToStartPlanning();
			if ( zoneGenOnPlanning == null ) {
				break;
			}
			PlanZoneInThread(zoneGenOnPlanning, startedPlanningThreadsBunchCounter);
		}
		startedPlanningThreadsBunchCounter++;
	}

	/// <summary>
	/// Counts generators whose planning has neither started nor finished.
	/// </summary>
	private int CountPlanningThreadsToStart() {
		var numPlanned = 0;
		foreach ( var pair in zoneGenerators ) {
			ZoneGenerator zoneGen = pair.Value;
			if ( !zoneGen.planStarted && !zoneGen.planFinished ) {
				numPlanned++;
			}
		}
		return numPlanned;
	}

	/// <summary>
	/// Counts planners that are running, which occupy thread slots.
	/// </summary>
	private int CountPlanningThreadsStarted() {
		int num = 0;
		foreach ( var pair in zoneGenerators ) {
			ZoneGenerator zoneGen = pair.Value;
			if ( zoneGen.planStarted && !zoneGen.planFinished ) {
				num++;
			}
		}
		return num;
	}

	private int CountPlanningThreadsCompleted() {
		int n = 0;
		foreach ( var pair in zoneGenerators ) {
			ZoneGenerator zoneGen = pair.Value;
			if ( zoneGen.planFinished ) {
				n++;
			}
		}
		return n;
	}

	/// <summary>
	/// Returns the first unstarted generator in dictionary enumeration order, or null when all have
	/// started.
	/// </summary>
	private ZoneGenerator GetNextGeneratorToStartPlanning() {
		foreach ( var pair in zoneGenerators ) {
			ZoneGenerator zoneGen = pair.Value;
			if ( !zoneGen.planStarted && !zoneGen.planFinished ) {
				return zoneGen;
			}
		}
		return null;
	}

	/// <summary>
	/// Scans the room objects of every other zone config for a lift prefab whose Id equals this
	/// lift's connectsTo, and returns the first zone that matches. The current zone is skipped, so
	/// lifts within the same zone are never linked here.
	/// </summary>
	private ZoneConfigResource GetZoneConnectedByLift(ILift lift) {
		ZoneConfigResource zoneConfigResource = curZoneGen.zoneConfigResource;
		foreach ( ZoneConfigResource zcr in ZoneManager.Instance.AllZoneConfigs ) {
			if ( zcr == zoneConfigResource ) {
				continue;
			}
			// зона, в комнатах которой стоит лифт, с которым соединяет этот
			foreach ( RoomConfig roomConfig in zcr.zoneConfig.rooms ) {
				foreach ( RoomObject roomObject in roomConfig.objects ) {
					ILift connectedLift = roomObject.prefab.GetComponent<ILift>();
					if ( connectedLift != null && connectedLift.Id == lift.connectsTo ) {
						return zcr;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// planStarted is set before the thread starts, so the next bunch cannot pick this generator
	/// again.
	/// </summary>
	private void PlanZoneInThread(ZoneGenerator zoneGen, int bunchIdx) {
		zoneGen.bunchIdx = bunchIdx;
		zoneGen.planStarted = true;
		ThreadStarter.StartThread(zoneGen.GetTreadName(), zoneGen.PlanInThread);
	}

	/// <summary>
	/// Polls every 0.25 s. Completion is judged by the number of finished plans reaching the config
	/// count; otherwise freed slots are refilled with new threads.
	/// </summary>
	private System.Collections.IEnumerator MonitorZonePlanningThreads() {
		while ( true ) {
			yield return new WaitForSeconds(0.25f);
			if ( CountPlanningThreadsCompleted() >= ZoneManager.Instance.AllZoneConfigs.Length ) {
				foreach ( var pair in zoneGenerators ) {
					pair.Value.LogThread();
				}

				AssignNumbersToRooms();

				onPlanZonesComplete();
				yield break;
			}
			StartBunchOfPlanningThreads();
		}
	}

	#endregion MULTIPLE_ZONES

	#region LIFT

	/// <summary>
	/// Stored by PlanAllZones and called by whichever planning path finishes.
	/// </summary>
	private Action onPlanZonesComplete;

	/// <summary>
	/// Used only on the single-threaded planning path.
	/// </summary>
	private int plannedZonesCounter = 0;
	private int startedPlanningThreadsBunchCounter = 0;
	/// <summary>
	/// Clone of the preserved room's config, kept across zone regeneration to find that room again.
	/// </summary>
	private RoomConfig preservedRoomConfig;

	#endregion LIFT

	#region LIFT-2

	/// <summary>
	/// Searches only the zones on the requested side, including inactive lifts. Returns the first
	/// lift with a matching Id, or null if none matches.
	/// </summary>
	public LiftLocation GetLift ( string id, LiftDir liftDir ) {
		ZoneGenerator[] zoneGens = liftDir == LiftDir.Up ? higherZones : lowerZones;
		foreach ( ZoneGenerator zoneGen in zoneGens ) {
			foreach ( ILift lift in zoneGen.zoneContainer.GetComponentsInChildren<ILift>(true) ) {
				if ( lift.Id == id ) {
					return new LiftLocation { room = lift.room, zoneGenerator = zoneGen, lift = lift };
				}
			}
		}
		return null;
	}

	#endregion LIFT-2

	#region MARKUP

	/// <summary>
	/// Only Secret rooms are marked visited; other room types, and locations that are not rooms,
	/// are ignored.
	/// </summary>
	public void OnRoomEnter () {
		if ( curZoneGen == null ) {
			Debug.LogError("Current zone is not set");
			return;
		}

		var loc = ZoneManager.Instance.actualLocation as Room;
		if ( loc == null ) {
			return;
		}
		
		RoomConfig rc = loc.config;
		switch ( rc.type ) {
			case RoomType.Secret:
				curZoneGen.MarkSecretRoomVisited(rc);
				break;
		}
	}

	#endregion MARKUP

	#endregion PUBLIC

}

/// <summary>
/// Result of checking a corridor. The parameterless constructor gives Free with no intersecting
/// room and both coordinates at 0.
/// </summary>
public class CorridorStatus {

	public CorridorStatusId status;
	public RoomDisposition  intersectingRoom;
	public int              intersectionX;
	public int              intersectionY;

	public CorridorStatus () {
		status = CorridorStatusId.Free;
	}

	public CorridorStatus ( 
			CorridorStatusId status, RoomDisposition intersectingRoom, int intersectionX, int intersectionY ) {
		this.status            = status;
		this.intersectingRoom = intersectingRoom;
		this.intersectionX    = intersectionX;
		this.intersectionY    = intersectionY;
	}

}

} // namespace ZoneGeneration
