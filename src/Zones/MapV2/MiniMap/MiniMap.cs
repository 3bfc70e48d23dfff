/*
 * Draws the generated zone as an isometric UI map built from line-renderer outlines, polygon fills
 * and icon images, shared between this full-screen scrollable map and the small MicroMap. Build
 * stores the generation state, resolves scene references and prefabs once, and draws every room
 * and corridor into a Contents transform. It then subscribes to room-enter and door-open events
 * and starts a coroutine that refreshes player, portal and enemy markers every updateTime seconds.
 * Rooms and corridors are cached as MappedRoom and MappedCorridor entries, so later passes of
 * DrawRooms and DrawCorridors only recolour, show or hide them. The showingMiniMap flag selects
 * palette, zoom and viewport size for every helper, and all positions go through Tile2MapIso into
 * pixels relative to totalRect.
 */
using Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using UIPolygonLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using ZoneGeneration;

public class MiniMap : UIScreenTemplate
{
    /// <summary>
    /// When true, rooms and corridors are drawn even outside the viewport test and are tinted green
    /// if the test passes and red if it fails, so the culling can be checked visually.
    /// </summary>
    bool debugViewport = false;
    /// <summary>
    /// Zoom applied by the previous SetZoom call. Cursor-anchored zooming divides the current
    /// Contents offset by it to recover unscaled map coordinates before applying the new zoom.
    /// </summary>
    float prevZoom = 1;

    [Tooltip("Промежуток между обновлениями карты, сек")] public float updateTime = 0.50f;
    /// <summary>
    /// Used when only one room of a corridor is shown: a slice this many tiles long is cut from the
    /// shown side, then widened to at least 2 tiles by BroadenCorridor.
    /// </summary>
    [Tooltip("Размер частично показываемого коридора, тайлов")] public int partialCorridorLength = 2;

    [Header("Евристика")]
    [Tooltip("Фактор увеличения. Увеличение это фактор, возведенный в степень равную текущей ступени увеличения")]
    public float zoomFactor = 1.5f;
    [Tooltip("Максимальная ступень увеличения")]
    public int maxZoomStep;
    [Tooltip("Минимальная ступень увеличения")]
    public int minZoomStep = -3;
    [Tooltip("Начальная ступень увеличения")]
    public int startZoomStep = -1;
    /// <summary>
    /// Horizontal wall offset returned by CorridorCornerShift; its vertical counterpart there is a
    /// fixed 0.5 tile.
    /// </summary>
    const float XVertCrdrTlShft = .25f;
    [Tooltip("Чувствительность к промотке кнопками движения, юнитов/сек")]
    public float panSpeed = 300f;
    /// <summary>
    /// In micro-map mode rooms whose MinRect height, or corridors whose rect height, reach 24 tiles
    /// count as inside the viewport without testing their corners.
    /// </summary>
    const int MicroMapAlwaysVisibleHeightTres = 24;

    [Space(20), Header("Цвета")]
    [Tooltip("Базовый цвет комнаты")]
    public Color baseRoomColor = Color.black;
    [Tooltip("Цвет посещенной комнаты")]
    public Color visitedRoomColor = Color.grey;
    [Tooltip("Цвет секретной комнаты")]
    public Color secretRoomColor = Color.red;
    [Tooltip("Цвет комнаты босса")]
    public Color bossRoomColor = Color.yellow;
    [Tooltip("Альфа заливки")]
    public float fillAlpha = 0.15f;
    [Tooltip("Альфа заливки коридоров")]
    public float corrAlpha = 0.5f;
    [Tooltip("Цвет здания")]
    public Color buildingColor = Color.red;
    [Tooltip("Альфа заливки здания")]
    public float buildingAlpha = 0.15f;
    [Tooltip("Цвет коридоров")]
    public Color corridorColor = Color.white;
    [Tooltip("Цвет значков")]
    public Color symbolColor = Color.red;
    [Tooltip("Цвет значка локального игрока")]
    public Color localPlayerColor = Color.white;
    [Tooltip("Цвет значка удаленного игрока")]
    public Color remotePlayerColor = Color.white;
    [Tooltip("Цвет значка квеста")]
    public Color questMarkColor = Color.red;
    [Tooltip("Прибавка к яркости для текущей комнаты")]
    public int curRoomVInc = 20;
    [Tooltip("Вычитание из насыщенности для посещенной секретной комнаты")]
    public int visSecSDec = 70;
    /// <summary>
    /// X offset, in tiles, of the extra closing point DrawRooms appends after the last outline
    /// vertex.
    /// </summary>
    const float RoomPolyEndPointXShft = 0.5f;
    [Space(20), Header("Сдвиг знака вопроса от коридоров, тайлов")]
    public float qShift = 4f;

    [Space(20), Header("Подсказки по кнопкам"), Tooltip("Выход")]
    public DesciptionKey closeButtonDescription;
    [Tooltip("Увеличение")]
    public DesciptionKey zoomInButtonDescription;
    [Tooltip("Уменьшение")]
    public DesciptionKey zoomOutButtonDescription;
    [Tooltip("Обозначения")]
    public DesciptionKey legendButtonDescription;

    /// <summary>
    /// Read-only view of showAll, which only ShowAll and ToggleShowAll change.
    /// </summary>
    public bool isShowingAll
    {
        get { return showAll; }
    }
    /// <summary>
    /// Set in Awake; if several maps awaken, the last one is what Instance returns.
    /// </summary>
    private static MiniMap instance;

    /// <summary>
    /// Set once at the end of InitMap; ShowHide does nothing until then.
    /// </summary>
    private bool isInit = false;
    /// <summary>
    /// Cleared at the start of DrawMap and by Invalidate; object add/remove calls and UpdateMap
    /// return early while it is false.
    /// </summary>
    private bool isBuilt = false;
    /// <summary>
    /// True between ShowMinimap and Hide. Palette, zoom and viewport helpers read it to choose
    /// between this map's settings and MicroMap's.
    /// </summary>
    private bool showingMiniMap = false;
    private bool isShowingLegend = false;
    private bool showAll = false;
    /// <summary>
    /// Kept as a float, but ZoomIn, ZoomOut and SetZoomStep only move it in whole steps within
    /// minZoomStep..maxZoomStep.
    /// </summary>
    private float zoomStep;

    ZoneManager zoneManager;
    ZoneGeneration.ZoneGenerationManager zoneGenManager;
    /// <summary>
    /// Generation state whose rooms and corridors lists are walked on every redraw; Build and
    /// Rebuild replace it.
    /// </summary>
    ZoneGeneration.ZoneGenerationState zgs;

    /// <summary>
    /// Supplies colours, scale and viewport size whenever the full map is not showing.
    /// </summary>
    MicroMap microMap;

    /// <summary>
    /// Bounding rectangle of rooms and corridors in tile units, enlarged by ContentGap; Tile2Map
    /// measures every coordinate from its min corner.
    /// </summary>
    Rect totalRect;

    Transform paper;
    Transform contents;
    Transform viewport;
    RectTransform viewportRT;
    /// <summary>
    /// totalRect size times tileUnitsToMapPixelsRatio. Tile2Map subtracts half of it so the map is
    /// centred on Contents' local origin.
    /// </summary>
    Vector2 contentSize;
    RectTransform contentTrans;
    /// <summary>
    /// Captured once in InitMap from the viewport's rect.
    /// </summary>
    Vector2 viewportSize;
    ScrollRect scrollRect;

    Transform localPlayer;
    RawImage localPlayerIcon;

    /// <summary>
    /// Zone tile of the local player after snapping to floor; CenterOnRoom centres on it in
    /// micro-map mode.
    /// </summary>
    RoomCoord localPlayerCoord;

    /// <summary>
    /// Filled lazily by GetMappedRoom and replaced with an empty dictionary by DrawMap. Whether a
    /// key exists before a pass tells DrawRooms if the room's geometry still has to be built.
    /// </summary>
    Dictionary<Room, MappedRoom> rooms;

    /// <summary>
    /// Filled lazily by GetMappedCorridor, keyed by disposition, and reset by DrawMap.
    /// </summary>
    Dictionary<CorridorDisposition, MappedCorridor> corridors;

    Transform roomsContainer;
    Transform corridorsContainer;
    Transform playerContainer;

    Text mapTitle;

    Transform labelContainer;
    /// <summary>
    /// Only ShowAll in debug mode changes this; labels and seed become visible only while it is
    /// true and the full map is showing.
    /// </summary>
    bool showLabels = false;
    Text seed;

    MiniMapLegend legend;
    PlayerActionKey keyInput;
    MiniMapDrag miniMapDragHandler;

    /// <summary>
    /// Each UpdateMapTimer run starts its successor and stores it here, so this always holds the
    /// latest iteration for Build to stop.
    /// </summary>
    Coroutine mapUpdateCoroutine;

    GameObject questionPrefab;
    GameObject enemyPrefab;
    GameObject bossPrefab;
    GameObject chestPrefab;
    GameObject pickableObjPrefab;
    GameObject questObjPrefab;
    GameObject shopPrefab;
    GameObject infoShopPrefab;
    GameObject zoneEnterPrefab;
    GameObject portalPrefab;
    GameObject checkpointPrefab;
    GameObject altarPrefab;
    /// <summary>
    /// Prefab with a UILineRendererList, used for room outlines, corridor walls and building
    /// borders.
    /// </summary>
    GameObject lineRenderer;
    /// <summary>
    /// Prefab with a UIPolygon, used for room, corridor and building fills.
    /// </summary>
    GameObject fillRenderer;
    GameObject roomLabelPrefab;
    GameObject playerPrefab;

    /// <summary>
    /// Resources folder prefix shared by every prefab loaded in InitMap.
    /// </summary>
    const string rPath = "UI/ZoneMap/";

    /// <summary>
    /// One tile spans 10 map pixels before zoom; a 40 by 30 tile totalRect gives 400 by 300 pixels
    /// of content.
    /// </summary>
    const float tileUnitsToMapPixelsRatio = 10.00f;
    /// <summary>
    /// Margin handed to LineHelper.EnlargeRect around the rooms-and-corridors rectangle before
    /// sizing the content.
    /// </summary>
    const float ContentGap = 10f;
    const float RoomLineThickness = 5f;
    const float CorridorLineThickness = 5f;

    private void Awake()
    {
        // Instance is usable from Awake on, before Build has run.
        instance = this;
    }

    public static MiniMap Instance { get => instance; }

    private void Update()
    {
        // Only the legend toggle is polled here; zoom and pan arrive through the OnMapInput
        // subscription made in Show.
        if (!showingMiniMap)
        {
            return;
        }

        if (keyInput.legend.WasReleased)
        {
            if (!isShowingLegend)
            {
                LegendShow();
            }
            else
            {
                LegendHide();
            }
        }
    }
    /// <summary>
    /// Entry point after generation. InitMap has to run before DrawMap because it resolves the
    /// containers and prefabs DrawMap instantiates into; a null state leaves everything untouched.
    /// </summary>
    public void Build(ZoneGeneration.ZoneGenerationState zoneGenerationState)
    {
        if (zoneGenerationState == null)
        {
            return;
        }
        zgs = zoneGenerationState;
        InitMap();

        System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
        DrawMap();
        // Elapsed milliseconds divided by 1000 so the log shows seconds.
        print("Built minimap. Took " + (sw.ElapsedMilliseconds / 1000.0f).ToString() + " s");

        // After this, every room entry triggers a visibility redraw and recentring through
        // OnPlayerRoomEnter.
        zoneManager.OnEnterRoom += OnPlayerRoomEnter;
        Door.OnDoorOpen += OnDoorOpen;

        // Hands the shared Contents transform to the micro map after the map has been drawn into
        // it.
        microMap.Init(contents);

        // Stopping the stored handle first keeps a repeated Build from running two refresh loops
        // at once.
        if (mapUpdateCoroutine != null)
        {
            StopCoroutine(mapUpdateCoroutine);
        }
        mapUpdateCoroutine = StartCoroutine(UpdateMapTimer());
    }

    /// <summary>
    /// The room is the nearest Room component above the transform; AddObj ignores the call when
    /// none is found.
    /// </summary>
    public void AddPickableObj(Transform transform)
    {
        if (!isBuilt)
        {
            return;
        }

        Room room = transform.GetComponentInParent<Room>();
        AddObj(MapObjType.Pickable, room, transform);
    }

    /// <summary>
    /// Unlike AddPickableObj, the room lookup also searches inactive parents.
    /// </summary>
    public void AddQuestObject(Transform transform)
    {
        if (!isBuilt)
        {
            return;
        }

        DebugHelper.Orange("Adding quest object to map: " + transform.name);
        Room room = GetRoomInParent(transform);
        AddObj(MapObjType.Quest, room, transform);
    }

    private Room GetRoomInParent(Transform t)
    {
        // includeInactive is true, and the first element is the Room closest to the transform.
        Room[] rs = t.GetComponentsInParent<Room>(true);
        if (rs == null || rs.Length == 0)
            return null;
        return rs[0];
    }

    /// <summary>
    /// Needs a prior Build, since it uses references resolved by InitMap. It switches into full-map
    /// mode, destroys every drawn child, redraws, then leaves full-map mode and shows the micro
    /// map.
    /// </summary>
    public void Rebuild(ZoneGeneration.ZoneGenerationState zoneGenerationState)
    {
        zgs = zoneGenerationState;
        ShowMinimap();
        Clear();
        DrawMap();
        Hide();
        MicroMap.Instance.ShowHide(true);
    }

    private void OnDestroy()
    {
        // Door.OnDoorOpen is a static event, so without this a destroyed map would keep receiving
        // door callbacks.
        Door.OnDoorOpen -= OnDoorOpen;
    }

    /// <summary>
    /// Moves Contents so a chosen point sits at the centre of its parent: the current location's
    /// MinRect centre on the full map, the player's tile on the micro map. The point is negated and
    /// scaled by zoom.
    /// </summary>
    public void CenterOnRoom()
    {
        float zoom = GetZoom();
        Vector2 playerPos;
        if (showingMiniMap)
        {
            ILocation actualLocation = zoneManager.actualLocation;
            Rect roomMinRect = actualLocation.MinRect;
            playerPos = Tile2MapIso(actualLocation.GlobalPos + roomMinRect.center);
        }
        else
        {
            playerPos = Tile2MapIso(localPlayerCoord);
        }
        float x = -playerPos.x * zoom;
        float y = -playerPos.y * zoom;
        // On the full map the offset is clamped so the content edges do not move inside the
        // viewport, and an axis smaller than the viewport is centred. Example: content 600 wide at
        // zoom 1.5 is 900 wide; with an 800 pixel viewport x is clamped to -50..50.
        if (showingMiniMap)
        {
            Vector2 zoomedMapSize = contentSize * zoom;
            Vector2 vpSz = GetViewportSize();
            if (zoomedMapSize.x > vpSz.x)
            {
                x = Mathf.Clamp(x, (-zoomedMapSize.x + vpSz.x) / 2f, (zoomedMapSize.x - vpSz.x) / 2f);
            }
            else
            {
                x = 0f;
            }
            if (zoomedMapSize.y > vpSz.y)
            {
                y = Mathf.Clamp(y, (-zoomedMapSize.y + vpSz.y) / 2f, (zoomedMapSize.y - vpSz.y) / 2f);
            }
            else
            {
                y = 0f;
            }
        }
        contents.localPosition = new Vector2(x, y);
    }

    /// <summary>
    /// Blocks object add/remove calls and UpdateMap until the next DrawMap sets isBuilt again.
    /// </summary>
    public void Invalidate()
    {
        isBuilt = false;
    }

    public bool IsShowing { get { return showingMiniMap; } }

    public void RemoveObject(Transform transform)
    {
        if (!isBuilt)
        {
            return;
        }

        Room room = transform.GetComponentInParent<Room>();
        if (room == null)
        {
            return;
        }
        // GetMappedRoom creates an empty entry if the room was never mapped;
        // MappedRoom.RemoveObject then removes only the first entry for this transform and
        // destroys its icon.
        MappedRoom mappedRoom = GetMappedRoom(room);
        mappedRoom.RemoveObject(transform);
    }

    public void ShowHide(bool state)
    {
        // Calls made before InitMap has run are ignored.
        if (!isInit)
        {
            return;
        }

        if (state)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public void ToggleShowAll(bool debugMode = false)
    {
        ShowAll(!showAll, debugMode);
    }

    /// <summary>
    /// Flips the reveal-everything mode and reruns room and corridor visibility together with the
    /// player colours. In debug mode the room labels follow the same state.
    /// </summary>
    public void ShowAll(bool state, bool debugMode = false)
    {
        System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();

        showAll = state;
        if (debugMode)
        {
            showLabels = showAll;
        }
        DrawRooms();
        DrawCorridors();
        ChangeLocalPlayerColor();
        ChangeRemotePlayersColor();
        if (debugMode)
        {
            if (showLabels)
            {
                ShowLabels();
            }
            else
            {
                HideLabels();
            }
        }

        sw.Stop();
        print("Toggle show all: took " + sw.ElapsedMilliseconds.ToString() + " ms");
    }

    /// <summary>
    /// Reapplies the palette chosen by showingMiniMap to rooms, corridors and player icons without
    /// changing what is revealed.
    /// </summary>
    public void UpdateColors()
    {
        DrawRooms();
        DrawCorridors();
        ChangeLocalPlayerColor();
        ChangeRemotePlayersColor();
    }

    /// <summary>
    /// Each room has at most one enemy icon: the boss prefab for boss rooms, the enemy prefab
    /// otherwise, placed by GetEnemyPos away from other markers.
    /// </summary>
    private void AddEnemy(Room room)
    {
        MappedRoom mappedRoom = GetMappedRoom(room);
        if (mappedRoom.enemy != null)
        {
            return;
        }
        GameObject g = Instantiate(room.IsBoss ? bossPrefab : enemyPrefab);
        Transform gt = g.transform;
        gt.SetParent(mappedRoom.container, false);
        gt.localPosition = Tile2MapIso(GetEnemyPos(room));
        RawImage ri = g.GetComponent<RawImage>();
        ri.color = GetSymbolColor();
        mappedRoom.enemy = ri;
    }

    /// <summary>
    /// At most one portal icon per room. Its coordinate is stored so IsCloseObjs can keep the enemy
    /// icon away from it.
    /// </summary>
    private void AddPortal(Room room)
    {
        MappedRoom mappedRoom = GetMappedRoom(room);
        if (mappedRoom.portal != null)
        {
            return;
        }
        GameObject g = Instantiate(portalPrefab);
        Transform gt = g.transform;
        gt.SetParent(mappedRoom.container, false);
        Vector2 portalCoordWC = room.PortalCoordWC;
        // PortalCoordWC is treated as room-local here and snapped to the nearest floor tile within
        // one tile.
        RoomCoord rc = Snap2FloorTileLocal(room, portalCoordWC);
        gt.localPosition = Tile2MapIso(rc);
        RawImage ri = g.GetComponent<RawImage>();
        ri.color = GetSymbolColor();
        mappedRoom.portal = new MappedPortal() { icon = ri, coord = portalCoordWC };
    }

    /// <summary>
    /// Creates an icon for a world object inside a room's container and records it in the room's
    /// mappedObjs. It returns null for NotMapped, a null room or transform, or a duplicate.
    /// </summary>
    private MappedRemovableObj AddObj(MapObjType type, Room room, Transform transform)
    {
        if (type == MapObjType.NotMapped || room == null || transform == null)
        {
            return null;
        }
        MappedRoom mappedRoom = GetMappedRoom(room);
        // Quest marks are deduplicated by transform and type, so an object already mapped as
        // something else can still get a quest mark; other types are rejected once the transform
        // has any entry.
        if (type != MapObjType.Quest)
        {
            if (mappedRoom.ContainsObj(transform))
            {
                return null;
            }
        }
        else
        {
            if (mappedRoom.ContainsObj(transform, MapObjType.Quest))
            {
                return null;
            }
        }
        GameObject prefab = null;
        // Exact snaps the object's own position to a floor tile; Center places shops at the middle
        // of the room's rectangle.
        ObjLocationType objLocType = ObjLocationType.Exact;
        switch (type)
        {
            case MapObjType.RemotePlayer:
                prefab = playerPrefab;
                break;
            case MapObjType.Shop:
                prefab = shopPrefab;
                objLocType = ObjLocationType.Center;
                break;
            case MapObjType.InfoShop:
                prefab = infoShopPrefab;
                objLocType = ObjLocationType.Center;
                break;
            case MapObjType.Checkpoint:
                prefab = checkpointPrefab;
                break;
            case MapObjType.Chest:
                prefab = chestPrefab;
                break;
            case MapObjType.Pickable:
                prefab = pickableObjPrefab;
                break;
            case MapObjType.Quest:
                prefab = questObjPrefab;
                break;
            case MapObjType.Altar:
                prefab = altarPrefab;
                break;
        }
        GameObject g = Instantiate(prefab);
        Transform gt = g.transform;
        gt.SetParent(mappedRoom.container, false);
        // The icon is named after the prefab and the world object, with both clone suffixes
        // removed, so it can be identified in the hierarchy.
        gt.gameObject.name = SubstrEx.RemoveCloneMark(gt.gameObject.name) + "_" + SubstrEx.RemoveCloneMark(transform.name);
        if (objLocType == ObjLocationType.Center)
        {
            // Room zone position plus the config rect centre, less half a tile; e.g. ZonePos
            // (10,20) and centre (4,3) give tile (13.5, 22.5) before projection.
            Vector2 z = room.ZonePos;
            Vector2 c = room.config.rect.center;
            gt.localPosition = Tile2MapIso(new Vector2(z.x + c.x - 0.5f, z.y + c.y - 0.5f));
        }
        else
        {
            // World position becomes a room coordinate via the config, CPos subtracts the zone
            // origin, and Snap2FloorTile moves it onto the nearest floor tile.
            RoomCoord rc = Snap2FloorTile(room, CPos(room.config.roomCoord(transform.position)));
            g.transform.localPosition = Tile2MapIso(rc);
        }
        RawImage ri = g.GetComponent<RawImage>();
        // Quest icons use the quest-mark colour; every other type uses the symbol colour.
        if (type != MapObjType.Quest)
        {
            ri.color = GetSymbolColor();
        }
        else
        {
            ri.color = GetQuestMarkColor();
        }

        MappedRemovableObj mo = new MappedRemovableObj()
        {
            type = type,
            worldTransform = transform,
            mappedObject = transform.gameObject,
            icon = ri
        };
        mappedRoom.mappedObjs.Add(mo);
        return mo;
    }

    /// <summary>
    /// Looks only at direct children of the container. Active quest items are mapped themselves,
    /// while complex ones contribute their nested quest items instead.
    /// </summary>
    private void AddQuestObjsFromContainer(MappedRoom mappedRoom, Transform container)
    {
        foreach (Transform t in container)
        {
            RoomItem comp = t.GetComponent<RoomItem>();
            if (comp == null)
            {
                continue;
            }

            if (t.gameObject.activeSelf && comp.isQuestObject)
            {
                if (!comp.isComplex)
                {
                    AddObj(MapObjType.Quest, mappedRoom.room, t);
                }
                else
                {
                    AddQuestObjsFromChildren(t, mappedRoom.room);
                }
            }
        }
    }

    private void AddQuestObjsFromChildren(Transform objTrans, Room room)
    {
        // GetComponentsInChildren also returns the root's own component and, by default, skips
        // inactive children, hence the check against objTrans below.
        foreach (RoomItem item in objTrans.GetComponentsInChildren<RoomItem>())
        {
            Transform child = item.transform;
            if (child == objTrans)
            {
                continue;
            }

            if (item.isQuestObject)
            {
                AddObj(MapObjType.Quest, room, child);
            }
        }
    }

    private void AddLocalPlayer()
    {
        // The local player icon goes into the Player container, apart from room containers, so
        // room visibility changes never hide it.
        GameObject go = Instantiate(playerPrefab);
        localPlayer = go.transform;
        localPlayer.SetParent(playerContainer, false);
        RawImage ri = go.GetComponent<RawImage>();
        ri.color = GetLocalPlayerColor();
        localPlayerIcon = ri;
    }

    /// <summary>
    /// Broadens rectangle such that it would be at least 2 tiles wide or tall, depending 
    /// on the direction of corridor.
    /// </summary>
    Rect BroadenCorridor(Rect r, LineDir direction)
    {
        // Adds half a tile on each side across the corridor when it is thinner than 2 tiles; a
        // horizontal rect with y from 3 to 4 becomes y from 2.5 to 4.5.
        if (direction == LineDir.Horizontal)
        {
            if (r.yMax - r.yMin < 2f)
            {
                return Rect.MinMaxRect(r.xMin, r.yMin - 0.5f, r.xMax, r.yMax + 0.5f);
            }
            else return r;
        }
        else
        {
            if (r.xMax - r.xMin < 2f)
            {
                return Rect.MinMaxRect(r.xMin - 0.5f, r.yMin, r.xMax + 0.5f, r.yMax);
            }
            else return r;
        }
    }
    private void ChangeLocalPlayerColor()
    {
        // Requires AddLocalPlayer to have run, which DrawMap does before any caller can reach
        // here.
        localPlayerIcon.color = GetLocalPlayerColor();
    }

    private void ChangeRemotePlayersColor()
    {
        // Remote player icons exist only in multiplayer, and only those in mapped rooms that are
        // currently shown are recoloured.
        if (!ZoneManager.IsMultiplayer)
        {
            return;
        }

        Color c = GetRemotePlayerColor();
        foreach (var roomDisp in zgs.rooms)
        {
            Room room = roomDisp.room;
            MappedRoom mappedRoom = GetMappedRoom(room, out bool isMapped);
            if (isMapped && mappedRoom.isShown)
            {
                foreach (MappedRemovableObj mro in mappedRoom.FindAll(MapObjType.RemotePlayer))
                {
                    mro.icon.color = c;
                }
            }
        }
    }

    /// <summary>
    /// Without an argument it uses the current location, but only if that is a Room. The room gets
    /// an enemy icon while it has enemies or is a boss room, and loses it otherwise.
    /// </summary>
    private void CheckEnemies(Room room = null)
    {
        if (room == null)
        {
            if (zoneManager.actualLocation.LocationType != LocationType.Room)
            {
                return;
            }
            room = zoneManager.actualLocation as Room;
            if (room == null)
            {
                return;
            }
        }
        if (room.IsEnemies || room.IsBoss)
        {
            AddEnemy(room);
        }
        else
        {
            DeleteEnemy(room);
        }
    }

    private void Clear()
    {
        // Destroys all drawn children of the four containers; the rooms and corridors dictionaries
        // are replaced afterwards by DrawMap, not here.
        ClearContainer(roomsContainer);
        ClearContainer(corridorsContainer);
        ClearContainer(playerContainer);
        ClearContainer(labelContainer);
    }

    private void ClearContainer(Transform container)
    {
        // Walking indices from the end keeps each remaining child index valid while children are
        // destroyed.
        for (int i = container.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(container.GetChild(i).gameObject);
        }
    }

    private void CorridorClear(MappedCorridor mc)
    {
        for (int i = mc.container.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(mc.container.GetChild(i).gameObject);
        }
    }

    private void CorridorHide(MappedCorridor mc)
    {
        SetAct(mc.container.gameObject, false);
    }

    /// <summary>
    /// bgnDoorIdx -1 asks for the whole corridor, 0 or 1 for a partial slice starting at that
    /// door's side. The container is always activated, but geometry is rebuilt only when the
    /// requested shape differs from the cached type and door index.
    /// </summary>
    private void CorridorShow(MappedCorridor mc, int bgnDoorIdx = -1)
    {
        SetAct(mc.container.gameObject, true);

        // Skip building:
        if (bgnDoorIdx == -1 && mc.type == MappedCorridorType.Full)
        {
            return; // Full corridor is already built and no partial needed
        }
        if (bgnDoorIdx >= 0 && mc.type == MappedCorridorType.Partial && mc.beginningDoorIndex == bgnDoorIdx)
        {
            return; // Partial corridor is already built with such door props
        }

        // Corridor is to be built:
        CorridorClear(mc);
        // Old walls, fills and question mark are destroyed first, so a corridor never keeps
        // geometry from two different shapes.
        CorridorDisposition disp = mc.corridorDisp;

        List<UILineRendererList> walls = new List<UILineRendererList>();
        List<UIPolygon> fills = new List<UIPolygon>();
        if (bgnDoorIdx >= 0)
        {
            DoorDisposition beginningDoor = disp.doors[bgnDoorIdx];

            Rect r;
            if (disp.assignment == CorridorAssignment.Straight)
                r = disp.rect;
            else if (bgnDoorIdx == mc.beginningDoorIndex)
                r = disp.rect1;
            else r = disp.rect2;
            
            // Each orientation keeps partialCorridorLength tiles at one end of the rect: Bottom
            // keeps the top, Top the bottom, Left the right end, Right the left end. With y from
            // 10 to 20 and length 2, Bottom keeps y 18 to 20.
            if (beginningDoor.orientation == DoorOrientation.Bottom)
            {
                // Make Rect of the corridor partial piece
                r = Rect.MinMaxRect(r.xMin, r.yMax - partialCorridorLength, r.xMax, r.yMax);

                r = BroadenCorridor(r, LineDir.Vertical);
                DrawCorridorElbow(r, LineDir.Vertical, CorridorAssignment.Straight, walls, fills, mc.container);
            }
            else if (beginningDoor.orientation == DoorOrientation.Top)
            {
                r = Rect.MinMaxRect(r.xMin, r.yMin, r.xMax, r.yMin + partialCorridorLength);
                r = BroadenCorridor(r, LineDir.Vertical);
                DrawCorridorElbow(r, LineDir.Vertical, CorridorAssignment.Straight, walls, fills, mc.container);
            }
            else if (beginningDoor.orientation == DoorOrientation.Left)
            {
                r = Rect.MinMaxRect(r.xMax - partialCorridorLength, r.yMin, r.xMax, r.yMax);
                r = BroadenCorridor(r, LineDir.Horizontal);
                DrawCorridorElbow(r, LineDir.Horizontal, CorridorAssignment.Straight, walls, fills, mc.container);
            }
            else if (beginningDoor.orientation == DoorOrientation.Right)
            {
                r = Rect.MinMaxRect(r.xMin, r.yMin, r.xMin + partialCorridorLength, r.yMax);
                r = BroadenCorridor(r, LineDir.Horizontal);
                DrawCorridorElbow(r, LineDir.Horizontal, CorridorAssignment.Straight, walls, fills, mc.container);
            }
            else throw new Exception("Wrong door orientation");

            // Add question mark
            GameObject q = Instantiate(questionPrefab);
            q.transform.SetParent(mc.container, false);
            mc.questionMark = q.GetComponent<RawImage>();
            mc.questionMark.color = GetSymbolColor();
            // The question mark sits qShift tiles past the slice's far end; a Bottom slice with
            // yMin 18 and qShift 4 puts it at y 14 at the slice's centre x.
            if (beginningDoor.orientation == DoorOrientation.Bottom)
            {
                q.transform.localPosition = Tile2MapIso(r.center.x, r.yMin - qShift);
            }
            else if (beginningDoor.orientation == DoorOrientation.Top)
            {
                q.transform.localPosition = Tile2MapIso(r.center.x, r.yMax + qShift);
            }
            else if (beginningDoor.orientation == DoorOrientation.Left)
            {
                q.transform.localPosition = Tile2MapIso(r.xMin - qShift, r.center.y);
            }
            else
            {
                q.transform.localPosition = Tile2MapIso(r.xMax + qShift, r.center.y);
            }
        }
        else
        {
            // Draw whole corridor
            if (disp.assignment == CorridorAssignment.Straight)
            {
                // A straight corridor is one widened rect. A bent one is drawn as two elbows, each
                // given the other's rect so the overlap at the bend can be trimmed from the walls.
                DrawCorridorElbow(BroadenCorridor(disp.rect, disp.direction), disp.direction, disp.assignment, walls, fills, mc.container);
            }
            else // Bent corridor
            {
                // Each elbow is widened along its own direction before the intersection is
                // computed.
                Rect r1 = BroadenCorridor(disp.rect1, disp.direction);
                Rect r2 = BroadenCorridor(disp.rect2, disp.secondElbowDirection);

                // Elbow #1
                DrawCorridorElbow(r1, disp.direction, CorridorAssignment.Bent, walls, fills, mc.container, r2);

                //Elbow #2
                DrawCorridorElbow(r2, disp.secondElbowDirection, CorridorAssignment.Bent, walls, fills, mc.container, r1);

            }
        }
        // Recording the shape lets the next CorridorShow skip the rebuild. The colour is recorded
        // as corridorColor because GetCorridorLine and GetCorridorFill build with it, and
        // ChangeCorridorColor compares against this value.
        mc.walls = walls.ToArray();
        mc.fills = fills.ToArray();
        mc.type = bgnDoorIdx >= 0 ? MappedCorridorType.Partial : MappedCorridorType.Full;
        mc.beginningDoorIndex = bgnDoorIdx;
        mc.color = corridorColor;
    }

    /// <summary>
    /// Returns an offset chosen from the two elbow orientations. Bottom and Top give ±0.25 on x,
    /// positive when the second elbow points Right, and Top adds 0.5 on y. Left gives +0.25 and
    /// Right -0.25 on x, with 0.5 on y unless the second elbow is Top.
    /// </summary>
    private Vector2 CorridorCornerShift(CorridorDisposition cd)
    {
        Orientation orientation = cd.orientation;
        Orientation secondElbowOrientation = cd.secondElbowOrientation;
        float wallShiftHor = XVertCrdrTlShft;
        float wallShiftVer = .5f;
        if (orientation == Orientation.Bottom)
        {
            if (secondElbowOrientation == Orientation.Right)
            {
                return new Vector2(wallShiftHor, 0);
            }
            else return new Vector2(-wallShiftHor, 0);
        } 
        else if (orientation == Orientation.Top)
        {
            if (secondElbowOrientation == Orientation.Right)
            {
                return new Vector2(wallShiftHor, wallShiftVer);
            }
            else return new Vector2(-wallShiftHor, wallShiftVer);
        }
        else if (orientation == Orientation.Left)
        {
            if (secondElbowOrientation == Orientation.Top)
            {
                return new Vector2(wallShiftHor, 0);
            }
            return new Vector2(wallShiftHor, wallShiftVer);
        }
        else
        {
            if (secondElbowOrientation == Orientation.Top)
            {
                return new Vector2(-wallShiftHor, 0);
            }
            return new Vector2(-wallShiftHor, wallShiftVer);
        }
    }

    private Vector2 CPos(Vector2 p)
    {
        // Subtracts the current zone's position, so world-derived coordinates share the
        // zone-relative space that the room positions and Tile2Map use.
        return p - zoneGenManager.curZonePos;
    }

    private void DeletePortal(Room room)
    {
        MappedRoom mappedRoom = GetMappedRoom(room);
        if (mappedRoom.portal != null)
        {
            GameObject.Destroy(mappedRoom.portal.icon.gameObject);
            mappedRoom.portal = null;
        }
    }

    /// <summary>
    /// Adds two wall lines and one fill for a single rect to the given lists and container.
    /// Horizontal elbows get bottom and top walls, vertical ones left and right walls.
    /// </summary>
    private void DrawCorridorElbow(Rect cr1, LineDir direction, CorridorAssignment assignment, List<UILineRendererList> walls, List<UIPolygon> fills, Transform container, Rect cr2 = default)
    {
        UILineRendererList w = GetCorridorLine(container);
        float x1 = cr1.xMin;
        float y1 = cr1.yMin;
        float x2 = cr1.xMax;
        float y2 = cr1.yMax;
        
        float shiftX21 = 0f, shiftX22 = 0f, shiftX31 = 0f, shiftX32 = 0f; // Corners shift for horizontal
        float shiftY21 = 0f, shiftY22 = 0f, shiftY31 = 0f, shiftY32 = 0f; // Corners shift for vertical
        if (assignment == CorridorAssignment.Bent)
        {
            bool success;
            Rect cri = LineHelper.RectIntersection(cr1, cr2, out success);
            // With no overlap between the elbows this elbow adds nothing to the wall and fill
            // lists.
            if (!success)
            {
                Debug.LogError("Elbows of bent corridor are not intersecting");
                return;
            }
            // The shared corners select which wall end moves past the overlap. Example: horizontal
            // cr1 x 0..10, y 0..2 and vertical cr2 x 0..2, y 0..8 share xMin and yMin, so the top
            // wall starts at x 2. For the vertical elbow the right wall at x 2 starts at y 2,
            // giving one L-shaped outline.
            if (direction == LineDir.Horizontal)
            {
                if (cr1.xMin == cr2.xMin && cr1.yMin == cr2.yMin)
                {
                    shiftX31 = cri.width;
                }
                else if (cr1.xMin == cr2.xMin && cr1.yMax == cr2.yMax)
                {
                    shiftX21 = cri.width;
                }
                else if (cr1.xMax == cr2.xMax && cr1.yMin == cr2.yMin)
                {
                    shiftX32 = -cri.width;
                }
                else
                {
                    shiftX22 = -cri.width;
                }
            }
            else
            {
                if (cr1.xMin == cr2.xMin && cr1.yMin == cr2.yMin)
                {
                    shiftY31 = cri.height;
                }
                else if (cr1.xMin == cr2.xMin && cr1.yMax == cr2.yMax)
                {
                    shiftY32 = -cri.height;
                }
                else if (cr1.xMax == cr2.xMax && cr1.yMin == cr2.yMin)
                {
                    shiftY21 = cri.height;
                }
                else
                {
                    shiftY22 = -cri.height;
                }
            }
        }

        if (direction == LineDir.Horizontal)
        {
            w.AddPoint(Tile2MapIso(new Vector2(x1 + shiftX21, y1))); // bottom left
            w.AddPoint(Tile2MapIso(new Vector2(x2 + shiftX22, y1))); // bottom right
        }
        else
        {
            w.AddPoint(Tile2MapIso(new Vector2(x1, y1 + shiftY21))); // bottom left
            w.AddPoint(Tile2MapIso(new Vector2(x1, y2 + shiftY22))); // top left
        }
        walls.Add(w);

        // Upper line
        w = GetCorridorLine(container);
        if (direction == LineDir.Horizontal)
        {
            w.AddPoint(Tile2MapIso(new Vector2(x1 + shiftX31, y2))); // top left
            w.AddPoint(Tile2MapIso(new Vector2(x2 + shiftX32, y2))); // top right
        }
        else
        {
            w.AddPoint(Tile2MapIso(new Vector2(x2, y1 + shiftY31))); // bottom right
            w.AddPoint(Tile2MapIso(new Vector2(x2, y2 + shiftY32))); // top right
        }
        walls.Add(w);

        // Fill
        UIPolygon p = GetCorridorFill(container);
        // Straight corridors and horizontal elbows fill their whole rect. A vertical elbow's fill
        // is shifted by the same amounts, so in the example above it covers y 2..8 and the
        // junction square is filled only once.
        if (assignment != CorridorAssignment.Bent || direction == LineDir.Horizontal)
        {
            p.Points = new Vector2[] {
                            Tile2MapIso(new Vector2(x1, y1)), // bottom left
                            Tile2MapIso(new Vector2(x1, y2)), // top left
                            Tile2MapIso(new Vector2(x2, y2)), // top right
                            Tile2MapIso(new Vector2(x2, y1))  // bottom right
                        };
        } 
        else
        {
            p.Points = new Vector2[] {
                            Tile2MapIso(new Vector2(x1 + shiftX21 + shiftX31, y1 + shiftY21 + shiftY31)), // bottom left
                            Tile2MapIso(new Vector2(x1 + shiftX21 + shiftX31, y2 + shiftY22 + shiftY32)), // top left
                            Tile2MapIso(new Vector2(x2 + shiftX22 + shiftX32, y2 + shiftY22 + shiftY32)), // top right
                            Tile2MapIso(new Vector2(x2 + shiftX22 + shiftX32, y1 + shiftY21 + shiftY31))  // bottom right
                        };
        }
        fills.Add(p);
    }

    private void CorridorStub(MappedCorridor mc, int bgnDoorIdx)
    {
    }

    /// <summary>
    /// Looks the room up directly, so it expects a mapped room; unlike GetMappedRoom it never
    /// creates an entry.
    /// </summary>
    private void DeleteEnemy(Room room)
    {
        MappedRoom mappedRoom = rooms[room];
        if (mappedRoom.enemy != null)
        {
            GameObject.Destroy(mappedRoom.enemy.gameObject);
            mappedRoom.enemy = null;
        }
    }

    /// <summary>
    /// For each drawable corridor: if everything is revealed or both rooms are shown, and the
    /// corridor is in the viewport, it is drawn whole. It is hidden if neither room is shown or it
    /// is outside the viewport. Otherwise exactly one room is shown, and a partial slice is drawn
    /// from that side unless its door is secret.
    /// </summary>
    private void DrawCorridors()
    {
        foreach (CorridorDisposition cd in zgs.corridors)
        {
            if (cd.assignment != CorridorAssignment.Straight && cd.assignment != CorridorAssignment.Bent)
            { // Unknown assignment? Cannot draw corridor!
                continue;
            }

            MappedCorridor mc = GetMappedCorridor(cd);
            Room room0 = cd.doors[0].roomDisposition.room;
            Room room1 = cd.doors[1].roomDisposition.room;
            bool r0Shown = IsRoomShown(room0);
            bool r1Shown = IsRoomShown(room1);
            var corridorWithinViewport = IsCorridorWithinViewport(cd);
            if ((showAll || r0Shown && r1Shown) && (corridorWithinViewport || debugViewport))
            {
                CorridorShow(mc);
            }
            else
            {
                // && binds tighter than ||, so this reads as (neither room shown) or (outside
                // viewport and not debugging).
                if (!r0Shown && !r1Shown || !corridorWithinViewport && !debugViewport)
                {
                    CorridorHide(mc);
                }
                else if (r0Shown && !r1Shown || !r0Shown && r1Shown)
                {
                    // The shown room's door index becomes the partial corridor's starting side;
                    // e.g. room0 visited and room1 not gives a slice from door 0.
                    int bgnDoorIdx = r0Shown ? 0 : 1;
                    DoorState ds = cd.doors[bgnDoorIdx].door.state;
                    if (ds == DoorState.Secret || ds == DoorState.SecretMagicallyClosed)
                    {
                        CorridorStub(mc, bgnDoorIdx);
                    }
                    else
                    {
                        CorridorShow(mc, bgnDoorIdx);
                    }
                }
            }

            // Corridors never built or currently hidden are skipped; for the rest the colour is
            // re-evaluated, and ChangeCorridorColor does nothing when it has not changed.
            if (mc.type != MappedCorridorType.NotBuilt && mc.container.gameObject.activeSelf)
            {
                Color c = GetCorridorColor();
                if (debugViewport)
                {
                    if (corridorWithinViewport)
                    {
                        c = Color.green;
                    }
                    else
                    {
                        c = Color.red;
                    }
                }
                mc.ChangeCorridorColor(c, GetSymbolColor(), corrAlpha);
            }
        }
    }

    /// <summary>
    /// Resets the caches, sizes Contents from the rooms-and-corridors rectangle, draws everything,
    /// adds the local player and applies the start zoom, which also centres the map. For example,
    /// an enlarged rect of 120 by 80 tiles gives 1200 by 800 pixels of content.
    /// </summary>
    private void DrawMap()
    {
        isBuilt = false;
        rooms = new Dictionary<Room, MappedRoom>();
        corridors = new Dictionary<CorridorDisposition, MappedCorridor>();

        totalRect = zgs.GetRoomsAndCorridorsMinRect(true);
        totalRect = LineHelper.EnlargeRect(totalRect, ContentGap);
        contentSize = new Vector2(totalRect.width * tileUnitsToMapPixelsRatio, totalRect.height * tileUnitsToMapPixelsRatio);
        contents.GetComponent<RectTransform>().sizeDelta = contentSize;

        DrawRooms();
        DrawCorridors();

        AddLocalPlayer();
        PositionLocalPlayer();

        SetZoomStep(startZoomStep);
        isBuilt = true;
    }

    /// <summary>
    /// The first pass for a room builds its outline, fill, label and markers. Every pass then
    /// recomputes whether it is drawn and its colour. A room is drawn if it is shown and inside the
    /// viewport (or debugging), and the current location is always drawn.
    /// </summary>
    private void DrawRooms()
    {
        foreach (var roomDisp in zgs.rooms)
        {
            Room room = roomDisp.room;
            MappedRoom mr = GetMappedRoom(room, out bool isMapped);

            if (!isMapped)
            {
                // These truncated values are only used to place the label; the outline uses the
                // unrounded position.
                Vector2 roomPos = room.ZoneIsoPos;
                int rx = (int)(roomPos.x);
                int ry = (int)(roomPos.y);
                // Walls
                GameObject wireGameObj = Instantiate(lineRenderer);
                wireGameObj.transform.SetParent(mr.container, false);
                UILineRendererList wire = wireGameObj.GetComponent<UILineRendererList>();
                wire.lineThickness = RoomLineThickness;
                Vector2[] points = new Vector2[roomDisp.config.floorVerts.Length];
                for (int i = 0; i < roomDisp.config.floorVerts.Length; i++)
                {
                    // Vertices go through config.iPos and are offset by ZoneIsoPos, then through
                    // Tile2Map without the isometric step that Tile2MapIso would add.
                    points[i] = Tile2Map(roomDisp.config.iPos(roomDisp.config.floorVerts[i]) + roomPos);
                }
                foreach (Vector2 v in points)
                {
                    wire.AddPoint(v);
                }
                // Repeat the starting vertex with a slight shift to the right to display proper edge corner
                Vector2 frv = roomDisp.config.floorVerts[0]; // first room vertex
                // The closing point sits half a tile to the right of the first vertex rather than
                // on it, as the existing comment above explains.
                wire.AddPoint(Tile2Map(roomDisp.config.iPos(new Vector2(frv.x + RoomPolyEndPointXShft, frv.y)) + roomPos));
                mr.wallRenderer = wire;

                // Fill
                GameObject fillGameObj = Instantiate(fillRenderer);
                fillGameObj.transform.SetParent(mr.container, false);
                UIPolygon fill = fillGameObj.GetComponent<UIPolygon>();
                // The fill shares the outline's vertex array, minus the extra closing point.
                fill.Points = points;
                mr.fillRenderer = fill;

                // Label
                GameObject roomLabelGameObj = Instantiate(roomLabelPrefab);
                Text label = roomLabelGameObj.GetComponent<Text>();
                roomLabelGameObj.transform.SetParent(labelContainer, false);
                Rect roomIsoRect = room.IsoRect;
                Vector2 labelPoint = Tile2Map(rx + roomIsoRect.center.x, ry + roomIsoRect.center.y);
                roomLabelGameObj.transform.localPosition = new Vector2(labelPoint.x, labelPoint.y);
                // Label text is number, name with a line break after each underscore, then layer;
                // room 5 named Big_Hall on layer 2 reads 5, Big_, Hall (2) on three lines.
                string label2 = roomDisp.config.roomName.Replace("_", "_\n");
                label.text = room.Number + "\n" + label2 + " (" + roomDisp.config.layer + ")";
                mr.label = label;

                // Chests are mapped before buildings because MapChests tags their items as Chest,
                // which MapBuildings then skips.
                MapRemotePlayers(room);
                PositionRemotePlayers(room);
                MapChests(room);
                MapQuestObjects(room);
                MapPickableObjs(room);
                MapBuildings(room);
                CheckEnemies(room);
                MarkRemainingRoomObjsAsNotMapped(room);
            }

            var roomWithinViewport = IsRoomWithinViewport(room);
            bool drawRoom = (IsRoomShown(room) && (roomWithinViewport || debugViewport)) || zoneManager.actualLocation.IsSame(room);
            if (drawRoom)
            {
                Color c = GetRoomColor(mr);
                if (debugViewport)
                {
                    if (roomWithinViewport)
                    {
                        c = Color.green;
                    }
                    else
                    {
                        c = Color.red;
                    }
                }
                // The colour is pushed only when it differs from the cached one, since ChangeColor
                // touches every renderer and icon in the room.
                if (mr.color != c)
                {
                    mr.ChangeColor(c);
                }
            }
            mr.isShown = drawRoom;
            SetAct(mr.container.gameObject, drawRoom);
            // Labels follow room visibility only while labels are enabled; otherwise their active
            // state is left as it is.
            if (showLabels)
            {
                SetAct(mr.label.gameObject, drawRoom);
            }
        }
    }

    private UIPolygon GetCorridorFill(Transform container)
    {
        GameObject fillGameObj = Instantiate(fillRenderer);
        fillGameObj.transform.SetParent(container, false);
        UIPolygon fill = fillGameObj.GetComponent<UIPolygon>();
        // Built with the full-map corridor colour and corrAlpha in either mode; DrawCorridors
        // recolours afterwards when the palette differs.
        fill.color = new Color(corridorColor.r, corridorColor.g, corridorColor.b, corrAlpha);
        return fill;
    }

    private UILineRendererList GetCorridorLine(Transform container)
    {
        GameObject wireGameObj = Instantiate(lineRenderer);
        wireGameObj.transform.SetParent(container, false);
        UILineRendererList wire = wireGameObj.GetComponent<UILineRendererList>();
        wire.lineThickness = CorridorLineThickness;
        wire.color = corridorColor;
        return wire;
    }

    /// <summary>
    /// Starts at the room's label position. If a portal or mapped object lies within 1 tile, it
    /// tries up to 10 random points, each drawn around the previous one, and returns the last point
    /// even if it is still close.
    /// </summary>
    private Vector2 GetEnemyPos(Room room)
    {
        MappedRoom mrm = GetMappedRoom(room);
        Vector2 enemyCoord = room.labelPos;
        if (mrm.IsCloseObjs(enemyCoord))
        {
            for (int i = 0; i < 10; i++)
            {
                enemyCoord = room.GetRandomPointWC(enemyCoord, Direction2.None, 1.5f, 1.5f); // сдвиг на 1.5 тайла уже более-менее помогает
                if (!mrm.IsCloseObjs(enemyCoord))
                {
                    break;
                }
            }
        }
        return enemyCoord;
    }

    private Color GetCorridorColor()
    {
        // Corridors use the micro map's base room colour, not a separate corridor colour, when the
        // full map is hidden.
        return (showingMiniMap ? corridorColor : microMap.baseRoomColor);
    }

    /// <summary>
    /// Secret rooms take priority over boss rooms, which take priority over normal ones. A visited
    /// room that is not the current one is dimmed: secret and boss colours lose saturation, normal
    /// rooms switch to the visited colour. Each mode uses its own palette.
    /// </summary>
    private Color GetRoomColor(MappedRoom mappedRoom)
    {
        Room room = mappedRoom.room;
        bool isCurrent = zoneManager.actualLocation.IsSame(room);

        if (showingMiniMap)
        {
            Color c = baseRoomColor;
            if (room.config.type == RoomType.Secret)
            {
                if (room.IsVisited && !isCurrent)
                {
                    c = ColorHelper.AddS(secretRoomColor, -visSecSDec);
                }
                else
                {
                    c = secretRoomColor;
                }
            }
            else if (room.config.bossRoom)
            {
                if (room.IsVisited && !isCurrent)
                {
                    c = ColorHelper.AddS(bossRoomColor, -visSecSDec);
                }
                else
                {
                    c = bossRoomColor;
                }
            }
            else
            {
                if (room.IsVisited && !isCurrent)
                {
                    c = visitedRoomColor;
                }
            }

            // The current room is brightened through AddV, and 20 is then added to its red
            // channel.
            if (isCurrent)
            {
                c = ColorHelper.AddV(c, curRoomVInc);
                c = new Color(c.r + 20f, c.g, c.b, c.a);
            }

            return c;
        }
        else // For micromap:
        {
            Color c = microMap.baseRoomColor;
            if (room.config.type == RoomType.Secret)
            {
                if (room.IsVisited && !isCurrent)
                {
                    c = ColorHelper.AddS(microMap.secretRoomColor, -microMap.visSecSDec);
                }
                else
                {
                    c = microMap.secretRoomColor;
                }
            }
            else if (room.config.bossRoom)
            {
                if (room.IsVisited && !isCurrent)
                {
                    c = ColorHelper.AddS(microMap.bossRoomColor, -microMap.visSecSDec);
                }
                else
                {
                    c = microMap.bossRoomColor;
                }
            }
            else
            {
                if (room.IsVisited && !isCurrent)
                {
                    c = microMap.visitedRoomColor;
                }
            }

            if (isCurrent)
            {
                // The micro map only adds its curRoomVInc to the red channel, with no AddV step.
                c = new Color(c.r + microMap.curRoomVInc, c.g, c.b, c.a);
            }
            
            return c;
        }
    }

    /// <summary>
    /// Creates on first request an empty container named after both door rooms under the Corridors
    /// container. The corridor starts as NotBuilt, so CorridorShow will build it.
    /// </summary>
    private MappedCorridor GetMappedCorridor(CorridorDisposition cd)
    {
        if (!corridors.ContainsKey(cd))
        {
            GameObject corridor = new GameObject();
            corridor.name = "C_" + cd.doors[0].roomDisposition.room.RoomName + "_" + cd.doors[1].roomDisposition.room.RoomName;
            Transform corrTrans = corridor.transform;
            corrTrans.SetParent(corridorsContainer, false);
            corridors[cd] = new MappedCorridor()
            {
                type = MappedCorridorType.NotBuilt,
                corridorDisp = cd,
                container = corrTrans
            };
        }
        return corridors[cd];
    }

    /// <summary>
    /// To be called in the UI thread
    /// </summary>
    MappedRoom GetMappedRoom(Room room)
    {
        // The first request creates a container named after the room under the Rooms container;
        // every later call returns the same entry.
        if (!rooms.ContainsKey(room))
        {
            GameObject roomContainer = new GameObject();
            roomContainer.name = "R_" + room.RoomName;
            Transform rTrans = roomContainer.transform;
            rTrans.SetParent(roomsContainer, false);
            rooms[room] = new MappedRoom()
            {
                container = rTrans,
                room = room,
                miniMap = this
            };
        }
        return rooms[room];
    }

    MappedRoom GetMappedRoom(Room room, out bool isMapped)
    {
        // isMapped reports the state before the call, which then creates the entry, so callers can
        // detect the first time a room is mapped.
        isMapped = rooms.ContainsKey(room);
        return GetMappedRoom(room);
    }

    private Color GetSymbolColor()
    {
        // This and the following colour and size helpers return the full-map setting while the map
        // is showing and MicroMap's counterpart otherwise.
        return (showingMiniMap ? symbolColor : microMap.symbolColor);
    }

    private Color GetLocalPlayerColor()
    {
        return (showingMiniMap ? localPlayerColor : microMap.localPlayerColor);
    }

    private Color GetRemotePlayerColor()
    {
        return (showingMiniMap ? remotePlayerColor : microMap.remotePlayerColor);
    }

    private Color GetQuestMarkColor()
    {
        return (showingMiniMap ? questMarkColor : microMap.questMarkColor);
    }

    private Vector2 GetViewportSize()
    {
        return (showingMiniMap ? viewportSize : microMap.ViewportSize);
    }

    private float GetZoom()
    {
        // Full map: zoomFactor^zoomStep, e.g. 1.5^2 = 2.25. Micro map: MicroMap's scale.
        return (showingMiniMap ? Mathf.Pow(zoomFactor, zoomStep) : microMap.scale);
    }

    private void Hide()
    {
        // Contents is reactivated in case the legend had hidden it. Map input is unsubscribed and
        // mode state cleared, so later redraws use the micro-map palette.
        legend.Hide();
        contents.gameObject.SetActive(true);

        GamePlayInputHandler.Inst.OnMapInput -= OnInput;

        showingMiniMap = false;
        isShowingLegend = false;

        HideLabels();
    }
    private void HideLabels()
    {
        SetAct(labelContainer.gameObject, false);
        SetAct(seed.gameObject, false);
    }

    private void InitMap()
    {
        // Runs once; later Build calls reuse the resolved references and loaded prefabs.
        if (isInit)
        {
            return;
        }

        zoneManager = ZoneManager.Instance;
        zoneGenManager = ZoneGeneration.ZoneGenerationManager.Instance;
        microMap = MicroMap.Instance;

        // These child paths (Paper, Paper/Viewport, Paper/Viewport/Contents, Legend, MapTitle,
        // Seed) have to exist in the screen's hierarchy, or the later component lookups fail.
        paper = transform.Find("Paper");
        contents = transform.Find("Paper/Viewport/Contents");
        contentTrans = contents.GetComponent<RectTransform>();
        scrollRect = paper.GetComponent<ScrollRect>();
        viewport = transform.Find("Paper/Viewport");
        viewportRT = viewport.GetComponent<RectTransform>();
        viewportSize = viewportRT.rect.size;
        miniMapDragHandler = paper.GetComponent<MiniMapDrag>();
        miniMapDragHandler.onDrag += OnBeginDrag;
        legend = viewport.Find("Legend").GetComponent<MiniMapLegend>();

        questionPrefab = Resources.Load<GameObject>(rPath + "MiniMapQuestion");
        enemyPrefab = Resources.Load<GameObject>(rPath + "MiniMapEnemy");
        bossPrefab = Resources.Load<GameObject>(rPath + "MiniMapBoss");
        chestPrefab = Resources.Load<GameObject>(rPath + "MiniMapChest");
        pickableObjPrefab = Resources.Load<GameObject>(rPath + "MiniMapPickableObj");
        questObjPrefab = Resources.Load<GameObject>(rPath + "MiniMapQuest");
        roomLabelPrefab = Resources.Load<GameObject>(rPath + "MiniMapRoomLabel");
        shopPrefab = Resources.Load<GameObject>(rPath + "MiniMapShop");
        infoShopPrefab = Resources.Load<GameObject>(rPath + "MiniMapInfoShop");
        zoneEnterPrefab = Resources.Load<GameObject>(rPath + "MiniMapZoneEnter");
        portalPrefab = Resources.Load<GameObject>(rPath + "MiniMapPortal");
        checkpointPrefab = Resources.Load<GameObject>(rPath + "MiniMapCheckpoint");
        altarPrefab = Resources.Load<GameObject>(rPath + "MiniMapAltar");
        lineRenderer = Resources.Load<GameObject>(rPath + "MiniMapLine");
        fillRenderer = Resources.Load<GameObject>(rPath + "MiniMapRoomPoly");
        playerPrefab = Resources.Load<GameObject>(rPath + "MiniMapPlayer");

        playerContainer = contents.Find("Player");
        roomsContainer = contents.Find("Rooms");
        corridorsContainer = contents.Find("Corridors");
        mapTitle = transform.Find("Paper/MapTitle").GetComponent<Text>();
        labelContainer = contents.Find("Labels");
        seed = transform.Find("Paper/Seed").GetComponent<Text>();
        seed.text = ZoneGeneration.ZoneGenerationManager.Instance.CurrentSeed.ToString();

        HideLabels();

        // Zero sensitivity makes the ScrollRect ignore the mouse wheel; zooming arrives through
        // OnInput instead.
        scrollRect.scrollSensitivity = 0f;
        // Any movement of the content reruns viewport culling through OnScroll.
        scrollRect.onValueChanged.AddListener(OnScroll);

        keyInput = GlobalInputManager.PlayerActions;

        isInit = true;
    }

    /// <summary>
    /// Only the four corners of the corridor's rect are tested, so it counts as visible when at
    /// least one corner projects inside the viewport.
    /// </summary>
    private bool IsCorridorWithinViewport(CorridorDisposition c)
    {
        Rect r = c.rect;
        if (!showingMiniMap && r.height >= MicroMapAlwaysVisibleHeightTres)
        {
            return true;
        }
        Vector2 p0 = Tile2MapIso(new Vector2(r.xMin, r.yMin));
        Vector2 p1 = Tile2MapIso(new Vector2(r.xMin, r.yMax));
        Vector2 p2 = Tile2MapIso(new Vector2(r.xMax, r.yMin));
        Vector2 p3 = Tile2MapIso(new Vector2(r.xMax, r.yMax));
        return IsPointWithinViewport(p0) || IsPointWithinViewport(p1) || IsPointWithinViewport(p2) || IsPointWithinViewport(p3);
    }

    /// <summary>
    /// Treats the viewport rect as laid out around the screen centre in pixels. On a 1920 wide
    /// screen, a rect with x -400 and width 800 accepts mouse x from 560 to 1360.
    /// </summary>
    private bool IsMouseWithinViewport(float mouseX, float mouseY)
    {
        float w2 = Screen.width / 2f;
        float h2 = Screen.height / 2f;
        Rect r = viewportRT.rect;
        return mouseX >= r.x + w2 && mouseX <= r.x + r.width + w2 && mouseY >= -r.y - r.height + h2 && mouseY <= -r.y + h2;
    }

    /// <summary>
    /// A map point times zoom plus the Contents offset gives its position relative to the viewport
    /// centre; it is inside when within half the viewport size on both axes. At zoom 2 and offset
    /// (-100, 0), point (100, 50) lands at (100, 100).
    /// </summary>
    private bool IsPointWithinViewport(Vector2 p)
    {
        float zoom = GetZoom();
        Vector2 targetCoords = new Vector2(p.x * zoom + contents.localPosition.x, p.y * zoom + contents.localPosition.y);
        Vector2 szOfVp = GetViewportSize();
        float w2 = szOfVp.x / 2f;
        float h2 = szOfVp.y / 2f;
        return targetCoords.x >= -w2 && targetCoords.x <= w2 && targetCoords.y >= -h2 && targetCoords.y <= h2;
    }

    /// <summary>
    /// Same test with the box shrunk by the gaps, converted at 10 pixels per tile and not scaled by
    /// zoom: gaps of 5 and 3 tiles shrink it by 50 and 30 pixels per side.
    /// </summary>
    private bool IsPointWithinViewport(Vector2 p, int xTileGap, int yTileGap)
    {
        float xGap = xTileGap * tileUnitsToMapPixelsRatio;
        float yGap = yTileGap * tileUnitsToMapPixelsRatio;
        float zoom = GetZoom();
        Vector2 targetCoords = new Vector2(p.x * zoom + contents.localPosition.x, p.y * zoom + contents.localPosition.y);
        Vector2 szOfVp = GetViewportSize();
        float w2 = szOfVp.x / 2f;
        float h2 = szOfVp.y / 2f;
        return targetCoords.x >= -w2 + xGap && targetCoords.x <= w2 - xGap && targetCoords.y >= -h2 + yGap && targetCoords.y <= h2 - yGap;
    }

    private bool IsRoomShown(Room room)
    {
        // In multiplayer, a room also counts as shown if the network controller reports it visited
        // by number, so rooms other players explored are revealed.
        return showAll || room.IsVisited || ZoneManager.IsMultiplayer && PUN2Controller.Instance.IsRoomVisited(room.Number);
    }

    private bool IsRoomWithinViewport(Room r)
    {
        // The MinRect is offset by ZonePos and its four corners tested; the micro map skips the
        // test for rooms at least 24 tiles tall.
        Rect roomIsoRect = r.MinRect;
        if (!showingMiniMap && roomIsoRect.height >= MicroMapAlwaysVisibleHeightTres)
        {
            return true;
        }
        Vector2 roomIsoPos = r.ZonePos;
        float rx = roomIsoPos.x;
        float ry = roomIsoPos.y;
        Vector2 p0 = Tile2MapIso(new Vector2(rx + roomIsoRect.xMin, ry + roomIsoRect.yMin));
        Vector2 p1 = Tile2MapIso(new Vector2(rx + roomIsoRect.xMin, ry + roomIsoRect.yMax));
        Vector2 p2 = Tile2MapIso(new Vector2(rx + roomIsoRect.xMax, ry + roomIsoRect.yMin));
        Vector2 p3 = Tile2MapIso(new Vector2(rx + roomIsoRect.xMax, ry + roomIsoRect.yMax));
        return IsPointWithinViewport(p0) || IsPointWithinViewport(p1) || IsPointWithinViewport(p2) || IsPointWithinViewport(p3);
    }

    private void LegendHide()
    {
        if (!isShowingLegend)
        {
            return;
        }

        // Brings the map contents back and resets the title to the zone's localised name.
        legend.Hide();
        contents.gameObject.SetActive(true);
        mapTitle.text = LocalizationManager.GetText(zoneManager.ZoneConfig.zoneConfig.localizationZoneName);
        isShowingLegend = false;
    }

    private void LegendShow()
    {
        if (isShowingLegend)
        {
            return;
        }

        // Map contents are deactivated while the legend is up.
        legend.Show();
        contents.gameObject.SetActive(false);
        isShowingLegend = true;
    }

    private void MapAltars(Room room)
    {
        // Only direct children of the props container with an Altar whose isActivate is false and
        // which are active get an icon.
        foreach (Transform t in room.RoomPropsContainer)
        {
            Altar altar = t.GetComponent<Altar>();
            if (altar == null)
            {
                continue;
            }

            if (!altar.isActivate && t.gameObject.activeSelf)
            {
                AddObj(MapObjType.Altar, room, t);
            }
        }
    }

    /// <summary>
    /// Создает интерактивные здания на карте
    /// </summary>
    /// <param name="room"></param>
    private void MapBuildings(Room room)
    {
        // Items flagged to show their collider, with an obstacle collider, and not NotMapped or
        // Chest, get a 1 pixel outline closed by repeating its first point and a translucent fill.
        // The item is retagged Building.
        foreach (RoomItem t in room.AllItems)
        {
            if (t.mapObjType == MapObjType.NotMapped || t.mapObjType == MapObjType.Chest || !t.showColliderOnMap)
            {
                continue;
            }

            BoxCollider col = t.obstacleCollider;
            if (col == null)
            {
                continue;
            }
            t.mapObjType = MapObjType.Building;
            MappedRoom mr = GetMappedRoom(room);
            var points = GetColliderBasePoints(col, room);
            GameObject bldGameObj = Instantiate(lineRenderer);
            bldGameObj.transform.SetParent(mr.container, false);
            UILineRendererList bld = bldGameObj.GetComponent<UILineRendererList>();
            bld.lineThickness = 1f;
            bld.color = buildingColor;
            for (int j = 0; j < points.Length; j++)
            {
                // Points are overwritten in place with map coordinates, so the fill below reuses
                // the projected array.
                var point = new Vector3(points[j].x, points[j].y, 0f);
                point = Tile2MapIso((Vector2)point);
                points[j] = point;
                bld.AddPoint(points[j]);
            }
            bld.AddPoint(points[0]);

            GameObject fillGameObj = Instantiate(fillRenderer);
            fillGameObj.transform.SetParent(mr.container, false);
            UIPolygon fill = fillGameObj.GetComponent<UIPolygon>();
            fill.Points = points;
            fill.color = new Color(buildingColor.r, buildingColor.g, buildingColor.b, buildingAlpha);
            
            mr.mappedBuildings.Add(new MappedBuilding()
            {
                worldTransform = t.transform,
                border = bld,
                fill = fill
            });
        }
    }

    private void MapCheckpoints(Room room)
    {
        // Same rule as MapAltars, applied to DisposableStorage children.
        foreach (Transform t in room.RoomPropsContainer)
        {
            DisposableStorage storage = t.GetComponent<DisposableStorage>();
            if (storage == null)
            {
                continue;
            }

            if (!storage.isActivate && t.gameObject.activeSelf)
            {
                AddObj(MapObjType.Checkpoint, room, t);
            }
        }
    }

    private void MapChests(Room room)
    {
        // Only active, closed chests that are not quest objects are mapped; retagging them as
        // Chest also keeps MapBuildings from drawing their colliders.
        foreach (RoomItem t in room.AllItems)
        {
            if (t.mapObjType == MapObjType.NotMapped)
            {
                continue;
            }

            Chest c = t.GetComponent<Chest>();
            if (c == null)
            {
                continue;
            }

            if (t.gameObject.activeSelf && !c.open && !t.isQuestObject)
            {
                t.mapObjType = MapObjType.Chest;
                AddObj(MapObjType.Chest, room, t.transform);
            }
        }
    }

    Vector2 [] GetColliderBasePoints(BoxCollider col, Room room)
    {
        // The collider's centre and size are read only on x and y, and the transform's rotation
        // and scale are not applied. Corners come back in the order bottom-left, top-left,
        // top-right, bottom-right.
        Vector2 roomCoord = room.config.roomCoord(col.transform.position);
        Vector2 colCenter = col.center;
        float w2 = col.size.x / 2f;
        float h2 = col.size.y / 2f;
        return new Vector2[] { // local base points
            roomCoord + colCenter + new Vector2(-w2, -h2),
            roomCoord + colCenter + new Vector2(-w2, h2),
            roomCoord + colCenter + new Vector2(w2, h2),
            roomCoord + colCenter + new Vector2(w2, -h2)
        };
    }

    /// <summary>
    /// Превращает объект удаленного игрока (<see cref="UnitPlayer"/>) в метку на мини-карте (в <see cref="MappedRemovableObj"/>).
    /// </summary>
    /// <param name="player">Объект удаленного игрока</param>
    public void MapRemotePlayer(UnitPlayer player, Room room)
    {
        // Local players are skipped. A null from AddObj means the transform is already mapped or
        // has no room, and then the stored coordinate and colour stay as they were.
        if (player.IsControlledLocally)
        {
            return;
        }

        MappedRemovableObj rp = AddObj(MapObjType.RemotePlayer, room, player.transform);
        if (rp != null)
        {
            rp.roomCoord = Snap2FloorTile(room, player.Center);
            rp.icon.color = GetRemotePlayerColor();
        }
    }

    /// <summary>
    /// Отмечает на карте актуальное положение и видимость удаленных игроков в текущей комнате.
    /// </summary>
    private void MapRemotePlayers(Room room)
    {
        // Only in multiplayer; the icon is created for each non-local player in the room's
        // playerList and snapped to the floor tile under the player's centre.
        if (!ZoneManager.IsMultiplayer)
        {
            return;
        }

        foreach (UnitPlayer player in room.playerList)
        {
            if (!player.IsControlledLocally)
            {
                MappedRemovableObj rp = AddObj(MapObjType.RemotePlayer, room, player.transform);
                if (rp != null)
                {
                    rp.roomCoord = Snap2FloorTile(room, player.Center);
                    rp.icon.color = GetRemotePlayerColor();
                }
            }
        }
    }

    /// <summary>
    /// Only Final rooms without dontShowPortal get a portal icon. It is removed while the room has
    /// enemies and added once it has none. Without an argument the current location is used if it
    /// is a Room.
    /// </summary>
    private void MapPortal(Room room = null)
    {
        if (room == null)
        {
            if (zoneManager.actualLocation.LocationType != LocationType.Room)
            {
                return;
            }
            room = zoneManager.actualLocation as Room;
            if (room == null)
            {
                return;
            }
        }
        if (room.config.type != RoomType.Final)
        {
            return;
        }
        if (room.config.dontShowPortal)
        {
            return;
        }
        if (room.IsEnemies)
        {
            DeletePortal(room);
        }
        else
        {
            AddPortal(room);
        }
    }

    private void MapShop(Room room)
    {
    }

    private void MapInfoShop(Room room)
    {
    }

    private void MapZoneEnter(Room room)
    {
        if (room.Doors == null)
        {
            return;
        }
        // Only the first decorative door gets a zone-entry icon; horizontal doors are moved half a
        // tile along x.
        foreach (Door door in room.Doors)
        {
            DoorArea da = door.props.area;
            if (da.isDecorative)
            {
                MappedRoom mr = GetMappedRoom(room);
                GameObject g = Instantiate(zoneEnterPrefab);
                g.transform.SetParent(mr.container, false);
                RoomCoord drLocal = door.props.localPosition;
                float xx, yy;
                if (da.lineDir == LineDir.Horizontal)
                {
                    xx = drLocal.x + .5f + room.ZonePos.x;
                    yy = drLocal.y + room.ZonePos.y;
                }
                else
                {
                    xx = drLocal.x + room.ZonePos.x;
                    yy = drLocal.y + room.ZonePos.y;
                }
                g.transform.localPosition = Tile2MapIso(xx, yy);
                RawImage ri = g.GetComponent<RawImage>();
                ri.color = GetSymbolColor();
                mr.zoneEnter = ri;
                break;
            }
        }
    }

    private void MapPickableObjs(Room room)
    {
        // Every direct child of the pickable container is mapped, active or not; AddObj skips ones
        // already recorded.
        foreach (Transform t in room.PickableItemsContainer)
        {
            AddObj(MapObjType.Pickable, room, t);
        }
    }

    private void MapQuestObjects(Room room)
    {
        MappedRoom mappedRoom = GetMappedRoom(room);
        // Quest objects can sit in either the props container or the objects container, so both
        // are scanned.
        AddQuestObjsFromContainer(mappedRoom, room.RoomPropsContainer);
        AddQuestObjsFromContainer(mappedRoom, room.ObjectsContainer);
    }

    private void MarkRemainingRoomObjsAsNotMapped(Room room)
    {
        foreach (RoomItem ri in room.AllItems)
        {
            if (ri.mapObjType == MapObjType.NotMapped)
            {
                ri.mapObjType = MapObjType.NotMapped;
            }
        }
    }

    private void OnBeginDrag()
    {
        // A drag puts the ScrollRect back to Elastic, which SetZoom had switched to Unrestricted
        // so its new offset would not be pulled back.
        scrollRect.movementType = ScrollRect.MovementType.Elastic;
    }

    private void OnDoorOpen(DoorState prevDoorState)
    {
        // Only a door that was Secret changes how corridors are drawn, because secret doors are
        // excluded from the partial-corridor rule.
        if (prevDoorState == DoorState.Secret)
        {
            DrawCorridors();
        }
    }

    private void OnInput(MiniMapInput input)
    {
        // zoom is +1 or -1 for a step; any other value leaves the zoom unchanged, while pan is
        // applied on every input.
        if (input.zoom == 1)
        {
            ZoomIn();
        }
        else if (input.zoom == -1)
        {
            ZoomOut();
        }
        Pan(input.pan);
    }

    private void OnPlayerRoomEnter()
    {
        // Visibility is redrawn first so the recentred view and the marker refresh in UpdateMap
        // match the newly visited room.
        DrawRooms();
        DrawCorridors();
        CenterOnRoom();
        UpdateMap();
    }

    private void OnScroll(Vector2 p)
    {
        DrawRooms();
        DrawCorridors();
        if (debugViewport)
        {
            RecolorLabels();
            RecolorCorridors();
            RecolorRooms();
        }
    }

    /// <summary>
    /// Normalized ScrollRect steps are scaled by the scrollable pixel range, so motion is about
    /// panSpeed pixels per second. Content 1200 at zoom 1 in an 800 viewport leaves 400; at 300
    /// units/s and 0.02 s that is 0.015, i.e. 6 pixels.
    /// </summary>
    private void Pan(Vector2 pan)
    {
        float zoom = GetZoom();
        float shiftX = panSpeed / (contentSize.x * zoom - scrollRect.viewport.rect.size.x) * Time.unscaledDeltaTime;
        float shiftY = panSpeed / (contentSize.y * zoom - scrollRect.viewport.rect.size.y) * Time.unscaledDeltaTime;

        if (pan.x != 0 || pan.y != 0)
        {
            scrollRect.movementType = ScrollRect.MovementType.Elastic;
        }

        if (pan.x > 0f)
        {
            scrollRect.horizontalNormalizedPosition += shiftX;
        }
        else if (pan.x < 0f)
        {
            scrollRect.horizontalNormalizedPosition -= shiftX;
        }

        if (pan.y > 0f)
        {
            scrollRect.verticalNormalizedPosition += shiftY;
        }
        else if (pan.y < 0f)
        {
            scrollRect.verticalNormalizedPosition -= shiftY;
        }
    }

    /// <summary>
    /// Debug-only colouring: labels of mapped rooms turn green inside the viewport and red outside.
    /// </summary>
    private void RecolorLabels()
    {
        if (!showLabels)
        {
            return;
        }

        foreach (var roomDisp in zgs.rooms)
        {
            Room room = roomDisp.room;
            bool isMapped = false;
            MappedRoom mappedRoom = GetMappedRoom(room, out isMapped);
            if (isMapped)
            {
                if (IsRoomWithinViewport(room))
                {
                    mappedRoom.label.color = Color.green;
                } else
                {
                    mappedRoom.label.color = Color.red;
                }
            }
        }
    }

    /// <summary>
    /// Debug counterpart of the colouring step in DrawCorridors, touching only built, active
    /// corridors.
    /// </summary>
    private void RecolorCorridors()
    {
        foreach (CorridorDisposition cd in zgs.corridors)
        {
            if (cd.assignment != CorridorAssignment.Straight && cd.assignment != CorridorAssignment.Bent)
            { // Unknown assignment? Cannot draw corridor!
                continue;
            }
            MappedCorridor mc = GetMappedCorridor(cd);
            if (mc.type != MappedCorridorType.NotBuilt && mc.container.gameObject.activeSelf)
            {
                if (IsCorridorWithinViewport(cd))
                {
                    mc.ChangeCorridorColor(Color.green, GetSymbolColor(), corrAlpha);
                } else
                {
                    mc.ChangeCorridorColor(Color.red, GetSymbolColor(), corrAlpha);
                }
            }
        }
    }

    /// <summary>
    /// Debug colouring of every mapped room by the viewport test, ignoring the normal palette.
    /// </summary>
    private void RecolorRooms()
    {
        foreach (var roomDisp in zgs.rooms)
        {
            Room room = roomDisp.room;
            bool isMapped = false;
            MappedRoom mappedRoom = GetMappedRoom(room, out isMapped);
            if (isMapped)
            {
                if (IsRoomWithinViewport(room))
                {
                    mappedRoom.ChangeColor(Color.green);
                } else
                {
                    mappedRoom.ChangeColor(Color.red);
                }
            }
        }
    }

    private void SetAct(GameObject go, bool v)
    {
        // Skipping redundant SetActive calls avoids re-triggering enable and disable callbacks on
        // every redraw.
        if (go.activeSelf != v)
        {
            go.SetActive(v);
        }
    }

    /// <summary>
    /// Three cases: with a free cursor inside the viewport, the map point under the cursor stays
    /// fixed; with a locked cursor, the point at the viewport centre stays fixed; otherwise the
    /// scale is applied and the map recentred. prevZoom is updated last, for the next call.
    /// </summary>
    private void SetZoom(bool useCursor = false)
    {
        float zoom = GetZoom();
        bool needsCenter = true;
        if (useCursor)
        {
            if (Cursor.lockState != CursorLockMode.Locked)
            {
                Vector2 mp = Input.mousePosition;
                if (IsMouseWithinViewport(mp.x, mp.y))
                {
                    scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
                    float x0 = mp.x - Screen.width / 2f;
                    float y0 = mp.y - Screen.height / 2f;
                    // The map point under the cursor: with x0 100, offset -50 and prevZoom 1 it is
                    // 150. At zoom 1.5 the new offset is -125, and 150 × 1.5 - 125 is 100 again.
                    Vector2 playerMapCoord = new Vector2((x0 - contents.localPosition.x) / prevZoom, (y0 - contents.localPosition.y) / prevZoom);
                    float x = -playerMapCoord.x * zoom + x0;
                    float y = -playerMapCoord.y * zoom + y0;
                    contents.localScale = new Vector3(zoom, zoom, 1f);
                    contents.localPosition = new Vector2(x, y);
                    needsCenter = false;
                }
            } else
            {
                scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
                Vector2 playerMapCoord = new Vector2(-contents.localPosition.x / prevZoom, -contents.localPosition.y / prevZoom);
                float x = -playerMapCoord.x * zoom;
                float y = -playerMapCoord.y * zoom;
                contents.localScale = new Vector3(zoom, zoom, 1f);
                contents.localPosition = new Vector2(x, y);
                needsCenter = false;
            }
        }
        if (needsCenter)
        {
            contents.localScale = new Vector3(zoom, zoom, 1f);
            CenterOnRoom();
        }
        prevZoom = zoom;
    }

    private void SetZoomStep(int zoomStepToSet)
    {
        zoomStep = zoomStepToSet;
        SetZoom();
    }

    private void Show()
    {
        // ShowMinimap runs first, so the redraws below already use the full-map palette and zoom.
        ShowMinimap();

        DrawRooms();
        DrawCorridors();
        ChangeLocalPlayerColor();
        ChangeRemotePlayersColor();
        ShowLabels();

        // Removing before adding keeps repeated Show calls from stacking handlers.
        GamePlayInputHandler.Inst.OnMapInput -= OnInput;
        GamePlayInputHandler.Inst.OnMapInput += OnInput;
    }

    private void ShowMinimap()
    {
        showingMiniMap = true;
        // Contents is taken back into this screen's viewport, and zoom is reapplied with
        // recentring, since the micro map may have left it at another scale.
        scrollRect.content = contentTrans;
        contents.SetParent(viewport, false);
        mapTitle.text = LocalizationManager.GetText(zoneManager.ZoneConfig.zoneConfig.localizationZoneName);

        SetZoom();
    }

    private void ShowLabels()
    {
        // Labels appear only on the full map and only when debug labels are enabled.
        if (!showingMiniMap || !showLabels)
        {
            return;
        }

        SetAct(labelContainer.gameObject, true);
        SetAct(seed.gameObject, true);
    }

    private void PositionLocalPlayer()
    {
        // Only rooms can be positioned in; in any other location the icon stays where it was.
        Room room = zoneManager.actualLocation as Room;
        if (room == null)
        {
            return;
        }
        Vector3 playerPosSceneCoord = PlayerManager.instancePlayer.Center;
        Vector2 playerPos = CPos(room.config.roomCoord(playerPosSceneCoord));
        // The snapped tile is kept while the player's raw position stays approximately equal to
        // it; otherwise it is snapped again.
        if (!localPlayerCoord.ApproxEq(playerPos))
        {
            localPlayerCoord = Snap2FloorTile(room, playerPos);
        }
        localPlayer.localPosition = Tile2MapIso(localPlayerCoord);
    }

    /// <summary>
    /// Перепозиционирует отметки удаленных игроков в указанной комнате, если актуальные координаты этих игроков
    /// отличаются они координат отметок.
    /// </summary>
    /// <param name="room">Комната, в которой находятся игроки и позиции игроков надо обновить.</param>
    private void PositionRemotePlayers(Room room)
    {
        // Only in multiplayer. Entries whose world transform has been destroyed compare equal to
        // null and are skipped, keeping their icon in place.
        if (!ZoneManager.IsMultiplayer)
        {
            return;
        }
        MappedRoom mappedRoom = GetMappedRoom(room);
        if (mappedRoom == null)
        {
            return;
        }
        foreach (MappedRemovableObj mro in mappedRoom.FindAll(MapObjType.RemotePlayer))
        {
            if (mro.worldTransform == null)
            { // possibly players left the room
                continue;
            }
            Vector3 remotePlayerPosSceneCoord = mro.worldTransform.position;
            Vector2 remotePlayerPos = CPos(room.config.roomCoord(remotePlayerPosSceneCoord));
            if (!mro.roomCoord.ApproxEq(remotePlayerPos)) // pos has changed
            {
                mro.roomCoord = Snap2FloorTile(room, remotePlayerPos);
            }
            mro.icon.transform.localPosition = Tile2MapIso(mro.roomCoord);
        }
    }

    private void PositionRemotePlayersAllRooms()
    {
        if (!ZoneManager.IsMultiplayer)
        {
            return;
        }
        // Only rooms that are mapped and currently shown are updated, since icons in hidden rooms
        // are not visible anyway.
        foreach (var roomDisp in zgs.rooms)
        {
            Room room = roomDisp.room;
            var mappedRoom = GetMappedRoom(room, out bool isMapped);
            if (isMapped && mappedRoom.isShown)
            {
                PositionRemotePlayers(room);
            }
        }
    }

    /// <summary>
    /// Преобразует кординаты <paramref name="globalPos"/> таким образом,
    /// чтобы их покрывала плитка пола
    /// (если значение <paramref name="globalPos"/> уже принадлежит пространству плитки пола,
    /// то метод просто обрезает их до целого типа данных и возвращает их).
    /// </summary>
    /// <param name="room">Комната, локальные координаты которой будут использоваться для расчета</param>
    /// <param name="globalPos">Координаты, которые необходимо преобразовать.</param>
    /// <returns>Координаты, которые покрывает плитка пола.</returns>
    public RoomCoord Snap2FloorTile(Room room, Vector2 globalPos)
    {
        // Searches the 3×3 tiles around the truncated room-local coordinate for the floor tile
        // whose centre is nearest. With no floor tile it keeps the truncated tile. Local (4.8,
        // 2.1): tile (4,2) is 0.25 away, (5,2) 0.65, so (4,2) wins if both are floor.
        Vector2 roomZonePos = CPos(room.ZonePos);
        Vector2 currRoomCoord = globalPos - roomZonePos;
        int cx = (int)currRoomCoord.x;
        int cy = (int)currRoomCoord.y;
        float minDist = Mathf.Infinity;
        int rx = cx, ry = cy;
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                int x = cx + j, y = cy + i;
                RoomTile tile = room.map.GetTile(x, y);
                if (tile != null && tile.IsContentOfType(TileContentType.Floor))
                {
                    float dist = (new Vector2(x + .5f, y + .5f) - currRoomCoord).sqrMagnitude;
                    if (dist < minDist)
                    {
                        minDist = dist;
                        rx = x;
                        ry = y;
                    }
                }
            }
        }
        // The truncated zone position is added back, so the result is in the same zone space as
        // the input.
        return new RoomCoord(rx + (int)roomZonePos.x, ry + (int)roomZonePos.y);
    }

    /// <summary>
    /// Same search on a coordinate that is already room-local; non-room locations are converted
    /// without snapping. If no floor tile is found, the result is the room's tile (0,0) plus its
    /// zone offset.
    /// </summary>
    public RoomCoord Snap2FloorTileLocal(ILocation location, Vector2 localPos)
    {
        Room room = location as Room;
        if (room == null)
        {
            return RoomCoord.FromVector2(localPos);
        }
        Vector2 roomZonePos = CPos(room.ZonePos);
        int cx = (int)localPos.x;
        int cy = (int)localPos.y;
        float minDist = Mathf.Infinity;
        int rx = 0, ry = 0;
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                int x = cx + j, y = cy + i;
                RoomTile tile = room.map.GetTile(x, y);
                if (tile != null && tile.IsContentOfType(TileContentType.Floor))
                {
                    float dist = (new Vector2(x + .5f, y + .5f) - localPos).sqrMagnitude;
                    if (dist < minDist)
                    {
                        minDist = dist;
                        rx = x;
                        ry = y;
                    }
                }
            }
        }
        return new RoomCoord(rx + (int)roomZonePos.x, ry + (int)roomZonePos.y);
    }

    /// <summary>
    /// Measures from totalRect's min corner at 10 pixels per tile, then recentres. With xMin -5 and
    /// content width 400, tile x 15 gives 20 × 10 - 200 = 0, the content centre.
    /// </summary>
    private Vector2 Tile2Map(float tileCoordX, float tileCoordY)
    {
        return new Vector2
        (
            (tileCoordX - totalRect.xMin) * tileUnitsToMapPixelsRatio - contentSize.x / 2f,
            (tileCoordY - totalRect.yMin) * tileUnitsToMapPixelsRatio - contentSize.y / 2f
        );
    }
    private Vector2 Tile2Map(Vector2 tileCoord)
    {
        return Tile2Map(tileCoord.x, tileCoord.y);
    }
    private Vector2 Tile2Map(int tileCoordX, int tileCoordY)
    {
        return Tile2Map((float)tileCoordX, (float)tileCoordY);
    }
    public Vector2 Tile2Map(RoomCoord roomCoord)
    {
        return Tile2Map((float)roomCoord.x, (float)roomCoord.y);
    }

    private Vector2 Tile2MapIso(float tileCoordX, float tileCoordY)
    {
        return Tile2MapIso(new Vector2(tileCoordX, tileCoordY));
    }
    private Vector2 Tile2MapIso(Vector2 tileCoord)
    {
        // Tile coordinates are projected by AngleHelper.TileToIso with the arguments 60 and 45
        // before the pixel mapping.
        tileCoord = AngleHelper.TileToIso(tileCoord, 60, 45);
        return Tile2Map(tileCoord.x, tileCoord.y);
    }
    public Vector2 Tile2MapIso (RoomCoord roomCoord)
    {
        return Tile2MapIso(new Vector2(roomCoord.x, roomCoord.y));
    }

    /// <summary>
    /// Обновляет отметки мини- и микро-карт, включая положение иконки игрока и отметок удаленных игроков.
    /// </summary>
    private void UpdateMap()
    {
        // On the micro map, once the player icon comes within 5 tiles horizontally or 3 vertically
        // of the viewport edge, the view is recentred and culling rerun. Remote players, the
        // portal and the current room's enemy icon are refreshed in either mode.
        if (!isBuilt)
        {
            return;
        }
        PositionLocalPlayer();
        if (!showingMiniMap)
        {
            Vector2 thisPlayerMapCoord = Tile2MapIso(localPlayerCoord);
            if (!IsPointWithinViewport(thisPlayerMapCoord, 5, 3))
            {
                CenterOnRoom();
                DrawRooms();
                DrawCorridors();
            }
        }
        PositionRemotePlayersAllRooms();
        MapPortal();
        CheckEnemies();
    }

    private IEnumerator UpdateMapTimer()
    {
        // The update runs first and the wait follows, so the first refresh happens as soon as
        // Build starts the timer.
        UpdateMap();
        yield return new WaitForSeconds(updateTime);
        // Each run ends by starting its successor instead of looping, and the handle is replaced
        // so Build can always stop the newest run.
        mapUpdateCoroutine = StartCoroutine(UpdateMapTimer());
    }

    private void ZoomIn()
    {
        // A step is refused when it would leave the range; with maxZoomStep 0 and zoomStep 0,
        // ZoomIn returns without change.
        if (zoomStep + 1f > maxZoomStep)
        {
            return;
        }
        zoomStep++;
        SetZoom(true);
    }

    private void ZoomOut()
    {
        if (zoomStep - 1f < minZoomStep)
        {
            return;
        }
        zoomStep--;
        SetZoom(true);
    }

    public override void Init()
    {
        base.Init();
        // Marks the screen as taking control input through the base screen.
        isControlInput = true;
    }

    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        // Gameplay input is disabled and the UI cursor and camera blur enabled while the map is
        // open. The Map action is resubscribed as Close, removed first so it never stacks.
        GamePlayStateManager.Inst.DisableInput();
        GlobalInputManager.SetActiveCursor(CursorType.UI);
        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.SetActiveBlur(true);
        }
        GlobalInputManager.PlayerActions.OnMap -= Close;
        GlobalInputManager.PlayerActions.OnMap += Close;
        ShowHide(true);
        EnableInput(true);
    }

    protected override void OnHide(bool isHideView = true)
    {
        // Only the Close subscription is removed here; hiding the map itself happens in Close.
        GlobalInputManager.PlayerActions.OnMap -= Close;
    }

    /// <summary>
    /// Hides the map, turns the blur off and hands control back to the Battle screen.
    /// </summary>
    public void Close()
    {
        ShowHide(false);
        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.SetActiveBlur(false);
        }
        GameplayUIManager.Inst.Show(UIScreenName.Battle, null);
    }


    /// <summary>
    /// Cached drawing of one corridor. type and beginningDoorIndex record the last built shape so
    /// CorridorShow can skip rebuilding, and walls and fills stay null until the first build.
    /// </summary>
    private class MappedCorridor
    {
        public MappedCorridorType type;
        public CorridorDisposition corridorDisp;
        public int beginningDoorIndex;
        public Transform container;
        public Color color = Color.white;
        public UILineRendererList[] walls;
        public UIPolygon[] fills;
        public RawImage questionMark;

        /// <summary>
        /// Does nothing when the colour has not changed or nothing was built. Exceptions from
        /// renderers are caught and logged, and the cached colour is updated only after every
        /// renderer was recoloured.
        /// </summary>
        public void ChangeCorridorColor(Color corridorColor, Color symbolColor, float fillAlpha)
        {
            if (color == corridorColor || walls == null)
            {
                return;
            }
            try
            {
                foreach (UILineRendererList wall in walls)
                {
                    wall.color = corridorColor;
                }
                if (questionMark != null)
                {
                    questionMark.color = symbolColor;
                }
                if (fills != null)
                {
                    Color fillColor = new Color(corridorColor.r, corridorColor.g, corridorColor.b, fillAlpha);
                    foreach (var fill in fills)
                    {
                        fill.color = fillColor;
                    }
                }
                color = corridorColor;
            }
            catch
            {
                Debug.LogWarning("Error trying to change corridor color");
            }
        }
    }

    private enum MappedCorridorType
    {
        NotBuilt = 0,
        Stub = 1,
        Partial = 2,
        Full = 3
    }

    /// <summary>
    /// Cached drawing of one room: its container, outline, fill, label and every marker created for
    /// it, plus the last colour applied.
    /// </summary>
    private class MappedRoom
    {
        public Transform container;
        public UILineRendererList wallRenderer;
        public UIPolygon fillRenderer;
        public Room room;
        public bool isShown;
        public List<MappedRemovableObj> mappedObjs = new List<MappedRemovableObj>();
        public List<MappedBuilding> mappedBuildings = new List<MappedBuilding>();
        public RawImage enemy, zoneEnter;
        public MappedPortal portal;
        public Text label;
        public Color color = Color.white;
        public MiniMap miniMap;

        public bool ContainsObj(Transform t)
        {
            return mappedObjs.Exists(x => x.worldTransform == t);
        }

        public bool ContainsObj(Transform t, MapObjType type)
        {
            return mappedObjs.Exists(x => x.worldTransform == t && x.type == type);
        }

        public bool ContainsType(MapObjType type)
        {
            return mappedObjs.Exists(x => x.type == type);
        }

        public void RemoveObject(Transform t)
        {
            // Returns right after removing the first match, so the foreach never continues over
            // the list it just modified.
            foreach (MappedRemovableObj mo in mappedObjs)
            {
                if (mo.worldTransform == t)
                {
                    mo.RemoveFromMap();
                    mappedObjs.Remove(mo);
                    return;
                }
            }
        }

        public List<MappedRemovableObj> FindAll(MapObjType type)
        {
            return mappedObjs.FindAll(x => x.type == type);
        }

        /// <summary>
        /// Stores the colour for DrawRooms' change check. The fill takes the owning map's
        /// fillAlpha, and markers are recoloured with the current symbol and quest-mark colours.
        /// </summary>
        public void ChangeColor(Color roomColor)
        {
            color = roomColor;
            if (wallRenderer != null)
            {
                wallRenderer.color = roomColor;
            }
            if (fillRenderer != null)
            {
                fillRenderer.color = new Color(roomColor.r, roomColor.g, roomColor.b, miniMap.fillAlpha);
            }
            Color sc = miniMap.GetSymbolColor();
            if (enemy != null)
            {
                enemy.color = sc;
            }
            if (zoneEnter != null)
            {
                zoneEnter.color = sc;
            }
            if (portal != null)
            {
                portal.icon.color = sc;
            }
            foreach (var mo in mappedObjs)
            {
                if (mo.type != MapObjType.Quest)
                {
                    mo.SetColor(sc);
                }
                else
                {
                    mo.SetColor(miniMap.GetQuestMarkColor());
                }
            }
        }

        /// <summary>
        /// True when the position is within 1 unit of the portal or of any mapped object's world
        /// position made zone-relative. Buildings and the enemy icon are not part of this test.
        /// </summary>
        public bool IsCloseObjs(Vector2 pos)
        {
            if (portal != null)
            {
                if (Vector2.Distance(portal.coord, pos) <= 1)
                {
                    return true;
                }
            }
            Vector2 czp = ZoneGeneration.ZoneGenerationManager.Instance.curZonePos;
            return mappedObjs.Exists(x => Vector2.Distance((Vector2)x.worldTransform.position - czp, pos) <= 1);
        }
    }

    /// <summary>
    /// Link between a world object and its map icon; roomCoord is set only for remote players,
    /// whose icons are repositioned from it.
    /// </summary>
    private class MappedRemovableObj
    {
        public MapObjType type;
        public Transform worldTransform;
        public GameObject mappedObject;
        public RawImage icon;
        public RoomCoord roomCoord;

        public void RemoveFromMap()
        {
            // Only the icon is destroyed; the world object it stood for is untouched.
            GameObject.Destroy(icon.gameObject);
        }

        public void SetColor(Color c)
        {
            if (icon == null)
            {
                return;
            }
            icon.color = c;
        }
    }

    private class MappedPortal
    {
        public RawImage icon;
        /// <summary>
        /// Portal coordinate as read from the room, kept for the proximity test in IsCloseObjs.
        /// </summary>
        public Vector2 coord;
    }

    private class MappedBuilding
    {
        public Transform worldTransform;
        public UILineRendererList border;
        public UIPolygon fill;
    }
    /// <summary>
    /// How AddObj places an icon: Exact snaps the object's own position to a floor tile, Center
    /// uses the middle of the room's rectangle.
    /// </summary>
    enum ObjLocationType
    {
        Exact,
        Center
    }
}
