using UnityEngine;

/// <summary> What a tile content is found for: the room itself, the minimap, or the rooms of the built zone. </summary>
public enum ContentPurpose
{
    Default,
    MiniMap,
    Rooms
}

/// <summary> One thing on a tile of a room map (floor, wall, border, door...) and the object built for it. </summary>
public class TileContent
{
    public TileContentType type;
    public ContentPurpose purpose;
    public GameObject gameObject;
    public RoomBorderOrientation borderOrientation;
    public RoomCornerType cornerType;
    public RoomCornerOrientation cornerOrientation;
    public FloorColliderOrientation colliderOrientation;
    public TileContent wall;    // the back wall a border or a corner of the minimap lies against
    public bool isBase;         // the lowest row of a wall
    public bool isLower;
    public int yBase;           // the row (y) the wall stands on

    public static TileContent Floor()
    {
        return new TileContent { type = TileContentType.Floor };
    }

    public static TileContent BackWall(int y, RoomBorderOrientation orientation)
    {
        return new TileContent { type = TileContentType.BackWall, borderOrientation = orientation, yBase = y, isBase = true };
    }

    public static TileContent FrontWall(int y, RoomBorderOrientation orientation)
    {
        return new TileContent { type = TileContentType.FrontWall, borderOrientation = orientation, yBase = y, isBase = true, isLower = true };
    }

    public static TileContent Basement(RoomBorderOrientation orientation)
    {
        return new TileContent { type = TileContentType.Basement, borderOrientation = orientation };
    }

    public static TileContent Border(RoomBorderOrientation orientation, ContentPurpose purpose, TileContent wall)
    {
        return new TileContent { type = TileContentType.Border, borderOrientation = orientation, purpose = purpose, wall = wall };
    }

    public static TileContent Corner(RoomCornerType cornerType, RoomCornerOrientation cornerOrientation, ContentPurpose purpose, TileContent wall)
    {
        return new TileContent { type = TileContentType.Corner, cornerType = cornerType, cornerOrientation = cornerOrientation, purpose = purpose, wall = wall };
    }

    public static TileContent Collider(FloorColliderOrientation orientation)
    {
        return new TileContent { type = TileContentType.Collider, colliderOrientation = orientation };
    }

    public static TileContent ShadowFloor(RoomBorderOrientation orientation)
    {
        return new TileContent { type = TileContentType.FloorShadow, borderOrientation = orientation };
    }

    public static TileContent ShadowFloorCorner(RoomCornerType cornerType, RoomCornerOrientation cornerOrientation)
    {
        return new TileContent { type = TileContentType.FloorShadowCorner, cornerType = cornerType, cornerOrientation = cornerOrientation };
    }

    public static TileContent WallSideShadow(RoomBorderOrientation orientation)
    {
        return new TileContent { type = TileContentType.WallSideShadow, borderOrientation = orientation };
    }

    public static TileContent FloorBorder(RoomBorderOrientation orientation)
    {
        return new TileContent { type = TileContentType.FloorBorder, borderOrientation = orientation };
    }

    public static TileContent BlackTile()
    {
        return new TileContent { type = TileContentType.Blackness };
    }
}
