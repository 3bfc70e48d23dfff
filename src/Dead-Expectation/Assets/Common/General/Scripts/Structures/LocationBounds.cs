using UnityEngine;

/// <summary> Borders of a location (room, corridor) in world coordinates. </summary>
public struct LocationBounds
{
    public float left;
    public float right;
    public float bottom;
    public float top;

    public bool IsWithinLeftRightBounds(Vector2 p)
    {
        return p.x >= left && p.x <= right;
    }
}
