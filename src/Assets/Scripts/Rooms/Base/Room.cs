/*
 * Builds one dungeon room from a RoomConfig, then runs its gameplay: enemy tracking, door locking,
 * lighting, runtime effects, decoration and network event routing. Build creates child containers
 * and an empty RoomMap from the floor polygon, then hands a CodeSequencer a chain of steps; each
 * step queues prefabs into an Instantiator batch and passes its completion callback along, so
 * floor, frame, colliders, walls, basement and objects are placed in that order before the floor
 * mesh and NavMesh are made. The map and the ThreadRandom created in Build are shared state: build
 * steps fill the map, and AddDoor, PostProcess and wall decoration read and edit it. Once the
 * build is done, PrepareForPlayer spawns monsters and AddEnemy registers them. Each registration
 * and each death calls CheckComplete, which spell-locks or frees the doors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Rendering.Universal;
using Random = UnityEngine.Random;

/// <summary>
/// Exposes its position, bounds and number through ILocation, so callers can treat rooms and other
/// location types alike.
/// </summary>
public class Room : MonoBehaviour, ILocation {
	/// <summary>
	/// Raised only by RunOnRoomEnterEvents, after the config's own enter events have run.
	/// </summary>
	public event Action OnPlayerInRoom;

	[InspectorButton("RebuildNavMesh")]
	public bool rebuildNavmesh;
	/// <summary>
	/// Set by Build; most properties and methods below read it, so they may only be used after
	/// Build has run.
	/// </summary>
	protected RoomConfig conf;

	protected Transform _transform;

	/// <summary>
	/// These container properties are filled by GenerateContainers through CreateRoomContainer;
	/// build steps and spawners parent their instances under them.
	/// </summary>
	public Transform FloorContainer { get; protected set; }
	public Transform ColliderContainer { get; protected set; }

	public Transform WallsContainer { get; protected set; }
	public Transform BasementContainer { get; protected set; }

	public Transform RoomPropsContainer { get; protected set; }
	public Transform EnemiesContainer { get; protected set; }
	public Transform ObjectsContainer { get; protected set; }
	public Transform PcContainer { get; protected set; }

	public Transform FloorMeshContainer { get; protected set; }
	public Transform NavMeshContainer { get; protected set; }
	public ShellContainer ShellContainer { get; protected set; }
	public Transform SurroundingsContainer { get; protected set; }
	public Transform PickableItemsContainer { get; protected set; }
	public Transform StainsContainer { get; protected set; }
	public Transform DoorContainer { get; protected set; }
	public Transform HorizPropsContainer { get; protected set; }
	public Transform HorizObjectsContainer { get; protected set; }
	public Transform LightsContainer { get; protected set; }
	public Transform LiftsContainer { get; protected set; }

	/// <summary>
	/// Set only by PostProcess, and only in play mode, so decoration is added once per room.
	/// </summary>
	public bool IsPostProcessed { get; private set; }
	
	/// <summary>
	/// Loaded lazily from Resources on the first collider tile and reused for all later ones.
	/// </summary>
	protected GameObject _colliderPrefab;

	/// <summary>
	/// Holds only units that pass IsEnemy, added by AddEnemy; it drives IsLiveMonsters,
	/// CheckComplete, GetClosestAliveEnemy and network lookups.
	/// </summary>
	[HideInInspector]
	public List<UnitEnemy> enemyList = new List<UnitEnemy>();
	/// <summary>
	/// NPC-role units; AddEnemy puts them here without subscribing to their death, so they never
	/// affect room completion, but GetEnemyByGuid still finds them.
	/// </summary>
	[HideInInspector]
	public List<UnitEnemy> npcList = new List<UnitEnemy>();

	public RoomConfig config => conf;
	public Door[] Doors => allDoors;
	/// <summary>
	/// Created at the very end of the build, after the NavMesh exists; null before that.
	/// </summary>
	public PickableObjectsMap PickableMap { get; private set; }

	/// <summary>
	/// Null until the first AddDoor call, then grows by one entry per door; every reader checks for
	/// null first.
	/// </summary>
	protected Door[] allDoors;
	/// <summary>
	/// Filled and shuffled by PostProcess; AddSpriteOnFloor removes each tile it decorates, so a
	/// tile gets at most one floor sprite per run.
	/// </summary>
	private List<RoomTile> _shuffledFloorTiles;
	protected Sprite defaultFloorSprite;

	/// <summary>
	/// Axis-aligned bounding rect of conf.floorVerts in room tile coordinates, set by
	/// RecreateEmptyTileMap.
	/// </summary>
	private Rect _roomRect;
	/// <summary>
	/// The same rect converted by AngleHelper.RectToIso with the config's rotations; Center and the
	/// camera bounds use this one.
	/// </summary>
	private Rect _isoRect;

	public string Name => name;
	public string RoomName => conf.roomName;
	/// <summary>
	/// Set by Build; JumpToRoom treats it as 1-based, and IsSame and the network calls identify the
	/// room by it.
	/// </summary>
	public int Number { get; private set; }
	public RoomType RoomType => conf.type;

	public bool IsVisited { get; set; }

	/// <summary>
	/// Evaluated live on every read: the room counts as complete only when no IBlockerDoor child
	/// reports blocked and no listed enemy is alive.
	/// </summary>
	public bool IsComplete => !IsBlockedDoorInRoom && !IsLiveMonsters;
	/// <summary>
	/// Searches active children on every read and returns true at the first blocked blocker; with
	/// no blockers it returns false.
	/// </summary>
	protected bool IsBlockedDoorInRoom {
		get {
			bool res = false;
			IBlockerDoor[] blockers = GetComponentsInChildren<IBlockerDoor>();
			if (blockers != null && blockers.Length > 0) {
				foreach (IBlockerDoor blocker in blockers) {
					if (blocker.isBlocked) {
						return true;
					}
				}
			}
			return res;
		}
	}

	public float WallHeight => conf.wallHeight;

	public float BackgroundHeight => 0;

	/// <summary>
	/// An empty enemy list gives false, so a room without registered enemies counts as free of
	/// monsters.
	/// </summary>
	public bool IsLiveMonsters => enemyList.Exists(x => !x.isDead);

	/// <summary>
	/// Replaced by a new RoomMap each time RecreateEmptyTileMap runs, which drops all tile content
	/// of an earlier build.
	/// </summary>
	public RoomMap map;
	public Rect MinRect => _roomRect;
	public Rect IsoRect => _isoRect;

	/// <summary>
	/// Centre in room tile coordinates, unlike Center, which is in world space and uses the iso
	/// rect.
	/// </summary>
	public Vector2 LocalCenter => _roomRect.center;

	protected NavMeshSurface _navMeshSurface;
	/// <summary>
	/// Fetched lazily from NavMeshContainer, where GenerateContainers adds the component, so it is
	/// only valid after GenerateContainers.
	/// </summary>
	protected NavMeshSurface NavMeshSurface {
		get {
			if (_navMeshSurface == null) {
				_navMeshSurface = NavMeshContainer.GetComponent<NavMeshSurface>();
			}
			return _navMeshSurface;
		}
	}

	/// <summary>
	/// Before the visit the config flag decides; afterwards the real enemy list is checked for
	/// MiniBoss or BigBoss roles, and dead bosses still count because isDead is not tested.
	/// </summary>
	public bool IsBoss {
		get {
			if (IsVisited) {
				return enemyList.Exists(x => x.monsterRole == EnemyRole.MiniBoss || x.monsterRole == EnemyRole.BigBoss);
			} else {
				return config.IsBoss;
			}
		}
	}

	/// <summary>
	/// Gives Vector2.zero when the config sets no portal coordinate, so a caller cannot tell that
	/// case from a portal that really sits at the origin.
	/// </summary>
	public Vector2 PortalCoordWC {
		get {
			if (conf.setPortalCoord) {
				return conf.portalCoord;
			}
			return Vector2.zero;
		}
	}

	/// <summary>
	/// Same split as IsBoss: the config flag until the first visit, then whether any listed enemy
	/// is alive.
	/// </summary>
	public bool IsEnemies {
		get {
			if (IsVisited) {
				return IsLiveMonsters;
			} else {
				return config.IsEnemies;
			}
		}
	}

	public Transform LocationTransform => transform;
	public LocationType LocationType => LocationType.Room;
	/// <summary>
	/// World position plus the iso rect centre; for example GlobalPos (10, 5) and an iso centre of
	/// (3, 2) give (13, 7).
	/// </summary>
	public Vector2 Center => GlobalPos + _isoRect.center;
	public Vector2 GlobalPos => transform.position;
	public FloorType FloorType { get; protected set; }
	public FloorTileSettings FloorTileSettings { get; protected set; }
	public bool AdjustCamera => true;

	/// <summary>
	/// Offsets the config's start coordinate from ZonePos, the position passed to Build, not from
	/// the transform position.
	/// </summary>
	public Vector2 PlayerIniPos => ZonePos + conf.playerIniCoord;
	public Vector2 ZonePos { get; protected set; }
	public Vector2 ZoneIsoPos { get; protected set; }
	/// <summary>
	/// Cached on first read and includes inactive children; RoomItems added after that first read
	/// are not in the array.
	/// </summary>
	public RoomItem[] AllItems {
		get {
			if (_allItems == null) {
				_allItems = GetComponentsInChildren<RoomItem>(true);
			}
			return _allItems;
		}
	}
	/// <summary>
	/// Resources.FindObjectsOfTypeAll also returns inactive objects, and the first light of Global
	/// type is cached; if none is found, the field stays null and every later read searches again.
	/// </summary>
	protected UnityEngine.Experimental.Rendering.Universal.Light2D GlobalLight2D {
		get {
			if (globalLight2D == null) {
				foreach (var myLight2D in UnityEngine.Resources.FindObjectsOfTypeAll<UnityEngine.Experimental.Rendering.Universal.Light2D>()) {
					if (myLight2D.lightType == Light2D.LightType.Global) {
						globalLight2D = myLight2D;
						break;
					}
				}
			}
			return globalLight2D;
		}
	}
	/// <summary>
	/// Public, so an assignment in the inspector skips the global search in GlobalLight2D.
	/// </summary>
	public UnityEngine.Experimental.Rendering.Universal.Light2D globalLight2D;
	
	/// <summary>
	/// Null when no ZoneManager exists; SetAmbientLightFromConfig then skips the contrast step.
	/// </summary>
	protected UnityEngine.Rendering.Universal.ColorAdjustments ColorSettings {
		get { return ZoneManager.Instance ? ZoneManager.Instance.colorEffects : null; }
	}

	public bool HasPlayer {
		get { return hasPlayer; }
		// In multiplayer, clearing the flag resets the timer and the gate, so after the next entry
		// Update again waits RoomCheckUpDelay before CheckComplete may act.
		set {
			if (ZoneManager.IsMultiplayer && value == false) {
				roomCheckUpTimer = 0;
				canCheckRoom = false;
			}
			hasPlayer = value;
		}
	}
	
	/// <summary>
	/// Config events run first, then OnPlayerInRoom; when conf is not set, only the C# event fires.
	/// </summary>
	public void RunOnRoomEnterEvents () {
		if (conf) {
			foreach (var gamePlayEvent in conf.onRoomEnterEvents) {
				gamePlayEvent.Run();
			}
		}
		OnPlayerInRoom?.Invoke();
	}
	
	/// <summary>
	/// Cached on first read from active children only; objects activated later are not locked or
	/// unlocked.
	/// </summary>
	protected ISpellLock[] SpellLockedObjects {
		get {
			if (spellLockedObjs == null) {
				spellLockedObjs = GetComponentsInChildren<ISpellLock>();
			}
			return spellLockedObjs;
		}
	}

	/// <summary>
	/// Several batch names are also used as container names by GenerateContainers (Floor, Basement,
	/// Objects), so renaming one renames the matching child object too.
	/// </summary>
	protected const string BuildFloorBatchName = "Floor";

	protected const string BuildFloorFrameBatchName = "FloorFrame";

	private const string BuildObjectsBatchName = "Objects";

	private const string BuildCollidersBatchName = "Colliders";

	private const string BuildBackWallsBatchName = "BackWalls";

	private const string BuildFrontWallsBatchName = "FrontWalls";

	private const string BuildBasementBatchName = "Basement";

	/// <summary>
	/// Per-frame instantiation counts handed to Instantiator.AddBatch; AddRoomObjects is called
	/// with its own count of 10.
	/// </summary>
	protected const int NumFloorTilesToInstantiateInFrame = 150;

	private const int NumCollidersToInstantiateInFrame = 150;

	private const int NumWallTilesToInstantiateInFrame = 150;
	
	private const float RoomCheckUpDelay = 0.25f;
	/// <summary>
	/// Time since the player entered, counted only in multiplayer until canCheckRoom opens.
	/// </summary>
	private float roomCheckUpTimer;
	/// <summary>
	/// Multiplayer gate for CheckComplete: Update opens it once the delay has passed, and the
	/// HasPlayer setter closes it again when the player leaves.
	/// </summary>
	private bool canCheckRoom = false;
	/// <summary>
	/// True from the start of Build until its last step, just before onFinishBuild runs.
	/// </summary>
	protected bool isBuilding = true;

	/// <summary>
	/// Created anew on every Build and also given to the config, so the config's random picks and
	/// this room's shuffles, door shifts and spawns all draw from one sequence; changing the order
	/// of calls changes the results.
	/// </summary>
	protected ThreadRandom random;
	private RoomItem[] _allItems;

	/// <summary>
	/// Hold the light values captured by TempOverrideAmbientLight for ResetAmbientLightOverride.
	/// </summary>
	private Color savedAmbientLight;
	private float savedAmbientIntensity;

	private bool hasPlayer = false;
	private ISpellLock[] spellLockedObjs;

	/// <summary>
	/// Only in multiplayer, while a player is present and network events are on, the timer adds
	/// frame time; at 60 fps the 0.25 s delay passes after about 15 frames, and then CheckComplete
	/// runs once with the gate open.
	/// </summary>
	private void Update() {
		if (ZoneManager.IsMultiplayer && !canCheckRoom && HasPlayer && PUN2Controller.Instance.eventsOn) {
			roomCheckUpTimer += Time.deltaTime;
			if (roomCheckUpTimer >= RoomCheckUpDelay) {
				canCheckRoom = true;
				CheckComplete();
			}
		}
	}

	/// <summary>
	/// Build order matters: the containers and the map must exist before any step runs, and the
	/// sequenced steps rely on map content marked by the earlier ones (walls, for example, are
	/// found around the floor already placed).
	/// </summary>
	public void Build(RoomConfig roomConfig, Vector2 zonePos, int number, Action onFinishBuild) {
		if (roomConfig == null) {
			Debug.LogError("Room config is null");
		}
		
		random = new ThreadRandom();
		// Passing the generator to the config makes prefab and sprite picks reproducible together
		// with the room's own random calls.
		roomConfig.SetThreadRandom(random);
		
		ZonePos = zonePos;
		// ZoneIsoPos is the zone position run through the config's iso conversion.
		ZoneIsoPos = roomConfig.iPos(zonePos);
		_transform = transform;
		isBuilding = true;
		conf = roomConfig;
		Number = number;

		// GenerateContainers must run before SetObjectContainersActive and before any batch, since
		// they read the container properties.
		GenerateContainers();
		// Sets _roomRect, _isoRect and a fresh map; every later step uses them.
		RecreateEmptyTileMap();
		ChooseDefaultFloorSprite();
		SetFloorType();
		
		SetObjectContainersActive(false); // Не показываем объекты в комнате, пока не будет построен весь уровень через ZoneManager.OnZoneGenerated. Иначе начинать генерацию объектов комнаты по представлению игрока нельзя.

		// Label position is the zone position plus the config's label offset.
		labelPos = zonePos + config.labelPos;

		// Each step is given a completion callback, which the step methods here either pass to
		// Instantiator.StartBatch or call at once when their feature is off.
		new CodeSequencer(
			BuildFloor,
			BuildFloorFrame,
			BuildColliders,
			BuildBackWalls,
			BuildFrontWalls,
			BuildBasement,
			(onFinish) => {AddRoomObjects(conf.roomProps, RoomPropsContainer, 10, onFinish);},
			(onFinish) => {AddRoomObjects(conf.objects, ObjectsContainer, 10, onFinish);},
			(onFinish) => {
				// The enemy batch is started first, and the hidden containers are enabled again
				// within the same step.
				AddRoomObjects(conf.enemies, EnemiesContainer, 10, onFinish);
				SetObjectContainersActive(true);
			},
			(onFinish) => {
				// Runs AfterInstantiateUpdate on every active IUpdateAfterInstantiate in the room,
				// now that all batches have been queued.
				UpdateObjectsAfterInstantiate();
				
				// The floor collider step also puts FloorMeshContainer on the FloorCollider layer,
				// which the NavMeshSurface mask includes, so it must come before BuildNavMesh.
				BuildFloorCollider();
				BuildFloorMesh(conf.floorVerts);
				BuildNavMesh();
				// The pickable map is built from the finished room, after the NavMesh.
				PickableMap = new PickableObjectsMap(this);
				UpdateObjsWithPredictableRandom();

				isBuilding = false;
				// The caller's callback runs before the sequencer's own completion callback.
				onFinishBuild();
				onFinish();
			}
		);
	}

	/// <summary>
	/// Toggles only props, objects and walls; floor, basement, enemies and the other containers
	/// stay as they are.
	/// </summary>
	private void SetObjectContainersActive(bool active) {
		RoomPropsContainer.gameObject.SetActive(active);
		ObjectsContainer.gameObject.SetActive(active);
		WallsContainer.gameObject.SetActive(active);
	}

	// SecretRoom использует без NavMesh
	public void BuildFloorMesh(Vector2[] vertices2D) {
		// Does nothing if the container already has a MeshRenderer, so a second call neither
		// builds a second mesh nor rotates again.
		GameObject meshFloorGo = FloorMeshContainer.gameObject;
		if (meshFloorGo.GetComponent<MeshRenderer>() != null) {
			return;
		}
		// Triangulates the floor polygon into a flat mesh in the XY plane, with one vertex per
		// polygon point.
		Triangulator tr = new Triangulator(vertices2D);
		int[] triangles = tr.Triangulate();
		Mesh msh = new Mesh();
		msh.vertices = LineHelper.Vector2toVector3(vertices2D);
		msh.triangles = triangles;
		msh.RecalculateNormals();
		msh.RecalculateBounds();
		meshFloorGo.SetActive(true);
		var meshRenderer = meshFloorGo.AddComponent<MeshRenderer>();
		var meshFilter = meshFloorGo.AddComponent<MeshFilter>();
		meshFilter.mesh = msh;
		// A new Sprites/Default material is made for each call and then made fully transparent by
		// the next line.
		meshRenderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
		meshRenderer.sharedMaterial.color = new Color(0f, 0f, 0f, 0f);// Set alpha to zero so that the mesh shaped floor collider is behind the floor map. It is only for RaycastHit2D
		meshRenderer.receiveShadows = false;
		meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		// Puts the mesh at the NavMesh container's position on the floor and applies the room's X
		// and Z rotation in world space.
		FloorMeshContainer.transform.position = NavMeshContainer.transform.position.OnFloor();
		FloorMeshContainer.transform.Rotate(new Vector3(conf.xRot, 0, conf.zRot), Space.World);
	}

	/// <summary>
	/// Adds a box covering the room rect plus 5 units on each side and 1 unit deep; a 20 by 12 rect
	/// at the origin gives centre (10, 6, 0.5) and size (30, 22, 1).
	/// </summary>
	protected void BuildFloorCollider() {
		var floorCol = FloorMeshContainer.gameObject.AddComponent<BoxCollider>();
		floorCol.center = new Vector3(_roomRect.center.x, _roomRect.center.y, 0.5f);
		floorCol.size = new Vector3(_roomRect.size.x + 10, _roomRect.size.y + 10, 1);
		FloorMeshContainer.gameObject.layer = LayerMask.NameToLayer("FloorCollider");
	}

	/// <summary>
	/// Rotates the container by the room's rotations, then sets the collection volume: the rect's X
	/// and Y go on the volume's X and Z, with a height of 2.
	/// </summary>
	public void BuildNavMesh() {
		NavMeshContainer.transform.Rotate(new Vector3(conf.xRot, 0, conf.zRot), Space.World);
		NavMeshSurface.center = new Vector3(_roomRect.center.x, 0, _roomRect.center.y);
		NavMeshSurface.size = new Vector3(_roomRect.size.x, 2f, _roomRect.size.y);
		NavMeshSurface.BuildNavMesh();
	}

	/// <summary>
	/// Updates the existing navMeshData asynchronously, so BuildNavMesh must have run first; the
	/// callback runs when the operation completes.
	/// </summary>
	public void RebuildNavMesh(Action onNavmeshBuilt = null) {
		NavMeshSurface.UpdateNavMesh(NavMeshSurface.navMeshData).completed += asyncOperation => {
			onNavmeshBuilt?.Invoke();
		};
	}

	/// <summary>
	/// Skipped, with the callback invoked at once, when the config disables the frame.
	/// </summary>
	protected void BuildColliders(Action onFinish = null) {
		if (conf.buildFrame == false) {
			if (onFinish != null) {
				onFinish();
			}
			return;
		}
		// Marks collider content in the map before the scan reads it.
		map.FindColliders(false);
		Instantiator.Instance.AddBatch(BuildCollidersBatchName, NumCollidersToInstantiateInFrame);
		// Scans one tile beyond the floor on the low sides and up to xMax and yMax inclusive; with
		// xMin 0 and xMax 10, x runs from -1 to 10.
		for (int x = map.xMin - 1; x <= map.xMax; x++) {
			for (int y = map.yMin - 1; y <= map.yMax; y++) {
				RoomTile tile = map.GetTile(x, y);
				if (tile != null) {
					TileContent tc = tile.GetContentOfType(TileContentType.Collider);
					if (tc != null) {
						InstantiateColliderTile(x, y, tc);
					}
				}
			}
		}
		Instantiator.Instance.StartBatch(BuildCollidersBatchName, onFinish);
	}

	/// <summary>
	/// Places each collider at the tile centre, (x + 0.5, y + 0.5) through conf.iPos, and links the
	/// new object back to its TileContent.
	/// </summary>
	protected virtual void InstantiateColliderTile(int x, int y, TileContent tc) {
		if (_colliderPrefab == null) {
			_colliderPrefab = Resources.Load<GameObject>("RoomEditor/WallCollider");
		}
		Instantiator.Instance.AddToBatch(BuildCollidersBatchName, new InstantiateProps { prefab = _colliderPrefab, parent = ColliderContainer, roomGlobalPos = GlobalPos, position = conf.iPos(x + 0.5f, y + 0.5f), isLocalPosition = true,
			onInstantiate = go => {
				tc.gameObject = go;
			}
		});
	}

	/// <summary>
	/// Walks from the top corner down to min minus the map margin in steps of the config's width
	/// ratio, skipping the corner tile (xMax, yMax) itself.
	/// </summary>
	protected void BuildBackWalls(Action onFinish = null) {
		if (conf.backWalls == false) {
			if (onFinish != null) {
				onFinish();
			}
			return;
		}

		map.FindBackWalls(conf.basement);
		Instantiator.Instance.AddBatch(BuildBackWallsBatchName, NumWallTilesToInstantiateInFrame);

		// Resets the config's back wall indexes before the random wall picks below.
		conf.ResetBackWallIndexes();
		int step = conf.backWallTileWidthRatio;
		for (int x = map.xMax; x >= map.xMin - map.margin; x -= step) {
			for (int y = map.yMax; y >= map.yMin - map.margin; y -= step) {
				if (x == map.xMax && y == map.yMax) {
					continue;
				}
				TileContent tc = map.GetTile(x, y).GetContentOfType(TileContentType.BackWall);
				if (tc != null) {
					// Integer division gives the number of stacked rows; wallHeight 6 with row
					// height 2 gives 3 rows shifted by 0, 2 and 4 on both axes, while wallHeight 5
					// gives only 2.
					int numOfRows = conf.wallHeight / conf.BackWallRowHeight;
					for (int currentRow = 0; currentRow < numOfRows; currentRow++) {
						int moveOnXY = currentRow * conf.BackWallRowHeight;
						InstantiateBackWallTile(x + moveOnXY, y + moveOnXY, tc.borderOrientation == RoomBorderOrientation.Left, currentRow);
					}
				}
			}
		}

		Instantiator.Instance.StartBatch(BuildBackWallsBatchName, onFinish);
	}

	/// <summary>
	/// A null prefab from the config means no tile; otherwise the row number becomes the sorting
	/// order, so higher rows draw above lower ones, and the map records the wall.
	/// </summary>
	protected virtual void InstantiateBackWallTile(int x, int y, bool left, int row = 0) {
		GameObject wall = left ? conf.GetRandomLeftBackWall(row) : conf.GetRandomRightBackWall(row);
		if (wall == null) {
			return;
		}

		Instantiator.Instance.AddToBatch(BuildBackWallsBatchName, new InstantiateProps { prefab = wall, parent = WallsContainer, position = conf.iPos(x, y), isLocalPosition = true, roomGlobalPos = GlobalPos, tag = "Wall", layer = "Wall",
			onInstantiate = go => {
				map.SetBackWall(x, y, go);
				SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
				if (spriteRenderer != null) {
					spriteRenderer.sortingOrder = row;
				}
			}
		});
	}

	protected void BuildFrontWalls(Action onFinish = null) {
		// The map is marked before the flag is checked, so front wall content exists in the map
		// even when no wall prefabs are placed.
		map.FindFrontWalls(conf.basement);
		if (conf.frontWalls == false) {
			if (onFinish != null) {
				onFinish();
			}
			return;
		}

		Instantiator.Instance.AddBatch(BuildFrontWallsBatchName, NumWallTilesToInstantiateInFrame);
		// The first pass handles Upper and Lower walls, which run along Y inside each column; the
		// second pass handles Right and Left walls, which run along X inside each row.
		for (int i = 0; i < 2; i++) {
			RoomBorderOrientation ro;
			ro = i == 0 ? RoomBorderOrientation.Upper : RoomBorderOrientation.Lower;
			GameObject frWall = conf.FrontWall(ro);
			if (frWall == null) {
				continue;
			}
			// The step is the number of tiles one front wall prefab spans along its run.
			int step = conf.FrontWallWidthRatio(ro);
			Vector2Int oldPos = new Vector2Int();
			// Бежим по X
			bool forceSingleTile = false;
			for (int x = map.xMin - 1; x <= map.xMax; x++) {
				for (int y = map.yMin - 1; y <= map.yMax; y++) {
					RoomTile tile = map.GetTile(x, y);
					if (tile == null) {
						continue;
					}
					TileContent[] tcs4All = tile.GetAllContentOfType(TileContentType.FrontWall);
					if (tcs4All == null) {
						continue;
					}
					for (int j = 0; j < tcs4All.Length; j++) {
						TileContent tc = tcs4All[j];
						if (tc.borderOrientation != ro) {
							continue;
						}
						// A tile is placed on a new column, after a forced single tile, or every
						// step tiles. With step 3 and a run from y 0 to 7, tiles go at 0 and 3; at
						// 6 the look-ahead finds no wall at 8, so one tile is placed and y jumps
						// past the end.
						if (forceSingleTile || x != oldPos.x || (y - oldPos.y) % step <= 0) {
							oldPos = new Vector2Int(x, y);
							forceSingleTile = false;
							int delta = 0;
							// Looks ahead up to step tiles; the first gap or change of orientation
							// forces a single tile and records how far to skip.
							for (int dy = 1; dy <= step; dy++) { // проверяем следующие тайлы в длину блока
								TileContent ntc = map.GetTile(x, y + dy).GetContentOfType(TileContentType.FrontWall);
								if (ntc == null || ntc.borderOrientation != tc.borderOrientation) {
									// следующий тайл не блоковый, вставляем только одно целое окно
									forceSingleTile = true;
									delta = dy;
									break;
								}
							}
							frWall = conf.FrontWall(tc.borderOrientation);
							InstantiateFrontWallTile(x, y, frWall, tc);
							// Skips the tiles the look-ahead already checked; the loop's own
							// increment then moves one further.
							y += delta;
						}
					}
				}
			}
		}

		for (int i = 0; i < 2; i++) {
			RoomBorderOrientation ro;
			ro = i == 0 ? RoomBorderOrientation.Right : RoomBorderOrientation.Left;
			GameObject frWall = conf.FrontWall(ro);
			if (frWall == null) {
				continue;
			}
			int step = conf.FrontWallWidthRatio(ro);
			Vector2Int oldPos = new Vector2Int();
			// Бежим по Y
			bool forceSingleTile = false;
			// Rows are scanned from top to bottom and x runs to xMax inclusive, mirroring the
			// first pass.
			for (int y = map.yMax; y >= map.yMin - 1; y--) {
				for (int x = map.xMin - 1; x < map.xMax + 1; x++) {
					RoomTile tile = map.GetTile(x, y);
					if (tile == null) {
						continue;
					}
					TileContent[] tcs4All = tile.GetAllContentOfType(TileContentType.FrontWall);
					if (tcs4All == null) {
						continue;
					}
					for (int j = 0; j < tcs4All.Length; j++) {
						TileContent tc = tcs4All[j];
						if (tc.borderOrientation != ro) {
							continue;
						}
						// Same rule as the first pass with the axes swapped: a tile is placed on a
						// new row, after a forced single tile, or every step tiles along X.
						if (forceSingleTile || y != oldPos.y || (x - oldPos.x) % step <= 0) {
							oldPos = new Vector2Int(x, y);
							forceSingleTile = false;
							int delta = 0;
							for (int dx = 1; dx <= step; dx++) { // проверяем тайлы впереди в ширину блока
								TileContent ntc = map.GetTile(x + dx, y).GetContentOfType(TileContentType.FrontWall);
								if (ntc == null || ntc.borderOrientation != tc.borderOrientation) {
									// Следующий тайл не одинаковый, вставляем только одно целое окно
									forceSingleTile = true;
									delta = dx;
									break;
								}
							}
							frWall = conf.FrontWall(tc.borderOrientation);
							InstantiateFrontWallTile(x, y, frWall, tc);

							// Skips ahead along X by the look-ahead distance, as the first pass
							// does along Y.
							x += delta;
						}
					}
				}
			}
		}
		Instantiator.Instance.StartBatch(BuildFrontWallsBatchName, onFinish);
	}

	/// <summary>
	/// Queues the front wall prefab at the tile's iso position and links the instance to its
	/// TileContent.
	/// </summary>
	protected virtual void InstantiateFrontWallTile(int x, int y, GameObject prefab, TileContent tc, float width = 0) {
		Instantiator.Instance.AddToBatch(BuildFrontWallsBatchName, new InstantiateProps { prefab = prefab, parent = WallsContainer, position = conf.iPos(x, y), isLocalPosition = true, roomGlobalPos = GlobalPos, tag = "Wall", layer = "Wall",
			onInstantiate = (go) => {
				tc.gameObject = go;
			}
		});
	}

	/// <summary>
	/// Skipped when the config has no basement; otherwise it runs four scans over Basement content
	/// and queues the tiles into one batch.
	/// </summary>
	protected void BuildBasement(Action onFinish = null) {
		if (conf.basement == false) {
			if (onFinish != null) {
				onFinish();
			}
			return;
		}
		Instantiator.Instance.AddBatch(BuildBasementBatchName, NumWallTilesToInstantiateInFrame);
		int step = conf.basementTileWidthRatio;
		Vector2Int oldPoss = new Vector2Int();
		// Used only when the style allows auto-resize: a run cut short after ny tiles gets width
		// ny times this depth, so ny 2 gives 1.416.
		float basementTileDepth = 0.708f;
		bool forceSingleTile = false;

		// Upper
		for (int x = map.xMin - 1; x < map.xMax + 1; x++) {
			for (int y = map.yMax; y >= map.yMin - 1; y--) {
				RoomTile tile = map.GetTile(x, y);
				if (tile == null) {
					continue;
				}
				TileContent[] tcs4All = tile.GetAllContentOfType(TileContentType.Basement);
				if (tcs4All == null) {
					continue;
				}
				for (int j = 0; j < tcs4All.Length; j++) {
					TileContent tc = tcs4All[j];
					if (tc.borderOrientation != RoomBorderOrientation.Left) {
						continue;
					}
					// Y is walked downward here, so the distance is oldPoss.y minus y; a tile goes
					// at the first tile in a column, after a forced single tile, or every step
					// tiles.
					if (forceSingleTile || x != oldPoss.x || (oldPoss.y - y) % step <= 0) {
						oldPoss = new Vector2Int(x, y);
						float width = 0;
						forceSingleTile = false;
						int nextTileNumber = 0; // номер тайла на который сдвигаемся
						for (int ny = 1; ny <= step; ny++) { // проверяем следующие тайлы в длину блока
							TileContent ntc = map.GetTile(x, y - ny).GetContentOfType(TileContentType.Basement);
							if (ntc == null || ntc.borderOrientation != tc.borderOrientation) {
								// следующий тайл не блоковый, вставляем только одно целое окно
								forceSingleTile = true;
								if (conf.roomStyle.allowAutoResize) {
									width = ny * basementTileDepth;
								}
								nextTileNumber = ny;
								break;
							}
						}
						// In this scan the tile is placed one row above the scanned tile, unlike
						// in the Lower scan.
						InstantiateBasementTile(x, y + 1, tc, width);
						y -= nextTileNumber;
					}
				}
			}
		}

		// Lower
		forceSingleTile = false;
		oldPoss = new Vector2Int();
		// Takes Lower-oriented content row by row, walking up X, with the same look-ahead and
		// width rule.
		for (int y = map.yMax; y >= map.yMin - 1; y--) {
			for (int x = map.xMin - 1; x < map.xMax + 1; x++) {
				RoomTile tile = map.GetTile(x, y);
				if (tile == null) {
					continue;
				}
				TileContent[] tcs4All = tile.GetAllContentOfType(TileContentType.Basement);
				if (tcs4All == null) {
					continue;
				}
				for (int j = 0; j < tcs4All.Length; j++) {
					TileContent tc = tcs4All[j];
					if (tc.borderOrientation != RoomBorderOrientation.Lower) {
						continue;
					}
					if (forceSingleTile || y != oldPoss.y || (x - oldPoss.x) % step <= 0) {
						oldPoss = new Vector2Int(x, y);
						float width = 0;
						forceSingleTile = false;
						int nextTileNumber = 0; // номер тайла на который сдвигаемся
						for (int nx = 1; nx <= step; nx++) { // проверяем тайлы впереди в ширину блока
							TileContent ntc = map.GetTile(x + nx, y).GetContentOfType(TileContentType.Basement);
							if (ntc == null || ntc.borderOrientation != tc.borderOrientation) {
								// Следующий тайл не одинаковый, вставляем только одно целое окно
								forceSingleTile = true;
								if (conf.roomStyle.allowAutoResize) {
									width = nx * basementTileDepth;
								}
								nextTileNumber = nx;
								break;
							}
						}
						InstantiateBasementTile(x, y, tc, width);
						x += nextTileNumber;
					}
				}
			}
		}
		
		// Left
		for (int x = map.xMax - step; x >= map.xMin - map.margin; x -= step) {
			int y = map.yMax;
			RoomTile tile = map.GetTile(x, y);
			if (tile == null) {
				continue;
			}
			TileContent tc = tile.GetContentOfType(TileContentType.Basement);
			if (tc != null) {
				InstantiateBasementTile(x, y, tc, 0);
			}
		}
		
		// Right
		for (int y = map.yMax; y > map.yMin - map.margin; y -= step) {
			int x = map.xMax;
			RoomTile tile = map.GetTile(x, y);
			if (tile == null) {
				continue;
			}
			TileContent[] tcs4All = tile.GetAllContentOfType(TileContentType.Basement);
			if (tcs4All == null) {
				continue;
			}
			foreach (var tc in tcs4All) {
				if (tc.borderOrientation == RoomBorderOrientation.Right) {
					InstantiateBasementTile(x, y, tc, 0);
				}
			}
		}

		Instantiator.Instance.StartBatch(BuildBasementBatchName, onFinish);
	}

	/// <summary>
	/// The prefab is chosen by orientation; a positive width stretches every child SpriteRenderer
	/// to width + 0.001 and keeps its height, so 1.416 becomes 1.417.
	/// </summary>
	protected virtual void InstantiateBasementTile(int x, int y, TileContent tc, float width) {
		Instantiator.Instance.AddToBatch(BuildBasementBatchName, new InstantiateProps { prefab = conf.Basement(tc.borderOrientation), parent = BasementContainer, position = conf.iPos(x, y), isLocalPosition = true, roomGlobalPos = GlobalPos,
			onInstantiate = (go) => {
				tc.gameObject = go;
				if (width > 0) {
					SpriteRenderer[] children = go.GetComponentsInChildren<SpriteRenderer>();
					foreach (SpriteRenderer child in children) {
						child.size = new Vector2(width + 0.001f, child.size.y);
					}
				}
			}
		});
	}

	/// <summary>
	/// A null list finishes at once; entries without a prefab are warned about and skipped, and the
	/// rest are queued with their config position, scale and rotation.
	/// </summary>
	protected void AddRoomObjects(RoomObject[] list, Transform container, int objsToProcessInFrame, Action onFinish) {
		if (list == null) {
			onFinish();
			return;
		}
		Instantiator.Instance.AddBatch(BuildObjectsBatchName, objsToProcessInFrame);

		foreach (RoomObject r in list) {
			if (r.prefab == null) {
				Debug.LogWarning("Prefab '" + r.GetPrefabName() + "' used in " + conf.roomName + " is null. Please, update the room configuration");
				continue;
			}

			RandomItem ri;
			// A RandomItem prefab is swapped for one of its random choices before the instance is
			// queued.
			if (r.prefab.TryGetComponent(out ri)) {
				r.prefab = ri.GetRandomPrefab();
			}

			Instantiator.Instance.AddToBatch(BuildObjectsBatchName, new InstantiateProps { prefab = r.prefab, parent = container, position = conf.iPos(r.pos), roomGlobalPos = GlobalPos, isLocalPosition = true, scale = new Vector3(r.localScale.x, r.localScale.y, 1), rotation = Quaternion.Euler(r.localRotation),
				onInstantiate = go => {
					// When instantiated, the object gets its GUID label, and objects flagged
					// addToMap are registered at their floored config coordinate.
					AddGuidLabel(go, r.guid, r.addToMap);
					if (r.addToMap) {
						map.SetCustomObj(GetApproxRoomObjCoord(r.pos), go);
					}
				}
			});
		}

		Instantiator.Instance.StartBatch(BuildObjectsBatchName, onFinish);
	}
	
	/// <summary>
	/// FindFloor marks floor tiles from the polygon; a ratio below 1 is raised to 1 in the config
	/// itself, and one tile prefab covers each ratio-by-ratio block, so xMin 0, xMax 10 and ratio 2
	/// give x = 0, 2, 4, 6, 8.
	/// </summary>
	protected void BuildFloor(Action onFinish = null) {
		map.FindFloor(conf.floorVerts);
		Instantiator.Instance.AddBatch(BuildFloorBatchName, NumFloorTilesToInstantiateInFrame);
		if (conf.floorTileRatio < 1) {
			conf.floorTileRatio = 1;
		}
		
		for (int x = map.xMin; x < map.xMax; x += conf.floorTileRatio) {
			for (int y = map.yMin; y < map.yMax; y += conf.floorTileRatio) {
				RoomTile tile = map.GetTile(x, y);
				if (tile == null) {
					continue;
				}
				TileContent tc = tile.GetContentOfType(TileContentType.Floor);
				if (tc != null) {
					InstantiateFloorTile(x, y, tc);
				}
			}
		}
		
		Instantiator.Instance.StartBatch(BuildFloorBatchName, onFinish);
	}

	/// <summary>
	/// Needs the frame flag and at least one frame sprite in the style; otherwise the callback runs
	/// at once.
	/// </summary>
	protected void BuildFloorFrame(Action onFinish = null) {
		if (conf.floorFrame == false || conf.roomStyle.floorFrameSprites == null || conf.roomStyle.floorFrameSprites.Length == 0) {
			if (onFinish != null) {
				onFinish();
			}
			return;
		}

		map.FindFloorFrame();
		Instantiator.Instance.AddBatch(BuildFloorFrameBatchName, NumFloorTilesToInstantiateInFrame);
		for (int x = map.xMin; x < map.xMax; x++) {
			for (int y = map.yMin; y < map.yMax; y++) {
				RoomTile tile = map.GetTile(x, y);
				if (tile == null) {
					continue;
				}
				TileContent tc = tile.GetContentOfType(TileContentType.FloorBorder);
				if (tc == null) {
					continue;
				}
				// Corners are placed in the first pass; upper and right corners shift back by
				// ratio - 1 so they line up with the floor blocks, so with ratio 3 an UpperRight
				// corner at (9, 9) goes to (7, 7).
				switch (tc.borderOrientation) {
					case RoomBorderOrientation.LowerLeft:
						InstantiateFloorFrameTile(x, y, tc);
						break;
					case RoomBorderOrientation.UpperLeft:
						InstantiateFloorFrameTile(x, y - (conf.floorTileRatio - 1), tc);
						break;
					case RoomBorderOrientation.LowerRight:
						InstantiateFloorFrameTile(x - (conf.floorTileRatio - 1), y, tc);
						break;
					case RoomBorderOrientation.UpperRight:
						InstantiateFloorFrameTile(x - (conf.floorTileRatio - 1), y - (conf.floorTileRatio - 1), tc);
						break;
				}
			}
		}
		// Left and Right edges step Y by the floor ratio, so one frame tile matches one floor
		// block; Right edges shift left by ratio - 1.
		for (int x = map.xMin; x < map.xMax; x++) { // фрейм вдоль Y
			for (int y = map.yMin; y < map.yMax; y += conf.floorTileRatio) {
				RoomTile tile = map.GetTile(x, y);
				if (tile == null) {
					continue;
				}
				TileContent tc = tile.GetContentOfType(TileContentType.FloorBorder);
				if (tc == null) {
					continue;
				}
				switch (tc.borderOrientation) {
					case RoomBorderOrientation.Right:
						InstantiateFloorFrameTile(x - (conf.floorTileRatio - 1), y, tc);
						break;
					case RoomBorderOrientation.Left:
						InstantiateFloorFrameTile(x, y, tc);
						break;
				}
			}
		}
		// Upper and Lower edges step X by the ratio; Upper edges shift down by ratio - 1.
		for (int x = map.xMin; x < map.xMax; x += conf.floorTileRatio) { // фрейм вдоль X
			for (int y = map.yMin; y < map.yMax; y++) {
				RoomTile tile = map.GetTile(x, y);
				if (tile == null) {
					continue;
				}
				TileContent tc = tile.GetContentOfType(TileContentType.FloorBorder);
				if (tc == null) {
					continue;
				}
				switch (tc.borderOrientation) {
					case RoomBorderOrientation.Upper:
						InstantiateFloorFrameTile(x, y - (conf.floorTileRatio - 1), tc);
						break;
					case RoomBorderOrientation.Lower:
						InstantiateFloorFrameTile(x, y, tc);
						break;
				}
			}
		}
		
		Instantiator.Instance.StartBatch(BuildFloorFrameBatchName, onFinish);
	}

	/// <summary>
	/// Lets the style pick its floor index using the generator the config received in Build.
	/// </summary>
	protected void ChooseDefaultFloorSprite() {
		conf.roomStyle.RandomizeFloorIndex();
	}

	// Тип пола комнаты (звук шагов) - по спрайтам пола её стиля в настройках тайлов
	protected void SetFloorType() {
		// The first list entry whose sprite is one of the style's floor sprites sets FloorType; if
		// none matches, or the settings or sprites are missing, FloorType keeps its earlier value.
		FloorTileSettings = Resources.Load<FloorTileSettings>("Sounds/FloorTileSettings");
		if (FloorTileSettings == null || conf.roomStyle.floorSprites == null) {
			return;
		}
		foreach (FloorTileMap tileMap in FloorTileSettings.floorTileTypeList) {
			if (Array.IndexOf(conf.roomStyle.floorSprites, tileMap.sprite) >= 0) {
				FloorType = tileMap.type;
				return;
			}
		}
	}

	/// <summary>
	/// containerList is rebuilt on each call, and CreateRoomContainer reuses children that already
	/// exist by name, so a room object that already has containers keeps them.
	/// </summary>
	protected void GenerateContainers() {
		Transform thisT = transform;
		containerList = new List<Transform>();
		FloorContainer = CreateRoomContainer(thisT, BuildFloorBatchName);
		WallsContainer = CreateRoomContainer(thisT, "Walls");
		BasementContainer = CreateRoomContainer(thisT, BuildBasementBatchName);
		ColliderContainer = CreateRoomContainer(thisT, "Collider");
		RoomPropsContainer = CreateRoomContainer(thisT, "Props");
		EnemiesContainer = CreateRoomContainer(thisT, "Enemies");
		ObjectsContainer = CreateRoomContainer(thisT, BuildObjectsBatchName);
		PickableItemsContainer = CreateRoomContainer(thisT, "Pickable Items");
		PcContainer = CreateRoomContainer(thisT, "Player Character");
		FloorMeshContainer = CreateRoomContainer(thisT, "Floor Mesh");
		// The NavMesh container is created with a local rotation of -90 about X, which is why
		// BuildNavMesh puts the rect's Y on the volume's Z axis.
		NavMeshContainer = CreateRoomContainer(thisT, "Nav Mesh", -90);
		DoorContainer = CreateRoomContainer(thisT, "Doors");
		var navMeshSurface = NavMeshContainer.gameObject.AddComponent<NavMeshSurface>();
		// Only these layers feed the NavMesh; BuildFloorCollider puts the floor mesh object on
		// FloorCollider.
		navMeshSurface.layerMask = LayerMask.GetMask("FloorCollider", "Item", "Chest", "Wall");
		// Render meshes are the source geometry, so the transparent floor mesh from BuildFloorMesh
		// counts as walkable ground.
		navMeshSurface.useGeometry = NavMeshCollectGeometry.RenderMeshes;  
		// Collection is limited to the volume whose centre and size BuildNavMesh sets.
		navMeshSurface.collectObjects = CollectObjects.Volume;
		// ShellContainer is a plain object, not a child transform, so it is not in containerList.
		ShellContainer = new ShellContainer();
		SurroundingsContainer = CreateRoomContainer(thisT, "Surroundings");
		StainsContainer = CreateRoomContainer(thisT, "Stains");
	}

	/// <summary>
	/// Transform.Find matches only direct children by name; the rotation is applied only when a new
	/// child is created, not when an existing one is reused.
	/// </summary>
	protected Transform CreateRoomContainer(Transform contParent, string contName, int rotation = 0) {
		Transform result = contParent.Find(contName);
		if (result != null) {
			containerList.Add(result);
			return result;
		}
		GameObject go = new GameObject(contName);
		result = go.transform;
		result.parent = contParent;
		result.localPosition = Vector2.zero;
		if (rotation != 0) {
			result.localRotation = Quaternion.Euler(rotation, 0, 0);
		}
		containerList.Add(result);
		return result;
	}

	/// <summary>
	/// Floors both axes, so (3.7, -0.2) gives tile (3, -1).
	/// </summary>
	public RoomCoord GetApproxRoomObjCoord(Vector3 objCoord) {
		return new RoomCoord(Mathf.FloorToInt(objCoord.x), Mathf.FloorToInt(objCoord.y));
	}
	
	protected List<Transform> containerList;

	/// <summary>
	/// Shares the lazily loaded floor prefab with the frame tiles; a per-tile sprite override from
	/// the config wins over a random floor sprite.
	/// </summary>
	protected virtual void InstantiateFloorTile(int x, int y, TileContent tc) {
		if (floorPrefab == null) {
			floorPrefab = Resources.Load<GameObject>("RoomEditor/FloorTile");
		}
		Instantiator.Instance.AddToBatch(BuildFloorBatchName, new InstantiateProps { prefab = floorPrefab, parent = FloorContainer,  position = conf.iPos(x, y), roomGlobalPos = GlobalPos, isLocalPosition = true, onInstantiate = go => {
			tc.gameObject = go;
			SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
			TileSpriteOverrideData tso = conf.GetFloorSpriteOverride(x, y);
			sr.sprite = tso == null ? conf.RandomFloorSprite : tso.sprite;
		} });
	}

	/// <summary>
	/// The sorting order is 1 or 2 depending on whether the orientation's enum value is even or
	/// odd; a value of 3 gives order 2.
	/// </summary>
	protected virtual void InstantiateFloorFrameTile(int x, int y, TileContent tc) {
		if (floorPrefab == null) {
			floorPrefab = Resources.Load<GameObject>("RoomEditor/FloorTile");
		}
		Instantiator.Instance.AddToBatch(BuildFloorFrameBatchName, new InstantiateProps { prefab = floorPrefab, parent = FloorContainer, position = conf.iPos(x, y), roomGlobalPos = GlobalPos, isLocalPosition = true, onInstantiate = go => {
			tc.gameObject = go;
			SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
			sr.sprite = conf.FloorFrameSprite(tc.borderOrientation);
			sr.sortingOrder = (int)tc.borderOrientation % 2 + 1;
		} });
	}

	/// <summary>
	/// Must run before anything that reads the rects or the map, since it replaces all three.
	/// </summary>
	protected void RecreateEmptyTileMap() {
		_roomRect = LineHelper.GetMinRect(conf.floorVerts);
		_isoRect = AngleHelper.RectToIso(_roomRect, conf.xRot, conf.zRot);
		map = new RoomMap(_roomRect);
	}

	/// <summary>
	/// Sets colour and intensity, then disables and re-enables the global light in the same call.
	/// </summary>
	public void SetAmbientLight(Color c, float intensity) {
		GlobalLight2D.color = c;
		GlobalLight2D.intensity = intensity;
		GlobalLight2D.enabled = false;
		GlobalLight2D.enabled = true;
	}

	/// <summary>
	/// Includes inactive chests and filters by rarity; the overload without a type returns all of
	/// them.
	/// </summary>
	public List<Chest> GetAllChests(RarityType chestType) {
		return GetComponentsInChildren<Chest>(true).Where(x => x.type == chestType).ToList();
	}
	
	public List<Chest> GetAllChests() {
		return GetComponentsInChildren<Chest>(true).ToList();
	}

	// Cheats begin
	public static string JumpToBossRoom() {
		Room[] catalog = ZoneManager.Instance.roomCatalog;
		int bossRoomNumber = 0;
		if (bossRoomNumber == 0) {
			return ColorHelper.ColorText("red", "Boss room not found");
		}
		GameUIMessages.DisplayText("Jump to boss room", Color.white);
		JumpToRoom(bossRoomNumber);
		return "Boss room " + bossRoomNumber;
	}

	/// <summary>
	/// Room numbers are 1-based, so roomNumber 3 reads roomCatalog[2]; only the upper bound is
	/// checked, and a jump to the room the player is already in is refused with a red message.
	/// </summary>
	public static string JumpToRoom(int roomNumber) {
		ZoneManager zm = ZoneManager.Instance;
		int idx = roomNumber - 1;
		if (idx > zm.roomCatalog.Length - 1) {
			return ColorHelper.ColorText("red", "Room not found. Last room on level is #: " + zm.roomCatalog.Length);
		}
		Room room = zm.roomCatalog[idx];
		Room room2JumpFrom = zm.actualLocation as Room;
		if (room2JumpFrom != null && room2JumpFrom.Number == roomNumber) {
			return ColorHelper.ColorText("red", "You are already in this room!");
		}
		zm.JumpToRoom(room);
		return "Jump in room " + roomNumber + " successful";
	}


	public static string JumpToSecretRoom() {
		Room[] catalog = ZoneManager.Instance.roomCatalog;
		int secretRoomNumber = 0;
		if (secretRoomNumber == 0) {
			return ColorHelper.ColorText("red", "Secret room not found");
		}
		GameUIMessages.DisplayText("Jump to secret room", Color.white);
		JumpToRoom(secretRoomNumber);
		return "Secret room: " + secretRoomNumber;
	}

	/// <summary>
	/// In single player each enemy dies locally; in multiplayer only a network kill event with the
	/// enemy GUID and room number is raised.
	/// </summary>
	public void KillAllEnemies() {
		foreach(UnitEnemy enemy in enemyList) {
			if (!ZoneManager.IsMultiplayer) {
				enemy.Die();
			} else {
				PUN2Controller.enemyEvents.RaiseKillEnemyEvent(enemy.Guid, Number);
			}
		}
		GameUIMessages.DisplayText("Killed all enemies",  Color.white);
	}

	/// <summary>
	/// Walks a copy of the list because entries are removed inside the loop, destroys their
	/// objects, then rebuilds the config's enemies.
	/// </summary>
	public void ResurrectAllEnemies() {
		foreach (UnitEnemy enemy in new List<UnitEnemy>(enemyList)) {
			if (enemy != null) {
				enemyList.Remove(enemy);
				if (enemy.gameObject != null) {
					Destroy(enemy.gameObject);
				}
			}
		}
		RecreateEnemies();
		GameUIMessages.DisplayText("Enemies resurrected", Color.white);
	}

	// Cheats end

	protected void RecreateEnemies() {
		foreach (RoomObject room in conf.enemies) {
			PUN2Controller.enemyEvents.UnmarkEnemyAsKilled(room.guid);
			UnitEnemy enemy = AddRoomObjectImmediate(room, EnemiesContainer).GetComponent<UnitEnemy>();
			if (enemy == null) {
				continue;
			}
			if (!IsEnemy(enemy)) {
				continue;
			}
			if (!enemyList.Contains(enemy)) {
				AddEnemy(enemy);
			}	
		}
	}

	public void ToggleMonsters() {

	}

	/// <summary>
	/// NPCs go to npcList only; Child and Trap roles are ignored; duplicates return early, so OnDie
	/// is subscribed once per enemy. Adding a live enemy calls CheckComplete, which locks the
	/// doors.
	/// </summary>
	public void AddEnemy(UnitEnemy enemy) {
		if (enemy == null) {
			return;
		}

		if (enemy.monsterRole == EnemyRole.NPC) {
			if (!npcList.Contains(enemy)) {
				npcList.Add(enemy);
			}
			return;
		}

		if (!IsEnemy(enemy)) {
			return;
		}

		if (enemyList.Contains(enemy)) {
			return;
		}

		enemyList.Add(enemy);
		enemy.OnDie += CheckComplete;
		
		CheckComplete();
	}

	/// <summary>
	/// An empty GUID leaves the object untouched; an existing RoomObjectGuid is reused rather than
	/// duplicated, and any IGetGuid on the object is told about the new GUID.
	/// </summary>
	public void AddGuidLabel(GameObject go, string guid, bool addToMap) {
		if (String.IsNullOrEmpty(guid)) {
			return;
		}
		RoomObjectGuid rg = go.GetComponent<RoomObjectGuid>();
		if (rg == null) {
			rg = go.AddComponent<RoomObjectGuid>();
		}
		rg.SetGuid(guid);
		rg.addToMap = addToMap;
		IGetGuid iggt = go.GetComponent<IGetGuid>();
		if (iggt != null) {
			iggt.OnGuidLabelAttached(guid);
		}
	}

	/// <summary>
	/// Child, NPC and Trap roles are excluded; every other role counts toward completion.
	/// </summary>
	protected bool IsEnemy(UnitEnemy unit) {
		return unit.monsterRole != EnemyRole.Child && unit.monsterRole != EnemyRole.NPC && unit.monsterRole != EnemyRole.Trap;			
	}

	/// <summary>
	/// In multiplayer nothing happens until Update opens the gate. Otherwise, if the room is not
	/// complete, it locks doors and starts battle music when live enemies reach the sound config's
	/// minimum or the room is a boss room; if it is complete, it frees the doors, stops the music
	/// and signals completion, and does so on every check that passes.
	/// </summary>
	public void CheckComplete() {
		if (ZoneManager.IsMultiplayer && !canCheckRoom) {
			return; 
		}
		
		if (!IsComplete) {
			CloseDoorsMagically();
			if (enemyList.Where(x => !x.isDead).Count() >= SoundManager.Instance.minMonstersConfig || config.IsBoss) {
				ZoneManager.Instance.StartBattleMusic();
			}
			return;
		}
		RemoveDoorLockingSpell();

		ZoneManager.Instance.StopBattleMusic();
		ZoneManager.Instance.CallOnRoomComplete();
	}

	/// <summary>
	/// Every door and every cached ISpellLock is locked.
	/// </summary>
	protected void CloseDoorsMagically() {
		if (allDoors != null) {
			foreach (Door door in allDoors) {
				door.SpellLock();
			}
		}
		foreach (ISpellLock spellLock in SpellLockedObjects) {
			spellLock.Lock();
		}
	}

	/// <summary>
	/// The door the player entered through is opened outright; the others only lose their locking
	/// spell.
	/// </summary>
	protected void RemoveDoorLockingSpell() {
		if (allDoors != null) {
			foreach (Door door in allDoors) {
				if (door == enteredFrom) {
					door.Open();
				} else {
					door.RemoveLockingSpell();
				}
			}
		}
		foreach (ISpellLock spellLock in SpellLockedObjects) {
			spellLock.Unlock();
		}
	}
	
	[HideInInspector]
	public bool isAliveMonsterInSaveData;
	[HideInInspector]
	public Door enteredFrom;
	[HideInInspector]
	public Vector2 labelPos;

	/// <summary>
	/// Bit set of active global effects; SetEffectActive edits it and ApplyRuntimeEffects pushes it
	/// to the player.
	/// </summary>
	protected GlobalEffectName runtimeEffectsMask;

	/// <summary>
	/// Sets or clears one flag; with mask 0101, clearing 0100 leaves 0001; the whole mask is then
	/// reapplied.
	/// </summary>
	public void SetEffectActive(GlobalEffectName effect, bool active) {
		if (active) {
			runtimeEffectsMask |= effect;
		} else {
			runtimeEffectsMask &= ~effect;
		}
		ApplyRuntimeEffects();
	}
	
	/// <summary>
	/// Returns early, changing nothing on the player, when the zone has no effect settings.
	/// Otherwise every zone effect is either set on the local player's effect manager (when its
	/// flag is on and the factory returns one) or removed.
	/// </summary>
	public void ApplyRuntimeEffects() {
		UnitPlayer p = PlayerManager.instancePlayer;
		ZoneConfig cfg = ZoneManager.Instance.ZoneConfig.zoneConfig;
		List<GlobalEffectsContainer> zoneEffects = null;
		if (cfg.effectSettings != null) {
			zoneEffects = cfg.effectSettings.globalEffects;
		} else {
			return;
		}
		DebugEffects();

		foreach (GlobalEffectsContainer ge in zoneEffects) {
			if (runtimeEffectsMask.HasFlag(ge.name)) {
				GlobalEffectsContainer gec = GlobalEffectsFactory.GetGlobalEffect(ge);
				if (gec != null) {
					p.GetEffectManager().SetEffect(gec);
				}
			} else {
				p.GetEffectManager().RemoveGlobalEffect(ge.name);
			}
		}
	}

	private void DebugEffects() {
		string s = "Active room effects: ";
		foreach (GlobalEffectName globalEffectName in Enum.GetValues(typeof(GlobalEffectName))) {
			if (runtimeEffectsMask.HasFlag(globalEffectName)) {
				s += globalEffectName.ToString() + ", ";
			}
		}
		Debug.Log(s + "enum is " + (int) runtimeEffectsMask);
	}

	/// <summary>
	/// Uses the plain room rect, not the iso one. With GlobalPos (100, 50), rect 0..20 by 0..12,
	/// wall height 4 and adjustment 1, the bounds are left 101, right 118, bottom 51 and top 65.
	/// </summary>
	public LocationBounds GetBoundsWC(float adjustment = 0f) {
		Rect rect = _roomRect;
		Vector2 pos = GlobalPos;
		return new LocationBounds {
			left = pos.x + rect.xMin + adjustment,
				right = pos.x + rect.xMax - 1 - adjustment,
				bottom = pos.y + rect.yMin + adjustment,
				top = pos.y + rect.yMax + conf.wallHeight - adjustment
		};
	}

	/// <summary>
	/// Uses the iso rect padded by 2 on every side and leaves out wall height.
	/// </summary>
	public LocationBounds GetBoundsForCameraWC() {
		Rect rect = _isoRect;
		Vector2 pos = GlobalPos;
		// для камеры не учитываем высоту стен
		return new LocationBounds {
			left = pos.x + rect.xMin - 2,  // -2 делаем для безопасности проигрывания звуков в коридорах
				right = pos.x + rect.xMax + 2,
				bottom = pos.y + rect.yMin - 2,
				top = pos.y + rect.yMax + 2
		};
	}

	/// <summary>
	/// The room rect plus 4 in each dimension, with wall height added to the height; a 20 by 12
	/// room with walls 4 high gives (24, 20).
	/// </summary>
	public Vector2 GetSizeForCameraWC() {
		Rect rect = _roomRect;
		return new Vector2(rect.width + 4, rect.height + 4 + conf.wallHeight);
	}

	/// <summary>
	/// Reapplies the config lighting each time the room is shown, since the global light is shared
	/// between rooms.
	/// </summary>
	public void Show() {
		gameObject.SetActive(true);
		SetAmbientLightFromConfig();
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Unity cannot start a coroutine on an inactive object, so this overload must be called while
	/// the room is still active.
	/// </summary>
	public void Hide(float hideTime) {
		StartCoroutine(HideTimer(hideTime));
	}

	IEnumerator HideTimer(float hideTime) {
		yield return new WaitForSeconds(hideTime); 
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Writes the config's light colour, intensity and contrast; when no colour settings exist it
	/// only warns, and only in play mode.
	/// </summary>
	public void SetAmbientLightFromConfig() {
		GlobalLight2D.color = conf.ambientLightColor;
		GlobalLight2D.intensity = conf.ambientLightIntensity;
		
		if (ColorSettings != null) {
			ColorSettings.contrast.SetValue(new UnityEngine.Rendering.NoInterpMinFloatParameter(conf.globalContrast, 0f, true));
			return;
		}
		if (Application.isPlaying) {
			Debug.LogWarning("Color settings is null");
		}
	}

	/// <summary>
	/// Saves the current values on every call, so two overrides in a row make Reset restore the
	/// first override, not the config light; an intensity of 0 leaves the intensity as it is.
	/// </summary>
	public void TempOverrideAmbientLight(Color newLight, float newIntensity = 0f) {
		savedAmbientLight = GlobalLight2D.color;
		savedAmbientIntensity = GlobalLight2D.intensity;

		GlobalLight2D.color = newLight;
		if (newIntensity != 0f) {
			GlobalLight2D.intensity = newIntensity;
		}
	}

	public void ResetAmbientLightOverride() {
		GlobalLight2D.color = savedAmbientLight;
		GlobalLight2D.intensity = savedAmbientIntensity;
	}

	/// <summary>
	/// Two locations match only when both are rooms with the same Number.
	/// </summary>
	public bool IsSame(ILocation location) {
		if (location.LocationType != LocationType.Room) {
			return false;
		} 
		return location.Number == Number;
	}

	/// <summary>
	/// Spawns only on the first visit or when the save marks live monsters; spawn points are found
	/// including inactive ones, each checks itself against the player's position, and enemies are
	/// then registered. Lighting is applied in every case.
	/// </summary>
	public void PrepareForPlayer(UnitPlayer player) {
		if (IsVisited == false || isAliveMonsterInSaveData) {
			MonsterSpawnPoint[] spawnPoints = GetComponentsInChildren<MonsterSpawnPoint>(true);
			SpawnMonsters(spawnPoints);
			foreach (MonsterSpawnPoint p in spawnPoints) {
				p.InitializationCheck(player.transform.position);
			}
			CheckMonstersInList();
		}
		SetAmbientLightFromConfig();
	}

	/// <summary>
	/// Special spawn points generate their own enemy. Other points keep candidates of the same role
	/// whose race and type match, then are deactivated and pick one candidate with the room's
	/// ThreadRandom.
	/// </summary>
	protected void SpawnMonsters(MonsterSpawnPoint[] points) {
		if (points.Length < 0) {
			return;
		}

		ZoneGeneration.ZoneGenerationManager zgm = ZoneGeneration.ZoneGenerationManager.Instance;
		if (zgm.possibleEnemies == null) {
			return;
		}

		List<UnitEnemy> allMonstersCopy = zgm.possibleEnemies;
		
		foreach (MonsterSpawnPoint spawnPoint in points) {
			if (spawnPoint.monsterType == EnemyType.Special) {
				spawnPoint.GenerateSpecialEnemy(this);
				continue;
			}
			
			// A race matches when the point's mask contains every AnyRace bit or contains all of
			// the candidate's race bits; a point with bits A|B accepts a candidate of A, B or A|B.
			// Type uses the same rule with AnyType.
			List<UnitEnemy> objectsOfRole = allMonstersCopy.FindAll(x => x != null && spawnPoint.monsterRole == x.monsterRole && ((spawnPoint.monsterRace & EnemyRace.AnyRace) == EnemyRace.AnyRace || (spawnPoint.monsterRace & x.monsterRace) == x.monsterRace) && ((spawnPoint.monsterType & EnemyType.AnyType) == EnemyType.AnyType || (spawnPoint.monsterType & x.monsterType) == x.monsterType));
			spawnPoint.gameObject.SetActive(false);
			if (objectsOfRole.Count <= 0) {
				Debug.LogWarning(spawnPoint.name + "Подходящие для спавнпоинта монстры не найдены в списке монстров зоны.");
				continue;
			}
			
			int rand = random.Range(0, objectsOfRole.Count);
			spawnPoint.GenerateEnemy(objectsOfRole[rand], this);
		}
	}

	/// <summary>
	/// Registers every active UnitEnemy under EnemiesContainer; AddEnemy skips duplicates and
	/// non-enemy roles.
	/// </summary>
	protected void CheckMonstersInList() {
		UnitEnemy[] units = EnemiesContainer.GetComponentsInChildren<UnitEnemy>();
		foreach (UnitEnemy u in units) {
			AddEnemy(u);
		}
	}

	/// <summary>
	/// No doors gives an empty array; shownOnly skips secret doors, and doors without a corridor
	/// are left out either way.
	/// </summary>
	public Corridor[] GetCorridors(bool shownOnly = false) {
		if (Doors == null) {
			return new Corridor[0];
		}
		List<Corridor> cors = new List<Corridor>(Doors.Length);
		foreach (Door d in Doors) {
			if (shownOnly && d.IsSecret()) {
				continue;
			}
			if (d.corridor == null) {
				continue;
			}
			cors.Add(d.corridor);
		}
		return cors.ToArray();
	}

	/// <summary>
	/// The first door whose area is flagged as a player spawn point wins; with none, the result is
	/// null.
	/// </summary>
	public Door GetPlayerSpawnPointDoor() {
		if (Doors == null || Doors.Length == 0) {
			return null;
		}
		foreach (Door d in Doors) { // в Спавн точках тип комнаты может не совпадать, проверяем разметку из настроек
			if (d.props.area.isPlayerSpawnPoint) {
				return d;
			}
		}
		return null;
	}

	/// <summary>
	/// With no doors the player faces Right at a random point around Center; otherwise a door is
	/// chosen with UnityEngine.Random, not the room's ThreadRandom, and supplies both position and
	/// facing.
	/// </summary>
	public Vector3 GetRandIniPlayerPosFC(out Direction4 faceDirection) {
		faceDirection = Direction4.Right;
		if (allDoors == null || allDoors.Length == 0) {
			return GetRandomPointWC(Center, Direction2.None, 1f);
		}

		int doorId = Random.Range(0, allDoors.Length);
		Door randDoor = allDoors[doorId];

		faceDirection = randDoor.GetPlayerDirection();
		return randDoor.GetPlayerIsoPosition().OnFloor();
	}

	/// <summary>
	/// A max distance of 0 becomes the room rect's diagonal, so 20 by 12 gives about 23.3. Left
	/// limits the angle to 90..270 and any other direction to -90..90. The loop tries 21 times and
	/// falls back to Center.
	/// </summary>
	public Vector2 GetRandomPointWC(Vector2 from, Direction2 dir = Direction2.None, float minDistance = 1f, float maxDistance = 0f) {
		if (maxDistance == 0) {
			maxDistance = Mathf.Sqrt(Mathf.Pow(MinRect.width, 2) + Mathf.Pow(MinRect.height, 2));
		}
		int attempts = 0;
		do {
			float ang;
			if (dir == Direction2.None)
			{
				ang = Random.Range(0f, 360f);
			} else if (dir == Direction2.Left)
			{
				ang = Random.Range(90f, 270f);
			} else
			{
				ang = Random.Range(-90f, 90f);
			}
			float l = Random.Range(minDistance, maxDistance);
			Vector2 p = AngleHelper.GetPos(from, ang, l);
			if (IsPointWithinRoomWC(p)) {
				return p;
			}
			attempts++;
		} while (attempts <= 20);
		return Center;
	}

	/// <summary>
	/// Same search as GetRandomPointWC but draws from the given ThreadRandom, so a given seed and
	/// call order repeat the result.
	/// </summary>
	public Vector2 GetRandomPointWC_TR(Vector2 from, ThreadRandom tr, Direction2 dir = Direction2.None, float minDistance = 1f, float maxDistance = 0f) {
		if (maxDistance == 0) {
			maxDistance = Mathf.Sqrt(Mathf.Pow(MinRect.width, 2) + Mathf.Pow(MinRect.height, 2));
		}
		int attempts = 0;
		do {
			float ang;
			if (dir == Direction2.None)
			{
				ang = tr.Float(0, 360);
			} else if (dir == Direction2.Left)
			{
				ang = tr.Float(90, 270);
			} else
			{
				ang = tr.Float(-90, 90);
			}
			float l = tr.Float(minDistance, maxDistance);
			Vector2 p = AngleHelper.GetPos(from, ang, l);
			if (IsPointWithinRoomWC(p)) {
				return p;
			}
			attempts++;
		} while (attempts <= 20);
		return Center;
	}

	/// <summary>
	/// Up to 100 tries: a random offset is turned into floor space by Rotate60x and sampled on the
	/// Walkable area within the offset's own length. Without a hit it warns and returns the room
	/// centre on the floor; before the first NavMesh it only logs an error and still runs.
	/// </summary>
	public Vector3 GetRandomWalkablePointFC(Vector3 onFloorCoord, Direction2 dir = Direction2.None, float minDistance = 1f, float maxDistance = 0f) {
		if (!ZoneManager.Instance.firstNavmeshBuilt) {
			Debug.LogError("Trying to use GetRandomWalkablePoint before NavMesh is built. Method will return the center of the room.");
		}
		if (maxDistance == 0) {
			maxDistance = Mathf.Sqrt(Mathf.Pow(MinRect.width, 2) + Mathf.Pow(MinRect.height, 2));
		}

		Vector3 pos = Center.OnFloor();
		bool walkablePointFound = false;
		for (int i = 0; i < 100; i++) { // 100 - количество попыток поиска нахождения точки на Mesh
			float ang;
			if (dir == Direction2.None)
			{
				ang = Random.Range(0f, 360f);
			} else if (dir == Direction2.Left)
			{
				ang = Random.Range(90f, 270f);
			} else
			{
				ang = Random.Range(-90f, 90f);
			}
			float l = Random.Range(minDistance, maxDistance);
			Vector3 p = AngleHelper.GetPos(Vector2.zero, ang, l).Rotate60x();
			Vector3 pointToCheck = onFloorCoord + p;
			NavMeshHit hit;
			bool pointPresent = NavMesh.SamplePosition(pointToCheck, out hit, l, 1 << NavMesh.GetAreaFromName("Walkable"));
			if (pointPresent) {
				pos = hit.position;
				walkablePointFound = true;
				Debug.DrawLine(pointToCheck, pointToCheck - Physics.gravity.normalized, Color.blue, 20);
				break;
			} else {
				Debug.DrawLine(pointToCheck, pointToCheck - Physics.gravity.normalized, Color.red, 20);
			}
		}
		if (!walkablePointFound) {
			Debug.LogWarning("Walkable point not found");
		}
		return pos;
	}

	/// <summary>
	/// Same as GetRandomWalkablePointFC but driven by the given ThreadRandom, so results repeat for
	/// a given seed.
	/// </summary>
	public Vector3 GetRandomWalkablePointFC_TR(Vector3 from, ThreadRandom tr, Direction2 dir = Direction2.None, float minDistance = 1f, float maxDistance = 0f) {
		if (!ZoneManager.Instance.firstNavmeshBuilt) {
			Debug.LogError("Trying to use GetRandomWalkablePoint before NavMesh is built. Method will return the center of the room.");
		}
		if (maxDistance == 0) {
			maxDistance = Mathf.Sqrt(Mathf.Pow(MinRect.width, 2) + Mathf.Pow(MinRect.height, 2));
		}

		Vector3 pos = Center.OnFloor();
		bool walkablePointFound = false;
		for (int i = 0; i < 100; i++) { // 100 - количество попыток поиска нахождения точки на Mesh
			float ang;
			if (dir == Direction2.None)
			{
				ang = tr.Float(0, 360);
			} else if (dir == Direction2.Left)
			{
				ang = tr.Float(90, 270);
			} else
			{
				ang = tr.Float(-90, 90);
			}
			float l = tr.Float(minDistance, maxDistance);
			Vector3 p = AngleHelper.GetPos(Vector2.zero, ang, l).Rotate60x();
			Vector3 pointToCheck = from + p;
			NavMeshHit hit;
			bool pointPresent = NavMesh.SamplePosition(pointToCheck, out hit, l, 1 << NavMesh.GetAreaFromName("Walkable"));
			if (pointPresent) {
				pos = hit.position;
				walkablePointFound = true;
				Debug.DrawLine(pointToCheck, pointToCheck - Physics.gravity.normalized, Color.blue, 20);
				break;
			} else {
				Debug.DrawLine(pointToCheck, pointToCheck - Physics.gravity.normalized, Color.red, 20);
			}
		}
		if (!walkablePointFound) {
			Debug.LogWarning("Walkable point not found");
		}
		return pos;
	}

	/// <summary>
	/// Steps from the point toward the room centre in 1-unit steps, checking distances 1 to 49, and
	/// returns the first walkable point; with none it returns the centre. A point already on the
	/// centre gives a zero direction, so every check lands on the point itself.
	/// </summary>
	public Vector3 GetClosestWalkablePoint(Vector2 from) {
		int iterationCount = 50;
		float stepDist = 1f;
		
		Vector3 pointWF = from.OnFloor();
		Vector3 centerFl = Center.OnFloor();
		Vector3 iterStep = (centerFl - pointWF).normalized;
		iterStep *= stepDist;
		Vector3 resultWalkablePoint = centerFl;
		for (int i = 1; i < iterationCount; i++) {
			Vector3 checkPoint = pointWF + iterStep * (stepDist * i);
			if (IsPointWalkableFC(checkPoint)) {
				resultWalkablePoint = checkPoint;
				break;
			}
		}
		return resultWalkablePoint;
	}
	
	/// <summary>
	/// Subtracts GlobalPos to make the point room-local, then tests it against the config's iso
	/// polygon.
	/// </summary>
	public bool IsPointWithinRoomWC(Vector2 point) {
		return LineHelper.PolyContainsPoint(conf.IsoVerts, point - GlobalPos);
	}

	/// <summary>
	/// Samples the Walkable area within maxDistance. The error is logged only in play mode, before
	/// the first NavMesh, outside TestRoom loading; a debug line is drawn blue for a hit and red
	/// for a miss.
	/// </summary>
	public bool IsPointWalkableFC(Vector3 point, float maxDistance = 0.2f, float debugLineDuration = 200f) {
		if (Application.isPlaying && !ZoneManager.Instance.firstNavmeshBuilt && ZoneManager.sceneLoadMode != GameplaySceneLoadMode.TestRoom) {
			Debug.LogError("Trying to use IsPointWalkable before NavMesh is built. Method will always return false."); 
		}
		bool pointPresent = NavMesh.SamplePosition(point, out _, maxDistance, 1 << NavMesh.GetAreaFromName("Walkable"));
		Debug.DrawLine(point, point + -Physics.gravity.normalized, pointPresent ? Color.blue : Color.red, debugLineDuration);
		return pointPresent;
	}

	/// <summary>
	/// Overload that returns the hit and draws nothing; its error check does not depend on play
	/// mode or load mode.
	/// </summary>
	public bool IsPointWalkableFC(Vector3 point, out NavMeshHit hit, float maxDistance = 0.2f) {
		if (!ZoneManager.Instance.firstNavmeshBuilt) {
			Debug.LogError("Trying to use IsPointWalkable before NavMesh is built. Method will always return false.");
		}
		return NavMesh.SamplePosition(point, out hit, maxDistance, 1 << NavMesh.GetAreaFromName("Walkable"));
	}

	public void ChangeState(string stateName) {
	}

	/// <summary>
	/// GUIDs are collected once before any change, so objects added in this call cannot be found by
	/// the deletions that follow it.
	/// </summary>
	protected void ChangeState(RoomState state) {
		//Не просто удаляем и создаем новый гейм обжектЫ на сцене!!! – иначе сломается Guid (создавать новый там нет потребности)
		RoomObjectGuid[] roomGuids = GetComponentsInChildren<RoomObjectGuid>();
		AddOrChangeStateObjs(state.roomProps, RoomPropsContainer, roomGuids);
		AddOrChangeStateObjs(state.horizRoomProps, HorizPropsContainer, roomGuids);
		AddOrChangeStateObjs(state.objects, ObjectsContainer, roomGuids);
		AddOrChangeStateObjs(state.horizObjects, HorizObjectsContainer, roomGuids);
		AddOrChangeStateObjs(state.lights, LightsContainer, roomGuids);
		AddOrChangeStateObjs(state.lifts, LiftsContainer, roomGuids);
		DeleteStateObjs(state.deleted, roomGuids);
	}

	/// <summary>
	/// Added entries are instantiated through AddRoomObjectImmediate. Changed entries are found by
	/// GUID and take o.pos directly as local position, without the iso conversion used for new
	/// objects. Other state values are ignored.
	/// </summary>
	protected void AddOrChangeStateObjs(RoomObject[] objs, Transform container, RoomObjectGuid[] roomGuids) {
		foreach (RoomObject o in objs) {
			if (o.stateChange == RoomObjStateChange.Added) {
				AddRoomObjectImmediate(o, container);
			} else if (o.stateChange == RoomObjStateChange.Changed) {
				GameObject existingObj = FindObjByGuid(o.GuidObj, roomGuids);
				if (existingObj == null) {
					Debug.LogWarning("Room state change: scene Guid not found for changed object " + o.prefabName);
					continue;
				}
				Transform t = existingObj.transform;
				t.localPosition = o.pos;
				t.localRotation = Quaternion.Euler(o.localRotation);
			}
		}
	}

	/// <summary>
	/// Each entry is found by GUID and destroyed; GUIDs not found only produce a warning.
	/// </summary>
	protected void DeleteStateObjs(RoomObject[] objs, RoomObjectGuid[] roomGuids) {
		foreach (RoomObject o in objs) {
			GameObject existingObj = FindObjByGuid(o.GuidObj, roomGuids);
			if (existingObj == null) {
				Debug.LogWarning("Room state change: scene Guid not found for deleted object " + o.prefabName);
				continue;
			}
			Destroy(existingObj);
		}
	}

	/// <summary>
	/// Linear search; the first matching RoomObjectGuid wins, and null means no match.
	/// </summary>
	protected GameObject FindObjByGuid(Guid guid, RoomObjectGuid[] roomGuids) {
		foreach (RoomObjectGuid rg in roomGuids) {
			if (rg.guidObj == guid) {
				return rg.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Synchronous counterpart of the batched AddRoomObjects path: the position goes through iso
	/// conversion onto the floor, children are pixel-aligned unless noInnerAlign is set, and then
	/// the GUID label and after-instantiate updates follow.
	/// </summary>
	protected GameObject AddRoomObjectImmediate(RoomObject r, Transform container) {
		GameObject instance = Instantiate(r.prefab, container);
		Transform instanceTransform = instance.transform;
		instanceTransform.localPosition = conf.iPos(r.pos).OnFloor();
		instanceTransform.localScale = new Vector3(r.localScale.x, r.localScale.y, 1);
		instanceTransform.localRotation = Quaternion.Euler(r.localRotation);
		if (r.noInnerAlign == false) {
			instance.PositionChildrenPixelPerfect();
		}
		AddGuidLabel(instance, r.guid, r.addToMap);

		UpdateRoomObject(instance);
		return instance;
	}

	/// <summary>
	/// Only components on the root object are updated, not those on its children.
	/// </summary>
	protected void UpdateRoomObject(GameObject go) {
		IUpdateAfterInstantiate[] updaters = go.GetComponents<IUpdateAfterInstantiate>();
		foreach (IUpdateAfterInstantiate updater in updaters) {
			updater.AfterInstantiateUpdate(this);
		}
	}
	
	/// <summary>
	/// Covers active children across the whole room; the build runs it once after all batches.
	/// </summary>
	protected void UpdateObjectsAfterInstantiate() {
		IUpdateAfterInstantiate[] updaters = GetComponentsInChildren<IUpdateAfterInstantiate>();
		foreach (IUpdateAfterInstantiate updater in updaters) {
			updater.AfterInstantiateUpdate(this);
		}
	}
	
	
	
	public void OnFloorTrigger() {
	}

	// Blocks with MiniMap 
	public List<RandomChest> GetAllRandomChests() {
		// Looks only under RoomPropsContainer, including inactive chests.
		return RoomPropsContainer.GetComponentsInChildren<RandomChest>(true).ToList();
	}

	/// <summary>
	/// Loaded lazily by the floor and frame tile methods from the same resource path.
	/// </summary>
	protected GameObject floorPrefab;

	/// <summary>
	/// When the area is longer than the door passage, the position along it is a random multiple of
	/// shiftStep; with point1.x 4, point2.x 20, passage 4 and shiftStep 2, x is 2 times
	/// random.Int(2, 8). Top and Bottom doors vary x with y fixed, others vary y.
	/// </summary>
	public Door AddDoor(DoorArea da) {
		Door prefab = conf.GetDoorPrefab(da);
		if (prefab == null) {
			Debug.LogError("Empty door prefab");
			return null;
		}
		int realSize = (int)(da.scalarPoints[1] - da.scalarPoints[0]);
		int passageSize = prefab.GetComponent<Door>().passageSize;
		int shiftStep = prefab.GetComponent<Door>().shiftStep;
		int x, y;
		if (da.orientation == DoorOrientation.Bottom || da.orientation == DoorOrientation.Top) {
			if (realSize > passageSize) {
				x = shiftStep * random.Int((int)da.point1.x / shiftStep, ((int)da.point2.x - passageSize) / shiftStep);
			} else {
				x = (int)da.point1.x;
			}
			y = (int)da.point1.y; // нижний перед
		} else {
			if (realSize > passageSize) {
				y = shiftStep * random.Int((int)da.point1.y / shiftStep, ((int)da.point2.y - passageSize) / shiftStep);
			} else {
				y = (int)da.point1.y;
			}
			x = (int)da.point1.x; // Левый топ
		}
		return AddDoor(da, x, y);
	}

	/// <summary>
	/// Order matters: minimap borders are cleared before the door is marked there, and room
	/// content, black tiles and custom objects under the full tileset are removed before the door
	/// claims those tiles in the room map.
	/// </summary>
	public Door AddDoor(DoorArea da, int x, int y) {
		GameObject doorPrefab = conf.GetDoorPrefab(da).gameObject;
		GameObject instance = Instantiate(doorPrefab);
		Door d = instance.GetComponent<Door>();

		d.Init(new DoorProps {
				width = d.passageSize,
				localPosition = new RoomCoord(x, y),
				orientation = da.orientation,
				name = doorPrefab.name,
				room = this,
				idx = da.idx,
				area = da
		});

		RoomCoord[] miniMapCoordOfGate = d.GetPassageTiles();

		map.DeleteBordersFromMiniMap(miniMapCoordOfGate, d.props.orientation); // стены в миникарте не показываем, столб только показываем
		map.SetDoor(miniMapCoordOfGate, instance, ContentPurpose.MiniMap);

		RoomCoord[] wholeCoordOfGates = d.GetFullTileset();
		// Gizmo points are added only outside play mode, for doors with debugOverwrite on.
		if (d.debugOverwrite && !Application.isPlaying) {
			GizmosHelper.Instance.AddPointsMiddleIso(wholeCoordOfGates, conf);
		}
		GameObjectHelper.DestroyAll(map.DeleteRoomContent(wholeCoordOfGates, RoomName + ":" + d.Name, d.deleteRoomObjectsMask, d.deleteContentOrientationMask));

		RoomCoord[] blackTilesCoords = d.GetBlackTilesCoords();
		GameObjectHelper.DestroyAll(map.DeleteBlackTiles(blackTilesCoords));
		// In play mode custom objects under the door are destroyed; in the editor they are only
		// deactivated.
		foreach (GameObject cusObj in map.DeleteCustomObjs(wholeCoordOfGates)) {
			if (Application.isPlaying) {
				Destroy(cusObj);
			} else {
				cusObj.SetActive(false);
			}
		}
		map.SetDoor(wholeCoordOfGates, instance, ContentPurpose.Rooms);

		// The door is appended to allDoors, creating the array on the first call.
		allDoors = ArrayHelper.Add<Door>(allDoors, d);
		return d;
	}

	/// <summary>
	/// Candidates need an obstacle collider and CanHideUnit, and their floor centre must lie
	/// strictly inside the min-max box; the nearest by squared distance wins, and null means none.
	/// </summary>
	public RoomItem GetClosestObject(Vector2 point, Vector2 min, Vector2 max) {
		RoomItem closestObj = null;
		float closestDistSqr = Mathf.Infinity;
		foreach (RoomItem item in AllItems) {
			if (item == null || item.obstacleCollider == null || !item.CanHideUnit) {
				continue;
			}

			Vector2 center = item.FloorCenter;
			if (center.x > min.x && center.x < max.x && center.y > min.y && center.y < max.y) {
				Vector2 direction = point - center;
				float distSqr = direction.sqrMagnitude;
				if (distSqr < closestDistSqr) {
					closestObj = item;
					closestDistSqr = distSqr;
				}
			}
		}
		return closestObj;
	}
	
	/// <summary>
	/// closestDist comes back as a squared distance, so an enemy 3 units away gives 9; it stays
	/// infinite, with a null result, when no live enemy exists.
	/// </summary>
	public UnitEnemy GetClosestAliveEnemy(Vector2 pos, out float closestDist) {
		closestDist = float.PositiveInfinity;
		if (enemyList.Count < 1) {
			return null;
		}

		UnitEnemy closestEnemy = null;
		foreach (UnitEnemy enemy in enemyList) {
			if (enemy.isDead) {
				continue;
			}
			float dist = (pos - (Vector2)enemy.Center).sqrMagnitude;
			if (dist < closestDist) {
				closestDist = dist;
				closestEnemy = enemy;
			}
		}

		return closestEnemy;
	}

	/// <summary>
	/// Returns at once after a play-mode run; in the editor it can run again. Floor tiles are
	/// shuffled once, and four floor categories and wall blood draw from that pool. A run longer
	/// than one second is logged as a warning.
	/// </summary>
	public void PostProcess() {
		if (IsPostProcessed) {
			return;
		}
		float timeStart = Time.realtimeSinceStartup;
		
		RandomObjectList ro = RandomObjectList.Instance;
		_shuffledFloorTiles = new List<RoomTile>(map.GetFloorTiles());
		_shuffledFloorTiles.ShuffleList(random);

		// Each floor category mixes the global random list with the config's special list when one
		// is set.
		AddMultipleSpritesOnFloor(ro.bloodFloor, conf.specRandObjs != null ? conf.specRandObjs.bloodFloor : null, conf.bloodSplatsFloorCount);
		AddMultipleSpritesOnFloor(ro.smallObjsFloor, conf.specRandObjs != null ? conf.specRandObjs.smallObjsFloor : null, conf.smallFloorObjs);
		AddMultipleSpritesOnFloor(ro.bigObjsFloor, conf.specRandObjs != null ? conf.specRandObjs.bigObjsFloor : null, conf.largeFloorObjs);
		AddMultipleSpritesOnFloor(ro.signsFloor, conf.specRandObjs != null ? conf.specRandObjs.signsFloor : null, conf.signsFloorCount);
		PlaceWallObjects(ro.bloodSpritesForWalls, true);
		if (Application.isPlaying) {
			IsPostProcessed = true; // Щоб в редакторі не приєднувався
		}

		float totalTime = Time.realtimeSinceStartup - timeStart;
		if (totalTime > 1f) {
			Debug.LogWarning($"Postprocessing took {totalTime:F3} sec.\n");
		}
	}

	/// <summary>
	/// Does nothing when count is 0 or both lists are empty. The merged prefabs are shuffled and
	/// cycled, so count 5 with prefabs A and B places A, B, A, B, A.
	/// </summary>
	protected void AddMultipleSpritesOnFloor(GameObject[] spritePrefabs, GameObject[] specPrefabs, int count) {
		if (count == 0 || ((spritePrefabs == null || spritePrefabs.Length == 0) && (specPrefabs == null || specPrefabs.Length == 0))) {
			return;
		}

		List<GameObject> prefabs = new List<GameObject>();
		if (spritePrefabs != null) {
			prefabs.AddRange(spritePrefabs);
		}

		if (specPrefabs != null) {
			prefabs.AddRange(specPrefabs);
		}
		prefabs.ShuffleList(random);
		
		int gameObjN = 0;
		
		for (int i = 0; i < count; i++) {
			if (gameObjN >= prefabs.Count) {
				gameObjN = 0;
			}
			
			AddSpriteOnFloor(prefabs[gameObjN++]);
		}
	}

	/// <summary>
	/// Takes the first walkable tile in the shuffled list and removes it so it is not reused; tiles
	/// that fail the test stay for later calls, and if none passes, no sprite is placed.
	/// </summary>
	protected void AddSpriteOnFloor(GameObject spritePrefab) {
		for (int i = 0; i < _shuffledFloorTiles.Count; i++) {
			RoomTile tile = _shuffledFloorTiles[i];
			if (!IsPointWalkableFC((GlobalPos + conf.iPos(tile.x, tile.y)).OnFloor(), 0.2f, 1f)) {
				continue; // В некоторых комнатах данная проверка ненужна и сильно замедляет работу
			}
			GameObject spriteInstance = Instantiate(spritePrefab);
			Transform spriteTransform = spriteInstance.transform;
			SpriteRenderer sr = spriteInstance.GetComponent<SpriteRenderer>();
			sr.flipX = random.Coin();
			sr.sortingLayerName = "FloorStains";
			spriteTransform.SetParent(StainsContainer.transform);
			spriteTransform.position = (GlobalPos + conf.iPos(tile.x, tile.y)).OnFloor();

			_shuffledFloorTiles.Remove(tile);
			break;
		}
	}

	/// <summary>
	/// Needs front walls and a non-empty source, either src or the config's wall objects. Object
	/// and point orders are shuffled and both wrap around; each object tries up to three points,
	/// and one that fits nowhere is skipped, so fewer than wallObjectsCount may be placed.
	/// </summary>
	protected void PlaceWallObjects(SpriteProps[] src = null, bool placeAsDecoObj = false) {
		if (conf.frontWalls == false) {
			return;
		}
		SpriteProps[] wallObjs = src ?? conf.WallObjects;
		if (wallObjs == null || wallObjs.Length < 1) {
			return;
		}
		int[] randWallObjsIndexes = new int[wallObjs.Length];
		for (int i = 0; i < randWallObjsIndexes.Length; i++) {
			randWallObjsIndexes[i] = i;
		}
		ArrayHelper.ShuffleArray(randWallObjsIndexes, random);
		
		List<TileContent> tcListPP;
		// tcListPP is parallel to the point list, so one shuffled index selects both a point and
		// its content.
		List<Vector2Int> points4Placing = GetAllWallObjectsPoints(out tcListPP);
		if (points4Placing == null || points4Placing.Count < 1) {
			return;
		}
		int[] randPointsIdx = new int[points4Placing.Count];
		for (int i = 0; i < randPointsIdx.Length; i++) {
			randPointsIdx[i] = i;
		}
		ArrayHelper.ShuffleArray(randPointsIdx, random);
		
		List<Vector2Int> occupied = new List<Vector2Int>();
		int objN = 0;
		int pointN = 0;
		for (int i = 0; i < conf.wallObjectsCount; i++) {
			SpriteProps current = wallObjs[randWallObjsIndexes[objN]];
			for (int trial = 0; trial < 3; trial++) {
				Vector2Int point = points4Placing[randPointsIdx[pointN]];
				TileContent tc = tcListPP[randPointsIdx[pointN]];
				pointN++;
				if (pointN >= randPointsIdx.Length) {
					pointN = 0;
				}
				Vector2Int[] take;
				if (CanPlaceWallObject(current, point, tc, occupied, out take)) {
					InstantiateWallObject(current, point, tc.borderOrientation == RoomBorderOrientation.Right, placeAsDecoObj);
					occupied.AddRange(take);
					break;
				}
			}
			objN++;
			if (objN >= randWallObjsIndexes.Length) {
				objN = 0;
			}
		} 
	}

	/// <summary>
	/// take lists the tiles an object would cover; the first is moved one tile down on right walls.
	/// Wider objects extend along +x on Upper walls and down Y on Right walls; a width-3 object at
	/// (5, 10) on an Upper wall covers (5, 10), (6, 10) and (7, 10). Every extra tile must be a
	/// front wall of the same orientation and free unless overlap is allowed.
	/// </summary>
	protected bool CanPlaceWallObject(SpriteProps o, Vector2Int p, TileContent tc, List<Vector2Int> occupied, out Vector2Int[] take) {
		bool rightWall = tc.borderOrientation == RoomBorderOrientation.Right;
		take = new Vector2Int[o.width];
		take[0] = new Vector2Int(p.x, p.y - (rightWall ? 1 : 0));
		if (o.overlap != WallDecoOverlap.Overlap && occupied.Contains(p)) {
			return false;
		}
		if (o.width < 2) {
			return true;
		}
		for (int c = 1; c < o.width; c++) {
			Vector2Int np = new Vector2Int();
			switch (tc.borderOrientation) {
				case RoomBorderOrientation.Upper: // Верхняя
					np = new Vector2Int(p.x + c, p.y); 
					break;
				case RoomBorderOrientation.Right: // Правая
					np = new Vector2Int(p.x, p.y - (c+1)); 
					break;
			}
			TileContent ntc = map.GetTile(np.x, np.y).GetContentOfType(TileContentType.FrontWall);
			take[c] = np;
			if (ntc == null) {
				return false;
			}
			if (ntc.borderOrientation != tc.borderOrientation) {
				return false;
			}
			if (o.overlap != WallDecoOverlap.Overlap && occupied.Contains(np)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Right-wall points shift by (-1, -1) before the iso conversion; the height is raised by a
	/// random value within the sprite's range, and the parent is the stains container when placed
	/// as decoration, otherwise the walls container.
	/// </summary>
	protected void InstantiateWallObject(SpriteProps o, Vector2Int p, bool rightWall, bool placeAsDecoObj = false) {
		if (rightWall) {
			p -= Vector2Int.one;
		}
		Vector2 rp = GlobalPos + conf.iPos(p);
		rp.y = rp.y + random.Float(o.minMaxHeight.minValue, o.minMaxHeight.maxValue);
		GameObject spriteInstance = Instantiate(o.gameObject, placeAsDecoObj ? StainsContainer : WallsContainer);
		spriteInstance.transform.position = rp.OnFloor();
		SpriteRenderer sr = spriteInstance.GetComponent<SpriteRenderer>();
		// Random flipping depends on the enum order: only flip values below NoFlip can flip.
		if (o.flip < WallDecoFlip.NoFlip) {
			sr.flipX = random.Coin();
		}
	}

	/// <summary>
	/// Collects Upper and Right front wall tiles over the same ring the wall builders scan,
	/// returning points and contents at matching indexes.
	/// </summary>
	protected List<Vector2Int> GetAllWallObjectsPoints(out List<TileContent> allTc) { // позиции свободных мест, куда можно воткнуть декор
		List<Vector2Int> res = new List<Vector2Int>();
		allTc = new List<TileContent>();
		for (int x = map.xMin - 1; x <= map.xMax; x++) {
			for (int y = map.yMin - 1; y <= map.yMax; y++) {
				RoomTile tile = map.GetTile(x, y);
				if (tile == null) {
					continue;
				}
				TileContent tc = tile.GetContentOfType(TileContentType.FrontWall);
				if (tc == null) {
					continue;
				}
				if (tc.borderOrientation != RoomBorderOrientation.Upper && tc.borderOrientation != RoomBorderOrientation.Right) {
					continue;
				}
				res.Add(new Vector2Int(x, y));
				allTc.Add(tc);
			}
		}
		return res;
	}

	/// <summary>
	/// Runs InitRandom on active children only, after the NavMesh and pickable map exist.
	/// </summary>
	public void UpdateObjsWithPredictableRandom() {
		IUsePredictableRandom[] pr = GetComponentsInChildren<IUsePredictableRandom>();
		foreach (IUsePredictableRandom iUsePredictableRandom in pr) {
			iUsePredictableRandom.InitRandom();
		}
	}

	// Нужно, чтобы отдельно вызывать динамичные события для каждой комнаты в сетевой игре
	public void OnPUN2CustomEvent(PUN2CustomEvents eventCode, Guid guid) {
		// Codes not listed here are ignored, as are GUIDs with no matching object in the room.
		switch (eventCode) {
			case PUN2CustomEvents.ChestOpened:
				Chest chest = GetObjByGuid<Chest>(guid);
				chest?.Open(null);

				break;
			case PUN2CustomEvents.ObjPicked:
				PickObjRemotely(guid);
				break;
			case PUN2CustomEvents.ObjDestroyed:
				RoomProperty prop = GetObjByGuid<RoomProperty>(guid);
				prop?.Die();
				break;
		}
	}

	/// <summary>
	/// Matches PickableObject's own guid field rather than RoomObjectGuid, and calls OnPickedUp on
	/// every match.
	/// </summary>
	public void PickObjRemotely(Guid guid) {
		foreach (PickableObject o in GetComponentsInChildren<PickableObject>()) {
			if (o.guid == guid) {
				o.OnPickedUp(true);
			}
		}
	}

	/// <summary>
	/// Searches active children of type T and returns the first whose RoomObjectGuid matches, or
	/// null.
	/// </summary>
	private T GetObjByGuid<T>(Guid guid) where T : MonoBehaviour {
		foreach (T o in GetComponentsInChildren<T>()) {
			RoomObjectGuid roomObjectGuid = o.GetComponent<RoomObjectGuid>();
			if (roomObjectGuid != null && roomObjectGuid.guidObj == guid) {
				return o;
			}
		}
		return null;
	}

	/// <summary>
	/// Ignored while the room is inactive. A non-zero view id selects that player; otherwise the
	/// player closest to the enemy's start position is used, which may be null.
	/// </summary>
	public void ChangeEnemyState(EnemyStateData esd) {
		if (!gameObject.activeSelf) {
			return;
		}
		UnitEnemy enemy = GetEnemyByGuid(esd.enemyGuid);
		if (enemy == null) {
			return;
		}
		UnitPlayer closesPlayer;
		if (esd.closestPlayerViewId != 0) {
			closesPlayer = GetPlayerByViewId(esd.closestPlayerViewId);
		} else {
			closesPlayer = GetClosestPlayer(esd.enemyStartPos);
		}
		enemy.ChangeStateRemoteControlled(closesPlayer, esd);
	}

	public void RequestEnemyState(string enemyGuid) {
		if (!gameObject.activeSelf) {
			return;
		}
		UnitEnemy enemy = GetEnemyByGuid(enemyGuid);
		if (enemy == null) {
			return;
		}
		enemy.RequestState();
	}

	/// <summary>
	/// Searches enemies first, then NPCs; entries with an empty GUID are skipped, and logged only
	/// with detailed logging on.
	/// </summary>
	private UnitEnemy GetEnemyByGuid(string enemyGuid) {
		foreach (UnitEnemy enemy in enemyList) {
			if (String.IsNullOrEmpty(enemy.Guid)) {
				if (PUN2Controller.Instance.logDetailed) {
					Debug.LogError("No GUID object found on enemy " + enemy.name + ", room " + conf.roomName);
				}
				continue;
			}
			if (enemy.Guid == enemyGuid) {
				return enemy;
			}
		}
		foreach (UnitEnemy npc in npcList) {
			if(string.IsNullOrEmpty(npc.Guid)) {
				if (PUN2Controller.Instance.logDetailed) {
					Debug.LogError("No GUID object found on npc " + npc.name + ", room " + conf.roomName);
				}
				continue;
			}
			if (npc.Guid == enemyGuid) {
				return npc;
			}
		}
		if (PUN2Controller.Instance.logDetailed) {
			Debug.LogError("Enemy not found");
		}
		return null;
	}

	//Сетевая игра
	[HideInInspector]
	public PlayerList playerList = new PlayerList();

	/// <summary>
	/// In multiplayer the network player count for this room goes up by one; RemovePlayer takes it
	/// down by one.
	/// </summary>
	public void AddPlayer(UnitPlayer player) {
		playerList.Add(player);
		MiniMap.Instance.MapRemotePlayer(player, this);
		if (ZoneManager.IsMultiplayer) {
			PUN2Controller.Instance.ChangePlayerCountInRoom(Number, 1);
		}
	}

	public void RemovePlayer(UnitPlayer player) {
		playerList.Remove(player);
		MiniMap.Instance.RemoveObject(player.transform);
		if (ZoneManager.IsMultiplayer) {
			PUN2Controller.Instance.ChangePlayerCountInRoom(Number, -1);
		}
	}

	/// <summary>
	/// In single player it returns the local player whatever the position; in multiplayer it skips
	/// dead, invisible and resurrecting players, compares squared distances and may return null.
	/// </summary>
	public UnitPlayer GetClosestPlayer(Vector3 globalPos) {
		if (!ZoneManager.IsMultiplayer) {
			return PlayerManager.instancePlayer;
		}

		float closesDist = Mathf.Infinity;
		UnitPlayer closestPlayer = null;
		foreach (UnitPlayer player in playerList) {
			if (player.isDead || player.isInvisible || player.IsResurrecting) {
				continue;
			}
			float sqrDist = (globalPos - player.Center).sqrMagnitude;
			if (sqrDist < closesDist) {
				closesDist = sqrDist;
				closestPlayer = player;
			}
		}
		return closestPlayer;
	}

	/// <summary>
	/// Returns the first player in the list whose photon view has this id, or null.
	/// </summary>
	public UnitPlayer GetPlayerByViewId(int viewId) {
		foreach (UnitPlayer player in playerList) {
			if (player.photonView.ViewID == viewId) {
				return player;
			}
		}
		return null;
	}

	/// <summary>
	/// An empty list returns true, as does a list where every player is dead or invisible.
	/// </summary>
	public bool IsAllDeadOrInvis() {
		foreach (UnitPlayer player in playerList) {
			if (!player.isDead && !player.isInvisible) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Unlike the other enemy network handlers, it logs an error when the room is inactive.
	/// </summary>
	public void SetEnemyOwnerStatus(string enemyGuid) {
		if (!gameObject.activeSelf) {
			Debug.LogError("Trying to send Owner status to the enemy in deactivated room");
			return;
		}
		UnitEnemy enemy = GetEnemyByGuid(enemyGuid);
		if (enemy == null) {
			return;
		}
		enemy.SetOwnerStatus();
	}

	/// <summary>
	/// The same guard and GUID lookup pattern is shared by the handlers below; each one forwards to
	/// a single method on the found enemy.
	/// </summary>
	public void SetEnemyOwnedStatus(string enemyGuid) {
		if (!gameObject.activeSelf) {
			return;
		}
		UnitEnemy enemy = GetEnemyByGuid(enemyGuid);
		if (enemy == null) {
			return;
		}
		enemy.SetOwnedStatus();
	}

	/// <summary>
	/// A missing enemy is logged only with verbose logging on.
	/// </summary>
	public void ConfirmEnemyOwnedStatus(string enemyGuid) {
		if (!gameObject.activeSelf) {
			return;
		}
		UnitEnemy e = GetEnemyByGuid(enemyGuid);
		if (e == null) {
			if (PUN2Controller.Instance.logVerbose) {
				Debug.LogError("Enemy is not found");
			}
			return;
		}
		e.ConfirmOwnedStatus();
	}

	/// <summary>
	/// Forwards a network kill to the enemy found by GUID.
	/// </summary>
	public void NetKillEnemy(string enemyGuid) {
		if (!gameObject.activeSelf) {
			return;
		}
		UnitEnemy e = GetEnemyByGuid(enemyGuid);
		if (e == null) {
			if (PUN2Controller.Instance.logVerbose) {
				Debug.LogError("Enemy is not found");
			}
			return;
		}
		e.NetKill();
	}

	/// <summary>
	/// Passes the destination and its timestamp to the found enemy.
	/// </summary>
	public void SendEnemyDest(string enemyGuid, Vector3 destPoint, double timeStamp) {
		if (!gameObject.activeSelf) {
			return;
		}
		UnitEnemy e = GetEnemyByGuid(enemyGuid);
		if (e == null) {
			if (PUN2Controller.Instance.logVerbose) {
				Debug.LogError("Enemy is not found");
			}
			return;
		}
		e.GetNetDestData(destPoint, timeStamp);
	}
	
	
	// MULTIPLAYER
	public bool IsMultiplayerSpawnpoint => conf.isMultiplayerSpawnPoint;

	// MULTIPLAYER
	// Данный класс добавлен, чтобы исправить ошибку, когда игрок заходит в этапе сервер-клиент взаимодействия, а к этому времени его родная комната уже закрыта и все его сведения удалены	
	public class PlayerList : System.Collections.Generic.IEnumerable<UnitPlayer> {
		/// <summary>
		/// Unity's overloaded == makes destroyed players compare equal to null, so Count and
		/// GetEnumerator prune them.
		/// </summary>
		List<UnitPlayer> players = new List<UnitPlayer>();
		/// <summary>
		/// Scratch list of indexes to remove, cleared after each pruning pass.
		/// </summary>
		List<int> deletedKeys = new List<int>();

		/// <summary>
		/// Null is ignored, but the same player can be added twice.
		/// </summary>
		public void Add(UnitPlayer player) {
			if (player == null) {
				return;
			}
			players.Add(player);
		}

		public void Remove(UnitPlayer player) {
			players.Remove(player);
		}

		/// <summary>
		/// Walks from the end so that RemoveAt does not shift entries still to be visited; three
		/// players with one destroyed give 2, and the list shrinks as well.
		/// </summary>
		public int Count {
			get {
				int count = 0;
				for (int i = players.Count - 1; i >= 0; i--) {
					if (players[i] == null) {
						players.RemoveAt(i);
					} else {
						count++;
					}
				}
				return count;
			}
		}
		/// <summary>
		/// Pruning runs on the first MoveNext, since this is an iterator. Indexes are gathered from
		/// the end, so nulls at 1 and 3 are removed as 3, then 1, keeping earlier indexes valid.
		/// Adding or removing players while a foreach is running makes List throw.
		/// </summary>
		public IEnumerator<UnitPlayer> GetEnumerator() {
			for (int i = players.Count - 1; i >= 0; i--) {
				if (players[i] == null) {
					deletedKeys.Add(i);
				}
			}
			if (deletedKeys.Count > 0) {
				foreach (var k in deletedKeys) {
					players.RemoveAt(k);
				}
				deletedKeys.Clear();
			}

			foreach (UnitPlayer p in players) {
				yield return p;
			}
		}

		/// <summary>
		/// The non-generic enumerator forwards to the generic one, so it prunes in the same way.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
