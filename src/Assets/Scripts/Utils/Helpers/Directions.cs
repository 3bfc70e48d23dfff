// Directions on the screen (and on the floor, which keeps the screen's x axis and quadrants).
// Values start at 0 and follow each other: arrays are indexed by (int)direction and sized by the enum's length.

public enum Direction2
{
    None,
    Left,
    Right
}

public enum Direction4
{
    None,
    Up,
    Down,
    Left,
    Right
}

// Clockwise from Up
public enum Direction8
{
    None,
    Up,
    UpRight,
    Right,
    DownRight,
    Down,
    DownLeft,
    Left,
    UpLeft
}

// Clockwise from UpRight; used as the "Direction" parameter of sprite animators and as the index of shoot points
public enum Direction4Diagonal
{
    UpRight,
    DownRight,
    DownLeft,
    UpLeft
}
