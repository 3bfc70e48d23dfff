using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary> State of a door between two rooms </summary>
public enum DoorState
{
    Open,
    Closed,                 // closed, opens when the player walks into it
    MagicallyClosed,        // locked by a spell while the room has live monsters
    Secret,                 // hidden behind a wall until found
    SecretMagicallyClosed,  // hidden and locked
    Decorative              // only a picture of a door
}

/// <summary> Where a door stands: Room.AddDoor gives them to Door.Init </summary>
public class DoorProps
{
    public int width;                   // passage size, tiles
    public RoomCoord localPosition;     // start of the passage on the room border (room tiles)
    public DoorOrientation orientation;
    public string name;
    public Room room;
    public int idx;
    public DoorArea area;
}

/// <summary>
/// A door on the border of a room, joined to the door of the next room. The player leaves the room by walking into
/// the passage of an open or closed door (its exit trigger); doors are locked by a spell while the room has live
/// monsters. Subclasses give the tiles a door of their shape takes.
/// </summary>
public class Door : MonoBehaviour
{
    [Tooltip("Ширина прохода, тайлов")]
    public int passageSize = 2;
    [Tooltip("Шаг сдвига двери вдоль стены, тайлов")]
    public int shiftStep = 1;
    [Tooltip("Показать в редакторе тайлы, которые занимает дверь")]
    public bool debugOverwrite;
    [Tooltip("Что дверь убирает из тайлов, которые занимает")]
    public TileContentType deleteRoomObjectsMask = TileContentType.BackWall | TileContentType.FrontWall |
        TileContentType.Basement | TileContentType.Collider | TileContentType.Border | TileContentType.Corner |
        TileContentType.FloorBorder | TileContentType.FloorShadow | TileContentType.WallSideShadow;
    [Tooltip("С каких сторон дверь убирает содержимое тайлов")]
    public RoomBorderOrientation deleteContentOrientationMask = (RoomBorderOrientation)255;

    [Header("Виды двери")]
    public GameObject opened;
    public GameObject closed;
    public GameObject secret;
    public DoorSpell spell;
    [Tooltip("Триггер выхода из комнаты (BoxCollider), выставляется по проходу")]
    public BoxCollider exitTrigger;

    [HideInInspector]
    public Corridor corridor;

    /// <summary> Raised when a door opens, with the state it had </summary>
    public static event Action<DoorState> OnDoorOpen;

    // how far in front of the passage the player appears when entering the room by this door, tiles
    private const float PlayerEntryDistance = 1.5f;
    // depth of the exit trigger beyond the room border, tiles
    private const float ExitTriggerDepth = 1f;

    private DoorProps _props;
    private DoorState _state = DoorState.Closed;
    private Door connectedDoor;

    public DoorProps props
    {
        get { return _props; }
        protected set { _props = value; }
    }

    public DoorState state
    {
        get { return _state; }
    }

    public string Name
    {
        get { return _props != null && !string.IsNullOrEmpty(_props.name) ? _props.name : name; }
    }

    public Door ConnectedDoor
    {
        get { return connectedDoor; }
    }

    public Room OwnerRoom
    {
        get { return _props != null ? _props.room : null; }
    }

    public Room ConnectedRoom
    {
        get { return connectedDoor != null ? connectedDoor.OwnerRoom : null; }
    }

    public static void ConnectDoors(Door a, Door b)
    {
        if (a != null)
            a.connectedDoor = b;
        if (b != null)
            b.connectedDoor = a;
    }

    public virtual void Init(DoorProps p)
    {
        props = p;
        if (p.area != null)
            p.area.door = this;
        if (!string.IsNullOrEmpty(p.name))
            gameObject.name = p.name;

        Room room = p.room;
        if (room != null)
        {
            Transform t = transform;
            t.SetParent(room.DoorContainer != null ? room.DoorContainer : room.transform, true);
            t.position = (room.GlobalPos + room.config.iPos(p.localPosition.x, p.localPosition.y)).OnFloor();
            PlaceExitTrigger(room.config);
        }

        _state = DoorState.Closed;
        UpdateView();
    }

    #region Tiles

    /// <summary> Room tiles the door takes (walls there are removed) </summary>
    public virtual RoomCoord[] GetFullTileset()
    {
        var tiles = new List<RoomCoord>();
        int x = props.localPosition.x, y = props.localPosition.y;
        for (int i = 0; i < props.width; i++)
        {
            switch (props.orientation)
            {
                case DoorOrientation.Top:
                    tiles.Add(new RoomCoord(x + i, y));
                    tiles.Add(new RoomCoord(x + i, y + 1));
                    break;
                case DoorOrientation.Bottom:
                    tiles.Add(new RoomCoord(x + i, y));
                    tiles.Add(new RoomCoord(x + i, y - 1));
                    break;
                case DoorOrientation.Left:
                    tiles.Add(new RoomCoord(x, y + i));
                    tiles.Add(new RoomCoord(x - 1, y + i));
                    break;
                default:
                    tiles.Add(new RoomCoord(x, y + i));
                    tiles.Add(new RoomCoord(x + 1, y + i));
                    break;
            }
        }
        return tiles.ToArray();
    }

    /// <summary> Room tiles of the passage just beyond the border (the minimap shows no wall there) </summary>
    public virtual RoomCoord[] GetPassageTiles()
    {
        return GetRowBeyondBorder(0);
    }

    /// <summary> Tiles whose blackness (the dark around the room) is cut away for the passage </summary>
    public RoomCoord[] GetBlackTilesCoords()
    {
        var tiles = new List<RoomCoord>(GetRowBeyondBorder(0));
        tiles.AddRange(GetRowBeyondBorder(1));
        return tiles.ToArray();
    }

    private RoomCoord[] GetRowBeyondBorder(int distance)
    {
        var tiles = new RoomCoord[props.width];
        int x = props.localPosition.x, y = props.localPosition.y;
        for (int i = 0; i < props.width; i++)
        {
            switch (props.orientation)
            {
                case DoorOrientation.Top:
                    tiles[i] = new RoomCoord(x + i, y + distance);
                    break;
                case DoorOrientation.Bottom:
                    tiles[i] = new RoomCoord(x + i, y - 1 - distance);
                    break;
                case DoorOrientation.Left:
                    tiles[i] = new RoomCoord(x - 1 - distance, y + i);
                    break;
                default:
                    tiles[i] = new RoomCoord(x + distance, y + i);
                    break;
            }
        }
        return tiles;
    }

    #endregion Tiles

    #region Player

    /// <summary> Which way the player looks when entering the room by this door (into the room) </summary>
    public virtual Direction4 GetPlayerDirection()
    {
        switch (props.orientation)
        {
            case DoorOrientation.Top: return Direction4.Down;
            case DoorOrientation.Bottom: return Direction4.Up;
            case DoorOrientation.Left: return Direction4.Right;
            default: return Direction4.Left;
        }
    }

    public Vector3 position
    {
        get { return transform.position; }
    }

    /// <summary> Middle of the passage on the room border (world, on the floor), zero if the door is not placed </summary>
    public Vector3 GetREALDoorMiddlePoint()
    {
        if (props == null || props.room == null)
            return Vector3.zero;
        float x = props.localPosition.x, y = props.localPosition.y, half = props.width / 2f;
        Vector2 middle = props.orientation == DoorOrientation.Top || props.orientation == DoorOrientation.Bottom
            ? new Vector2(x + half, y) : new Vector2(x, y + half);
        return (props.room.GlobalPos + props.room.config.iPos(middle)).OnFloor();
    }

    /// <summary> Where the player appears when entering the room by this door (world, isometric view) </summary>
    public Vector2 GetPlayerIsoPosition()
    {
        Room room = props.room;
        return room.GlobalPos + room.config.iPos(GetPlayerTile());
    }

    /// <summary> Where the player appears when entering the room by this door (zone tiles) </summary>
    public Vector2 GetPlayerWorldPosition()
    {
        return props.room.ZonePos + GetPlayerTile();
    }

    private Vector2 GetPlayerTile()
    {
        float x = props.localPosition.x, y = props.localPosition.y, half = props.width / 2f;
        switch (props.orientation)
        {
            case DoorOrientation.Top: return new Vector2(x + half, y - PlayerEntryDistance);
            case DoorOrientation.Bottom: return new Vector2(x + half, y + PlayerEntryDistance);
            case DoorOrientation.Left: return new Vector2(x + PlayerEntryDistance, y + half);
            default: return new Vector2(x - PlayerEntryDistance, y + half);
        }
    }

    // The player walks into the passage: leave the room by this door
    private void OnTriggerEnter(Collider col)
    {
        if (!col.CompareTag("Player") || col.isTrigger)
            return;
        if (_state != DoorState.Open && _state != DoorState.Closed)
            return;
        if (connectedDoor == null || props == null || props.room == null || !props.room.HasPlayer)
            return;
        ZoneManager zm = ZoneManager.Instance;
        if (zm == null || !ReferenceEquals(zm.actualLocation, props.room))
            return;

        Open();
        zm.OnRoomExit(this);
    }

    #endregion Player

    #region State

    public bool IsSecret()
    {
        return _state == DoorState.Secret || _state == DoorState.SecretMagicallyClosed;
    }

    public void Open()
    {
        DoorState prevState = _state;
        if (prevState == DoorState.Decorative)
            return;
        OpenDoor();
        if (prevState != DoorState.Open)
            OnDoorOpen?.Invoke(prevState);
    }

    protected virtual void OpenDoor()
    {
        bool wasLocked = _state == DoorState.MagicallyClosed || _state == DoorState.SecretMagicallyClosed;
        _state = DoorState.Open;
        if (wasLocked)
            VanishSpell();
        UpdateView();
    }

    public virtual void Close(DoorState closedState)
    {
        _state = closedState;
        UpdateView();
    }

    /// <summary> Hides the door behind a wall (it leads to a secret room) </summary>
    public virtual void MakeSecret()
    {
        Close(DoorState.Secret);
    }

    /// <summary> Only the picture of a closed door, that nobody goes through </summary>
    public void MakeDecorative()
    {
        _state = DoorState.Decorative;
        if (exitTrigger != null)
            exitTrigger.enabled = false;
        UpdateView();
    }

    /// <summary> Locks the door while the room has live monsters </summary>
    public void SpellLock()
    {
        if (_state == DoorState.Open || _state == DoorState.Closed)
            Close(DoorState.MagicallyClosed);
        else if (_state == DoorState.Secret)
            Close(DoorState.SecretMagicallyClosed);
    }

    /// <summary> Removes the spell lock (the room is complete); the door stays closed </summary>
    public void RemoveLockingSpell()
    {
        if (_state == DoorState.MagicallyClosed)
        {
            _state = DoorState.Closed;
            VanishSpell();
            UpdateView();
        }
        else if (_state == DoorState.SecretMagicallyClosed)
        {
            _state = DoorState.Secret;
            VanishSpell();
            UpdateView();
        }
    }

    private void VanishSpell()
    {
        if (spell == null || !spell.gameObject.activeSelf)
            return;
        if (spell.isActiveAndEnabled)
            spell.RemoveSpell(OnSpellVanished);
        else
            spell.gameObject.SetActive(false);
    }

    private void OnSpellVanished()
    {
        if (spell != null && _state != DoorState.MagicallyClosed && _state != DoorState.SecretMagicallyClosed)
            spell.gameObject.SetActive(false);
    }

    private void UpdateView()
    {
        bool hidden = IsSecret();
        SetActive(opened, _state == DoorState.Open);
        SetActive(closed, !hidden && _state != DoorState.Open);
        SetActive(secret, hidden);
        // the spell shows when the door locks; it goes away by itself (VanishSpell) when unlocked
        if (spell != null && _state == DoorState.MagicallyClosed && !spell.gameObject.activeSelf)
            spell.gameObject.SetActive(true);
    }

    private static void SetActive(GameObject go, bool active)
    {
        if (go != null && go.activeSelf != active)
            go.SetActive(active);
    }

    #endregion State

    // The exit trigger covers the passage beyond the border: turned as the floor tiles, sized in tiles
    private void PlaceExitTrigger(RoomConfig config)
    {
        if (exitTrigger == null)
            return;
        Transform t = exitTrigger.transform;
        if (t != transform)
        {
            t.localPosition = Vector3.zero;
            t.rotation = Quaternion.Euler(config.xRot, 0, config.zRot);
        }
        float w = props.width, d = ExitTriggerDepth;
        const float thickness = 4f;
        switch (props.orientation)
        {
            case DoorOrientation.Top:
                exitTrigger.center = new Vector3(w / 2f, d / 2f, 0);
                exitTrigger.size = new Vector3(w, d, thickness);
                break;
            case DoorOrientation.Bottom:
                exitTrigger.center = new Vector3(w / 2f, -d / 2f, 0);
                exitTrigger.size = new Vector3(w, d, thickness);
                break;
            case DoorOrientation.Left:
                exitTrigger.center = new Vector3(-d / 2f, w / 2f, 0);
                exitTrigger.size = new Vector3(d, w, thickness);
                break;
            default:
                exitTrigger.center = new Vector3(d / 2f, w / 2f, 0);
                exitTrigger.size = new Vector3(d, w, thickness);
                break;
        }
        exitTrigger.isTrigger = true;
    }
}
