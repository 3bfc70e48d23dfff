/// <summary>
/// Eight corridor direction pairings combining top, bottom, left and right.
/// </summary>
public enum TestCorridorDir
{
    TopRight,
    TopLeft,
    BottomRight,
    BottomLeft,
    RightTop,
    RightBottom,
    LeftTop,
    LeftBottom
}
