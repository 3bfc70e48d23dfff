/*
 * Scene component for one corridor between two rooms, exposed to the game through ILocation. The
 * expected order is BuildContainer, then Init, then Build. BuildContainer creates and names the
 * GameObject, and Init stores the layout, number and zone config. Build creates the builder whose
 * containers back the container properties, so those properties throw on a null builder before
 * Build. Geometry queries combine the transform's world position with the rectangles in disp, and
 * while a build runs, isBuilding makes GlobalPos log an error.
 */
using ZoneGeneration;
using System;
using UnityEngine;

public class Corridor : MonoBehaviour, ILocation
{
    #region Поля класса


    CorridorBuilder builder;
    ZoneConfig zoneConfig;

    [HideInInspector]
    public CorridorDisposition disp;

    int number;
    
    PickableObjectsMap _pickableMap;

    protected Transform _transform;
    float _wallHeight;

    bool _hasPlayer;

    #endregion

    #region Методы, применяемые к классу


    public void Init(CorridorDisposition disp, int number, ZoneConfig zoneConfig)
    {
        this.disp = disp;
        this.number = number;
        this.zoneConfig = zoneConfig;

        _pickableMap = new PickableObjectsMap(this);

        // The wall height is fixed at 10; it raises the top in GetBoundsWC and the height in
        // GetSizeForCameraWC.
        _wallHeight = 10;

        // An already cached transform is kept; GlobalPos reads _transform, so Init must run before
        // GlobalPos is used.
        if (_transform == null)
            _transform = transform;
    }

    /// <summary> Построить контейнер класса Corridor. Возвращается сам экземпляр. </summary>
    public static Corridor BuildContainer(CorridorDisposition corridorDisp, Transform zoneContainer)
    {
        // The object is named "C_" plus both door room names, in the order of the doors.
        GameObject cGo = new GameObject();

        string n1 = corridorDisp.doors[0].roomDisposition.room.RoomName;
        string n2 = corridorDisp.doors[1].roomDisposition.room.RoomName;

        String generatedName = "C_" + n1 + "_" + n2;
        

        cGo.name = generatedName;

        // With worldPositionStays false, the new object's local position stays at zero under the
        // zone container.
        cGo.transform.SetParent(zoneContainer, false);

        // The returned component is not initialised; Init must be called before Build.
        return cGo.AddComponent<Corridor>();
    }

    bool isBuilding;

    /// <summary> 
    /// Инициатор создания объекта в пустом контейнере corridor. Вызывает внутреннюю функциюю-строитель.
    /// </summary>
    public void Build(Action onFinish)
    {
        // Only the Bridge type has a builder; any other type throws before isBuilding is set.
        if (zoneConfig.corridorType == CorridorType.Bridge)
            builder = new BridgeBuilder(this, zoneConfig);
        else
            throw new Exception("Unknown corridor type");

        isBuilding = true;

        // isBuilding is cleared before onFinish runs, so GlobalPos reads inside the callback do
        // not log.
        builder.Build(() =>
        {
            isBuilding = false;
            onFinish();
        });
    }

    public bool AdjustCamera { get { return false; } }
    public float BackgroundHeight { get { return 0; } }

    /// <summary> Возвращает центр комнаты в глобальных координатах. </summary>
    public Vector2 Center
    {
        get
        {
            Vector2 c = GlobalPos;

            // A Single corridor returns the centre of its one rectangle; otherwise a coin flip
            // picks rect1 or rect2, so two reads can return different points.
            if (disp.assignment == CorridorAssignment.Single)
                return c + disp.rect.center;

            bool coin = RandomHelper.Coin();

            if (coin)
                return c + disp.rect1.center;

            return c + disp.rect2.center;
        }
    }

    public void CheckComplete() { /* пока не используется */ }

    /// <summary>
    /// Enemies and room props share the builder's "Empty" container.
    /// </summary>
    public Transform EnemiesContainer { get { return builder.emptyContainer; } }
    public FloorTileSettings FloorTileSettings { get { return builder.floorTileSettings; } }
    public FloorType FloorType { get { return builder.floorType; } }

    /// <summary>
    /// Example: GlobalPos (100, 50) with a rect spanning x 0 to 10 and y 0 to 4, and adjustment 0,
    /// gives left 100, right 109, bottom 50 and top 64, the top including the wall height. A
    /// positive adjustment shrinks every side.
    /// </summary>
    public LocationBounds GetBoundsWC(float adjustment = 0)
    {
        Rect r = disp.rect;

        Vector2 ltPos = this.GlobalPos;

        return new LocationBounds
        {
            left = ltPos.x + r.xMin + adjustment,
            right = ltPos.x + r.xMax - 1 - adjustment,
            bottom = ltPos.y + r.yMin + adjustment,
            top = ltPos.y + r.yMax + _wallHeight - adjustment
        };
    }
    public LocationBounds GetBoundsForCameraWC()
    {
        Rect r = disp.rect;

        Vector2 ltPos = this.GlobalPos;

        // Every side is padded outward by 2, and no wall height is added.
        float adjustment = 2;

        return new LocationBounds
        {
            left = ltPos.x + r.xMin - adjustment,  //adjustment = corridor floor height
            right = ltPos.x + r.xMax + adjustment,
            bottom = ltPos.y + r.yMin - adjustment,
            top = ltPos.y + r.yMax + adjustment
        };
    }

    public Room[] GetRooms()
    {
        Room r1 = disp.doors[0].roomDisposition.room;
        Room r2 = disp.doors[1].roomDisposition.room;

        return new Room[] { r1, r2 };
    }

    /// <summary>  Получить размерность комнаты в метрах, включая высоту подложки камеры  </summary>
    public Vector2 GetSizeForCameraWC()
    {
        // Example: a 10 by 4 rect gives 14 by 18, since the height also gets the wall height of
        // 10.
        Rect r = disp.rect;
        float adjustment = 2;

        return new Vector2(r.width + adjustment * 2, r.height + (adjustment * 2) + _wallHeight);
    }

    /// <summary> Global position of corridor </summary>
    public Vector2 GlobalPos
    {
        get
        {
            // This only logs; the position is still returned.
            if (isBuilding)
                Debug.LogError("Using global position while building the corridor");

            return _transform.position;
        }
    }

    public bool HasPlayer { get { return _hasPlayer; } set { _hasPlayer = value; } }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool IsComplete { get { return true; } }

    /// <summary> Returns true if the two given classes have the same ID (can be used to compare a room or a corridor) </summary>
    public bool IsSame(ILocation location)
    {
        // Any non-corridor location returns false; corridors match by the Number set in Init.
        if (location.LocationType != LocationType.Corridor)
            return false;

        return (location.Number == number);
    }

    /// <summary> Возвращает центр комнаты. </summary>
    public Vector2 LocalCenter
    {
        get
        {
            if (disp.assignment == CorridorAssignment.Single)
                return disp.rect.center;

            // Same random choice as Center, without the world offset.
            bool coin = RandomHelper.Coin();

            if (coin)
                return disp.rect1.center;

            return disp.rect2.center;
        }
    }
    public Transform LocationTransform { get { return transform; } }
    public LocationType LocationType { get { return LocationType.Corridor; } }

    public Rect MinRect { get { return disp.rect; } }
    public PickableObjectsMap PickableMap { get { return _pickableMap; } }
    public string Name { get { return gameObject.name; } }
    public int Number { get { return number; } }

    public Transform PcContainer { get { return builder.pcContainer; } }
    public Transform PickableItemsContainer { get { return builder.pickableItemsContainer; } }

    public Transform RoomPropsContainer { get { return builder.emptyContainer; } }

    

    public void SetAmbientLight(Color c, float intensity) { RenderSettings.ambientLight = c; }
    public ShellContainer ShellContainer { get { return builder.shellContainer; } }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public static void Show(Corridor[] corridors)
    {
        // The static helpers apply Show or Hide to each corridor in the array.
        foreach (Corridor corridor in corridors)
            corridor.Show();
    }

    public static void Hide(Corridor[] corridors)
    {
        foreach (Corridor corridor in corridors)
            corridor.Hide();
    }

    public Transform StainsContainer { get { return builder.stainsContainer; } }
    public float WallHeight { get { return _wallHeight; } }

    #endregion
}
