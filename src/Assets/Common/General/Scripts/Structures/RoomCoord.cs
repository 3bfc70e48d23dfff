using System;
using UnityEngine;

/// <summary> Integer tile coordinate inside a room (or a zone). </summary>
[Serializable]
public struct RoomCoord : IEquatable<RoomCoord>
{
    public int x;
    public int y;

    public RoomCoord(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary> The tile that holds the point </summary>
    public static RoomCoord FromVector2(Vector2 p)
    {
        return new RoomCoord(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y));
    }

    public static RoomCoord FromVector2Coords(float x, float y)
    {
        return new RoomCoord(Mathf.FloorToInt(x), Mathf.FloorToInt(y));
    }

    /// <summary> Whether the point lies on this tile </summary>
    public bool ApproxEq(Vector2 p)
    {
        return Mathf.FloorToInt(p.x) == x && Mathf.FloorToInt(p.y) == y;
    }

    public bool Equals(RoomCoord other)
    {
        return x == other.x && y == other.y;
    }

    public override bool Equals(object obj)
    {
        return obj is RoomCoord other && Equals(other);
    }

    public override int GetHashCode()
    {
        return x * 73856093 ^ y * 19349663;
    }

    public static bool operator ==(RoomCoord a, RoomCoord b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(RoomCoord a, RoomCoord b)
    {
        return !a.Equals(b);
    }

    public static implicit operator Vector2(RoomCoord c)
    {
        return new Vector2(c.x, c.y);
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
