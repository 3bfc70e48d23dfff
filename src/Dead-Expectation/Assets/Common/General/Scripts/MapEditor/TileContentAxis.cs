using System;

/// <summary>
/// None is 0 for an empty mask; Floor|BackWall is 3.
/// </summary>
[Flags]
public enum TileContentType
{
    None = 0,
    Floor = 1,
    BackWall = 2,
    FrontWall = 4,
    Border = 8,
    /// <summary>
    /// Угловая, а не просто коллайдер угла
    /// </summary>
    Corner = 16,
    Door = 32,
    /// <summary>
    /// Просто коллайдер
    /// </summary>
    Collider = 64,
    Blackness = 128,
    FloorShadow = 256,
    FloorShadowCorner = 512,
    FloorBorder = 1024,
    FloorCorner = 2048,
    WallSideShadow = 4096,
    CustomObj = 8192,
    Basement = 16384
}

/// <summary>
/// XY is 0 and the default axis.
/// </summary>
public enum TileContentAxis
{
    XY,
    XZ
}
