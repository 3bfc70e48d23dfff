/*
 * Floor surface kinds; None is zero, so it is the default.
 */
using System;

[Serializable]
public enum FloorType
{
    None,
    Wood,
    Stone,
    Earth,
    Metal,
    Carpet,
    Water,
    Blood,
    Acid,
    Oil
}
