/*
 * Eight border directions as combinable bit flags, clockwise from Upper, and four corner
 * orientations as a plain enum.
 */
using System;

[Flags]
[Serializable]
public enum RoomBorderOrientation
{
    Upper = 1,
    UpperRight = 2,
    Right = 4,
    LowerRight = 8,
    Lower = 16,
    LowerLeft = 32,
    Left = 64,
    UpperLeft = 128
}

[Serializable]
public enum RoomCornerOrientation
{
    LowerRight,
    UpperRight,
    UpperLeft,
    LowerLeft,
}
