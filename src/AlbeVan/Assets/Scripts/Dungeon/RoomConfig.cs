/*
 * A ScriptableObject describing one room: its floor polygon, wall and floor options, door areas,
 * spawn lists, lighting and gameplay flags. GetCopy and CopyContent duplicate a config, rebuilding
 * the door-area, floor-override and spawn collections from per-element copies so the two configs
 * do not share those elements. Several derived values are built lazily and cached: the RoomArea,
 * the door-prefab table, the isometric rotation quaternion and the projected vertices. iPos
 * projects room-plane points to isometric space and roomCoord maps them back. Wall, floor and door
 * queries are forwarded to roomStyle, which must be assigned before any of them is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Данные о цельной (в графе: полной) комнате.
/// </summary>
public class RoomConfig : ScriptableObject
{
	public string roomName = "New Room"; //не file name а этикета(только для редактора...)
	public RoomType type;
	public int layer; //на каком слое графа ссылается элемент графа на этот конфиг
	public bool noDuplicates; //не дублировать в мире.
	public int spawnPriority; //приоритет появления в зоне

	public int surroundingTilesWidth;

	public float xRot = 60f;
	public float zRot = 45f;
	public int floorTileRatio = 1;
	public bool floorFrame;

	public List<TileSpriteOverrideData> floorTileOverrides = new List<TileSpriteOverrideData>();

	public bool backWalls = true;
	public int backWallTileWidthRatio = 4;
	public int backgroundHeight;
	public int wallHeight = 2;

	public bool frontWalls = true;

	//скрыть на микромапе
	public bool hideMicromap;

	//строить рамку - для отладки - фантомная здоровенная стена, можно станцевать и прыгнуть.
	public bool buildFrame;

	public bool basement = true;
	public int basementTileWidthRatio = 4;
	/// <summary>
	/// Room polygon in grid units. Check requires at least four vertices, and area, rect and
	/// IsoVerts are all derived from this array.
	/// </summary>
	public Vector2[] floorVerts;
	//границы и двери в комнатах всегда выровнены по сетке и нормированы по ToGridUnit
	//координаты границ определяются кол-вом тайлов от вершин комнаты.
	public DoorArea[] doorAreas;

	//тайлсет на уровень

	public IsoRoomStyle roomStyle;
	//tileset для большинства комнат несет одинаковый набор тайлов, что способствует переиспользованию
	// префабов.

	public RoomObject[] roomProps;
	public RoomObject[] enemies;
	public RoomObject[] objects;

	public Color ambientLightColor = Color.white;
	public float ambientLightIntensity = 0.5f;
	public float globalContrast;	// фильтр контраста, применяемый над комнатой

	//если задано в дебаг режиме будет устанавливатся координата игрока для теста комнаты
	public bool setPlayerCoord;
	public bool isMultiplayerSpawnPoint; // точка возрождения в мультиплеере и наоборот убрать в синглплеере
	public Vector2 playerIniCoord;
	public bool dontShowPortal;

	public bool setPortalCoord;
	public Vector2 portalCoord;

	public bool dontAttachExtraRooms;
	public bool dontAttachExtraCorridors;

	public bool bossRoom;
	public Vector2 labelPos;

	public GamePlayEvents.GamePlayEvent[] onRoomEnterEvents = new GamePlayEvents.GamePlayEvent[0];

	[Space]
	[Header("Случайные спрайты на полу")]
	[Tooltip("Число пятен крови")]
	public int bloodSplatsFloorCount;
	[Tooltip("Число надписей (граффити)")]
	public int signsFloorCount;
	[Tooltip("Число больших неинтерактивных объектов")]
	public int largeFloorObjs;
	[Tooltip("Количество мелкого мусора (бумаги, листья, прочее)")]
	public int smallFloorObjs;

	[Header("Случайные спрайты на стенах")]
	[Tooltip("Количество объектов на стенах")]
	public int wallObjectsCount;

	[Header("Дополнительные случайные спрайты")]
	[Tooltip("Специальные рандомные объекты для зоны")]
	public RandomObjectList specRandObjs;

	[Space]
	[Header("Стартовый комикс")]
	[Tooltip("Комикс, который запустится при входе в комнату")]
	public GamePlayEvents.ComicsEvent comicsEvent;

	[Space]
	public bool isDisabled;

	/// <summary>
	/// Runtime caches that are not serialized. A copy made with Instantiate starts with these at
	/// their defaults and rebuilds them on first use.
	/// </summary>
	[NonSerialized]
	private RoomArea _area;

	[NonSerialized]
	private Dictionary<DoorOrientation, Door> doorPrefabs;
	[NonSerialized]
	private Quaternion isoRotQuat;
	[NonSerialized]
	private bool isoRotQuatPre;
	[NonSerialized]
	private Vector2[] isoVerts;
	[NonSerialized]
	private ThreadRandom random;
	[NonSerialized]
	private bool isCopiedInEditor;

	/// <summary>
	/// Clones the asset with Instantiate, then replaces every collection with new lists or arrays
	/// of element copies so the clone can be edited without touching the source's elements.
	/// </summary>
	public static RoomConfig GetCopy(RoomConfig r)
	{
		var res = Instantiate(r);
		
		// A null collection on the source is replaced with an empty one, so this call can modify
		// the source config as well as the copy.
		if (r.floorTileOverrides == null) r.floorTileOverrides = new List<TileSpriteOverrideData>();
		res.floorTileOverrides = new List<TileSpriteOverrideData>(r.floorTileOverrides.Count);
		for (int i = 0; i < r.floorTileOverrides.Count; i++)
		{
			var e = r.floorTileOverrides[i];
			// Null entries are dropped from the list, so the copy can be shorter than the source.
			// In the arrays below, a null entry leaves that slot null and keeps the same length.
			if (e == null) continue;
			res.floorTileOverrides.Add(e.GetCopy());
		}
		
		if (r.doorAreas == null) r.doorAreas = new DoorArea[0];
		res.doorAreas = new DoorArea[r.doorAreas.Length];
		for (int i = 0; i < r.doorAreas.Length; i++)
		{
			var e = r.doorAreas[i];
			if (e == null) continue;
			res.doorAreas[i] = e.GetCopy();
		}
		
		if (r.roomProps == null) r.roomProps = new RoomObject[0];
		res.roomProps = new RoomObject[r.roomProps.Length];
		for (int i = 0; i < r.roomProps.Length; i++)
		{
			var e = r.roomProps[i];
			if (e == null) continue;
			res.roomProps[i] = e.GetCopy();
		}

		if (r.enemies == null) r.enemies = new RoomObject[0];
		res.enemies = new RoomObject[r.enemies.Length];
		for (int i = 0; i < r.enemies.Length; i++)
		{
			var e = r.enemies[i];
			if (e == null) continue;
			res.enemies[i] = e.GetCopy();
		}
		
		if (r.objects == null) r.objects = new RoomObject[0];
		res.objects = new RoomObject[r.objects.Length];
		for (int i = 0; i < r.objects.Length; i++)
		{
			var e = r.objects[i];
			if (e == null) continue;
			res.objects[i] = e.GetCopy();
		}

		// Makes DoorPrefabs rebuild its table on every access for this copy instead of reusing a
		// cached one.
		res.isCopiedInEditor = true;
		return res;
	}

	/// <summary>
	/// Overwrites this config's serialized fields with those of c. Door areas, floor overrides and
	/// spawn objects get per-element copies, while roomStyle, specRandObjs and comicsEvent are
	/// shared by reference.
	/// </summary>
	public void CopyContent(RoomConfig c)
	{
		roomName = c.roomName;

		type = c.type;
		layer = c.layer;
		noDuplicates = c.noDuplicates;
		spawnPriority = c.spawnPriority;

		xRot = c.xRot;
		zRot = c.zRot;

		floorTileRatio = c.floorTileRatio;
		floorFrame = c.floorFrame;

		if (c.floorTileOverrides == null) c.floorTileOverrides = new List<TileSpriteOverrideData>();
		floorTileOverrides = new List<TileSpriteOverrideData>(c.floorTileOverrides.Count);
		for (int i = 0; i < c.floorTileOverrides.Count; i++)
		{
			var e = c.floorTileOverrides[i];
			if (e == null) continue;
			floorTileOverrides.Add(e.GetCopy());
		}

		backWalls = c.backWalls;
		backWallTileWidthRatio = c.backWallTileWidthRatio;

		wallHeight = c.wallHeight;

		frontWalls = c.frontWalls;

		basement = c.basement;
		basementTileWidthRatio = c.basementTileWidthRatio;
		backgroundHeight = c.backgroundHeight;
		hideMicromap = c.hideMicromap;
		buildFrame = c.buildFrame;

		// Vector2 is a struct, so cloning the array fully separates the two vertex lists.
		floorVerts = (Vector2[]) c.floorVerts.Clone();

		if (c.doorAreas == null) c.doorAreas = new DoorArea[0];
		doorAreas = new DoorArea[c.doorAreas.Length];
		for (int i = 0; i < c.doorAreas.Length; i++)
		{
			var e = c.doorAreas[i];
			if (e == null) continue;
			doorAreas[i] = e.GetCopy();
		}

		roomStyle = c.roomStyle;

		if (c.roomProps == null) c.roomProps = new RoomObject[0];
		roomProps = new RoomObject[c.roomProps.Length];
		for (int i = 0; i < c.roomProps.Length; i++)
		{
			var e = c.roomProps[i];
			if (e == null) continue;
			roomProps[i] = e.GetCopy();
		}

		if (c.enemies == null) c.enemies = new RoomObject[0];
		enemies = new RoomObject[c.enemies.Length];
		for (int i = 0; i < c.enemies.Length; i++)
		{
			var e = c.enemies[i];
			if (e == null) continue;
			enemies[i] = e.GetCopy();
		}

		if (c.objects == null) c.objects = new RoomObject[0];
		objects = new RoomObject[c.objects.Length];
		for (int i = 0; i < c.objects.Length; i++)
		{
			var e = c.objects[i];
			if (e == null) continue;
			objects[i] = e.GetCopy();
		}

		surroundingTilesWidth = c.surroundingTilesWidth;

		ambientLightColor = c.ambientLightColor;
		ambientLightIntensity = c.ambientLightIntensity;
		globalContrast = c.globalContrast;

		setPlayerCoord = c.setPlayerCoord;
		isMultiplayerSpawnPoint = c.isMultiplayerSpawnPoint;
		playerIniCoord = c.playerIniCoord;
		dontShowPortal = c.dontShowPortal;
		setPortalCoord = c.setPortalCoord;
		portalCoord = c.portalCoord;
		dontAttachExtraCorridors = c.dontAttachExtraCorridors;
		dontAttachExtraRooms = c.dontAttachExtraRooms;
		bossRoom = c.bossRoom;
		labelPos = c.labelPos;

		// Array clone only: the new array holds the same event instances as c, unlike the
		// collections above, which are copied element by element.
		onRoomEnterEvents = (GamePlayEvents.GamePlayEvent[]) c.onRoomEnterEvents.Clone();

		bloodSplatsFloorCount = c.bloodSplatsFloorCount;
		signsFloorCount = c.signsFloorCount;
		largeFloorObjs = c.largeFloorObjs;
		smallFloorObjs = c.smallFloorObjs;

		wallObjectsCount = c.wallObjectsCount;

		specRandObjs = c.specRandObjs;

		comicsEvent = c.comicsEvent;

		isDisabled = c.isDisabled;
	}

	/// <summary>
	/// Hands the same generator to roomStyle, so roomStyle must be assigned before this is called.
	/// </summary>
	public void SetThreadRandom(ThreadRandom random)
	{
		this.random = random;
		roomStyle.SetThreadRandom(random);
	}

	/// <summary>
	/// Built from floorVerts and roomName on first access and then kept. Later edits to floorVerts
	/// are not reflected in it.
	/// </summary>
	public RoomArea area
	{
		get
		{
			if (_area == null)
				_area = new RoomArea(floorVerts, roomName);
			return _area;
		}
	}

	/// <summary>
	/// Logs problems instead of throwing: an empty name, fewer than four floor vertices, or no
	/// roomStyle.
	/// </summary>
	public void Check()
	{
		if (string.IsNullOrEmpty(roomName))
			Debug.LogError("Room name is empty");
		if (floorVerts.Length < 4) Err("contains less than 4 floor verts");
		if (!roomStyle)
			Err("contains no base style");
	}

	/// <summary>
	/// Orientation-to-prefab table read from roomStyle. It is cached for normal configs but rebuilt
	/// on each access for editor copies made by GetCopy.
	/// </summary>
	private Dictionary<DoorOrientation, Door> DoorPrefabs
	{
		get
		{
			if (doorPrefabs == null || isCopiedInEditor)
			{
				doorPrefabs = new Dictionary<DoorOrientation, Door>();
				doorPrefabs[DoorOrientation.Bottom] = roomStyle.bottomDoor;
				doorPrefabs[DoorOrientation.Right] = roomStyle.rightDoor;
				doorPrefabs[DoorOrientation.Top] = roomStyle.topDoor;
				doorPrefabs[DoorOrientation.Left] = roomStyle.leftDoor;
			}
			return doorPrefabs;
		}
	}

	public int FrontWallWidthRatio(RoomBorderOrientation o)
	{
		switch (o)
		{
			case RoomBorderOrientation.Left:
				return roomStyle.leftWallsTileRatio;
			case RoomBorderOrientation.Right:
				return roomStyle.rightWallsTileRatio;
			case RoomBorderOrientation.Upper:
				return roomStyle.upperWallsTileRatio;
			case RoomBorderOrientation.Lower:
				return roomStyle.bottomWallsTileRatio;
		}

		// Any orientation other than the four handled above gets a width ratio of 1.
		return 1;
	}

	public int BackWallRowHeight
	{
		get { return roomStyle.backWallRowHeight; }
	}

	public bool IsEnemies
	{
		get { return enemies != null && enemies.Length > 0; }
	}

	/// <summary>
	/// True when bossRoom is set, or when any enemy prefab has a MonsterSpawnPoint or a UnitEnemy
	/// whose role is MiniBoss or BigBoss. The spawn point is checked before the unit.
	/// </summary>
	public bool IsBoss
	{
		get
		{
			if (bossRoom)
				return true;
			foreach (var roomObject in enemies)
			{
				MonsterSpawnPoint spawnPoint = roomObject.prefab.GetComponent<MonsterSpawnPoint>();
				if (spawnPoint != null)
				{
					if (spawnPoint.monsterRole == EnemyRole.MiniBoss || spawnPoint.monsterRole == EnemyRole.BigBoss)
						return true;
				}
				UnitEnemy component = roomObject.prefab.GetComponent<UnitEnemy>();
				if (component != null)
				{
					if (component.monsterRole == EnemyRole.MiniBoss || component.monsterRole == EnemyRole.BigBoss)
						return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The quaternion is built from xRot and zRot once and then cached, so pass recalcQuaternion
	/// after changing those angles. Example with the defaults 60 and 45: the z rotation turns (1,0)
	/// into about (0.707,0.707,0), then the x rotation gives about (0.707,0.354,0.612), and the
	/// Vector2 result keeps only (0.707,0.354).
	/// </summary>
	public Vector2 iPos(float x, float y, bool recalcQuaternion = false)
	{
		if (!isoRotQuatPre || recalcQuaternion)
		{
			isoRotQuat = Quaternion.Euler(xRot, 0, zRot);
			isoRotQuatPre = true;
		}

		return isoRotQuat * new Vector3(x, y);
	}

	public Vector2 iPos(Vector2 c)
	{
		return iPos(c.x, c.y);
	}

	public bool isUnique
	{
		get { return noDuplicates || isDisabled; }
	}

	/// <summary>
	/// Projected once through iPos and then cached. It uses whatever quaternion iPos has cached at
	/// that moment.
	/// </summary>
	public Vector2[] IsoVerts
	{
		get
		{
			if (isoVerts == null)
			{
				isoVerts = new Vector2[floorVerts.Length];
				for (int i = 0; i < floorVerts.Length; i++)
				{
					isoVerts[i] = iPos(floorVerts[i]);
				}
			}

			return isoVerts;
		}
	}

	public Sprite RandomFloorSprite
	{
		get { return roomStyle.RandomFloorSprite; }
	}

	public float FloorGlossiness
	{
		get { return roomStyle.floorGlossiness; }
	}

	public SpriteProps[] WallObjects
	{
		get { return roomStyle.wallObjects; }
	}

	public GameObject GetRandomLeftBackWall(int row)
	{
		return roomStyle.GetBackWall(true, row);
	}

	public GameObject GetRandomRightBackWall(int row)
	{
		return roomStyle.GetBackWall(false, row);
	}

	public void ResetBackWallIndexes()
	{
		roomStyle.ResetBackWallIndexes();
	}

	public GameObject FrontWall(RoomBorderOrientation o)
	{
		return roomStyle.GetFrontWall(o);
	}

	public GameObject Basement(RoomBorderOrientation o)
	{
		return roomStyle.GetBasement(o);
	}

	public Sprite FloorFrameSprite(RoomBorderOrientation o)
	{
		return roomStyle.GetFloorFrameSprite(o);
	}
	
	/// <summary>
	/// Uses the RoomArea's rectangle once area has been built, otherwise the bounding rectangle of
	/// floorVerts.
	/// </summary>
	public Rect rect
	{
		get
		{
			if (_area != null)
				return _area.rect;
			return LineHelper.GetMinRect(floorVerts);
		}
	}

	//находит на карте вершину (по 2d изометрической проекции)
	public Vector2 roomCoord(Vector2 isoCoord)
	{		
		Vector2 tmpCoord;

		// Undoes iPos: stretches y by 1/cos(xRot), then rotates by -zRot. With the defaults,
		// (0.707,0.354) becomes (0.707,0.707), which rotates back to (1,0).
		if (Application.isPlaying)
		{
			tmpCoord = new Vector2(isoCoord.x, isoCoord.y / Mathf.Cos(xRot * Mathf.Deg2Rad));
			return Quaternion.Euler(0, 0, -zRot) * tmpCoord;
		}
		
		// Degrees-to-radians factor, since 4*atan(1) is pi. The editor path does this in double
		// precision, while play mode uses Mathf.
		var pi = 4.0 * Math.Atan(1) / 180;

		tmpCoord = new Vector2(isoCoord.x, (float)(isoCoord.y / Math.Cos(xRot * pi)));

		return Quaternion.Euler(0, 0, -zRot) * tmpCoord;
	}

	public int SurroundingTilesWidth
	{
		get
		{
			// A width of zero or less falls back to 50 tiles.
			if (surroundingTilesWidth <= 0)
				return 50;

			return surroundingTilesWidth;
		}
	}

	//Rect с учетом сдвига точки отсчета

	public Rect TranslatedRect(Vector2 pos)
	{
		// Keeps the room's size but places the rectangle's corner at pos, discarding the original
		// offset.
		Rect r = rect;
		return new Rect(pos, r.size);
	}

	private void Err(string e)
	{
		Debug.LogError("Room " + roomName + ": " + e);
	}

	public Door GetDoorPrefabFromStyle(DoorOrientation dor)
	{
		return DoorPrefabs[dor];
	}

	/// <summary>
	/// Достает префаб двери по конфигурации комнаты для passageOrientation
	/// переопределяет дверь префабом из DoorArea если он там задан
	/// </summary>
	public Door GetDoorPrefab(DoorArea da)
	{
		// A door area's own prefab wins; otherwise the style's door for that orientation is used.
		if (da.prefabOverride != null)
			return da.prefabOverride;

		return DoorPrefabs[da.orientation];
	}

	public int GetDoorPassageSize(DoorOrientation dor)
	{
		var prefab = DoorPrefabs[dor];
		return prefab.passageSize;
	}

	public int GetDoorShiftStep(DoorOrientation dor)
	{
		var prefab = DoorPrefabs[dor];
		return prefab.shiftStep;
	}

	//комплект обязательных дверей с исключением если генератор работает для пытаемой
	public DoorArea[] GetObligatoryDoors(DoorArea exceptArea = null)
	{
		var res = new List<DoorArea>();
		foreach (var a in doorAreas)
		{
			// A door area is included when it is decorative, when it is obligatory with a
			// corridor, or when its obligState is anything other than NonObligatoryOpen.
			// exceptArea is compared by reference.
			if (a.isDecorative || (a.isObligatory && !a.noCorridor || a.obligState != DoorObligState.NonObligatoryOpen))
				if (a != exceptArea)
					res.Add(a);
		}

		return res.ToArray();
	}

	public TileSpriteOverrideData GetFloorSpriteOverride(int xCoord, int yCoord)
	{
		// List.Find returns the first override at those tile coordinates, or null if there is
		// none.
		return floorTileOverrides.Find(x => x.x == xCoord && x.y == yCoord);
	}
}
