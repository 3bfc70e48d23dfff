using UnityEngine;

// Angles and directions of the isometric world.
// Angles are in degrees, 0 = right, counter-clockwise (as Mathf.Atan2), normalized to [0, 360).
// The camera looks along +z; the floor is the plane turned by FloorAngle (60) degrees around x, so a floor vector
// (x, y) is seen on the screen as (x, y * cos60) and a point of the floor has z = y * tan60.
public static class AngleHelper
{
    public const float FloorAngle = 60f;
    public const float IsoAngle = 45f;              // tiles are turned by 45 degrees around z before the tilt
    public const float ShootingHeight = 0.7f;       // height above the floor where bullets fly
    public const float SectorAngle16 = 360f / 16f;

    static readonly float floorCos = Mathf.Cos(FloorAngle * Mathf.Deg2Rad);
    static readonly float floorSin = Mathf.Sin(FloorAngle * Mathf.Deg2Rad);
    static readonly float floorTan = Mathf.Tan(FloorAngle * Mathf.Deg2Rad);

    #region Angles

    // Angle to [0, 360)
    public static float FixAngle(float angle)
    {
        angle %= 360f;
        if (angle < 0f) angle += 360f;
        if (angle >= 360f) angle -= 360f;
        return angle;
    }

    public static float Vector2Angle(Vector2 v)
    {
        return FixAngle(Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg);
    }

    // Rotation around z that turns the x axis along v
    public static float Vector2EulerZ(Vector2 v)
    {
        return Vector2Angle(v);
    }

    // Rotation around z of an object lying on the floor (euler x = 60) so that it is seen along the screen vector v
    public static float Vector2EulerZIsometric(Vector2 v)
    {
        return Vector2Angle(new Vector2(v.x, v.y / floorCos));
    }

    public static bool IsAnglesClose(float a, float b, float maxDelta)
    {
        return Mathf.Abs(Mathf.DeltaAngle(a, b)) <= maxDelta;
    }

    public static bool IsVectorsClose(Vector2 a, Vector2 b, float maxAngle)
    {
        return Vector2.Angle(a, b) <= maxAngle;
    }

    // Sector 0..15 of 22.5 degrees: sector i holds the angles [22.5 * i, 22.5 * (i + 1))
    public static int GetAngle16Sector(Vector2 v)
    {
        int sector = Mathf.FloorToInt(Vector2Angle(v) / SectorAngle16);
        return Mathf.Clamp(sector, 0, 15);
    }

    // The 16 sector angles 0, 22.5 .. 337.5 (a new array each call)
    public static float[] GetAngles16()
    {
        float[] angles = new float[16];
        for (int i = 0; i < angles.Length; i++)
            angles[i] = i * SectorAngle16;
        return angles;
    }

    #endregion

    #region Positions

    public static Vector2 GetPos(Vector2 center, float angle)
    {
        return GetPos(center, angle, 1f, 1f);
    }

    public static Vector2 GetPos(Vector2 center, float angle, float distance)
    {
        return GetPos(center, angle, distance, distance);
    }

    // Point of the ellipse of radii (xDistance, yDistance) around center at the angle
    public static Vector2 GetPos(Vector2 center, float angle, float xDistance, float yDistance)
    {
        float rad = angle * Mathf.Deg2Rad;
        return new Vector2(center.x + Mathf.Cos(rad) * xDistance, center.y + Mathf.Sin(rad) * yDistance);
    }

    public static Vector3 GetPosVector3(Vector3 center, float angle, float distance)
    {
        float rad = angle * Mathf.Deg2Rad;
        return new Vector3(center.x + Mathf.Cos(rad) * distance, center.y + Mathf.Sin(rad) * distance, center.z);
    }

    public static Vector2 Rotate2DPoint(Vector2 point, float angle)
    {
        float rad = angle * Mathf.Deg2Rad;
        float cos = Mathf.Cos(rad);
        float sin = Mathf.Sin(rad);
        return new Vector2(point.x * cos - point.y * sin, point.x * sin + point.y * cos);
    }

    // A vector of the floor's own plane (x, y) turned into the world as the floor lies (60 degrees around x)
    public static Vector3 Rotate60x(this Vector2 v)
    {
        return new Vector3(v.x, v.y * floorCos, v.y * floorSin);
    }

    public static Vector3 Rotate60x(this Vector3 v)
    {
        return new Vector3(v.x, v.y * floorCos - v.z * floorSin, v.y * floorSin + v.z * floorCos);
    }

    // The point of the floor seen at the screen position (x, y)
    public static Vector3 OnFloor(this Vector2 v)
    {
        return new Vector3(v.x, v.y, v.y * floorTan);
    }

    public static Vector3 OnFloor(this Vector3 v)
    {
        return new Vector3(v.x, v.y, v.y * floorTan);
    }

    // The point seen at the screen position of p that stands height above the floor
    // (its depth is the one of the floor point under it)
    public static Vector3 Point2PointOnHeight(Vector3 p, float height)
    {
        return new Vector3(p.x, p.y, (p.y - height) * floorTan);
    }

    // The point of the plane where bullets fly (parallel to the floor, ShootingHeight above it) seen at p
    public static Vector3 OnShootingPlane(Vector3 p)
    {
        return Point2PointOnHeight(p, ShootingHeight);
    }

    public static Vector3 OnShootingPlane(Vector2 p)
    {
        return Point2PointOnHeight(p, ShootingHeight);
    }

    // Tile coordinates as the isometric view shows them (turned zRot around z, then xRot around x)
    public static Vector2 TileToIso(Vector2 tile, float xRot = FloorAngle, float zRot = IsoAngle)
    {
        return Quaternion.Euler(xRot, 0, zRot) * new Vector3(tile.x, tile.y, 0f);
    }

    // The smallest rect holding the isometric view of a rect of tiles
    public static Rect RectToIso(Rect r, float xRot = FloorAngle, float zRot = IsoAngle)
    {
        Quaternion q = Quaternion.Euler(xRot, 0, zRot);
        Vector2[] corners =
        {
            q * new Vector3(r.xMin, r.yMin, 0f),
            q * new Vector3(r.xMax, r.yMin, 0f),
            q * new Vector3(r.xMax, r.yMax, 0f),
            q * new Vector3(r.xMin, r.yMax, 0f)
        };
        float xMin = corners[0].x, xMax = corners[0].x, yMin = corners[0].y, yMax = corners[0].y;
        for (int i = 1; i < corners.Length; i++)
        {
            xMin = Mathf.Min(xMin, corners[i].x);
            xMax = Mathf.Max(xMax, corners[i].x);
            yMin = Mathf.Min(yMin, corners[i].y);
            yMax = Mathf.Max(yMax, corners[i].y);
        }
        return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
    }

    #endregion

    #region Directions

    public static Direction8 Angle2Direction8(float angle)
    {
        int sector = Mathf.FloorToInt(FixAngle(angle + 22.5f) / 45f) % 8;
        switch (sector)
        {
            case 0: return Direction8.Right;
            case 1: return Direction8.UpRight;
            case 2: return Direction8.Up;
            case 3: return Direction8.UpLeft;
            case 4: return Direction8.Left;
            case 5: return Direction8.DownLeft;
            case 6: return Direction8.Down;
            default: return Direction8.DownRight;
        }
    }

    // Left for the angles of the left half (90, 270]
    public static Direction2 Angle2Direction2(float angle)
    {
        angle = FixAngle(angle);
        return angle > 90f && angle <= 270f ? Direction2.Left : Direction2.Right;
    }

    public static Direction8 Vector2Direction8(this Vector2 v)
    {
        if (v.x == 0f && v.y == 0f) return Direction8.None;
        return Angle2Direction8(Vector2Angle(v));
    }

    public static Direction4 Vector2Direction4(this Vector2 v)
    {
        if (v.x == 0f && v.y == 0f) return Direction4.None;
        if (Mathf.Abs(v.x) >= Mathf.Abs(v.y))
            return v.x > 0f ? Direction4.Right : Direction4.Left;
        return v.y > 0f ? Direction4.Up : Direction4.Down;
    }

    public static Direction2 Vector2Direction2(this Vector2 v)
    {
        if (v.x < 0f) return Direction2.Left;
        if (v.x > 0f) return Direction2.Right;
        return Direction2.None;
    }

    // Quadrant of v; a zero vector faces DownRight (towards the camera)
    public static Direction4Diagonal Vector2Direction4Diagonal(Vector2 v)
    {
        bool up = v.y > 0f;
        bool left = v.x < 0f;
        if (up) return left ? Direction4Diagonal.UpLeft : Direction4Diagonal.UpRight;
        return left ? Direction4Diagonal.DownLeft : Direction4Diagonal.DownRight;
    }

    // Direction of stick or key axes; None when both are zero
    public static Direction8 Axes2Direction8(float x, float y)
    {
        return Vector2Direction8(new Vector2(x, y));
    }

    public static Direction4 Axes2Direction(float x, float y)
    {
        return Vector2Direction4(new Vector2(x, y));
    }

    public static float Direction8ToEulerZ(Direction8 d)
    {
        switch (d)
        {
            case Direction8.UpRight: return 45f;
            case Direction8.Up: return 90f;
            case Direction8.UpLeft: return 135f;
            case Direction8.Left: return 180f;
            case Direction8.DownLeft: return 225f;
            case Direction8.Down: return 270f;
            case Direction8.DownRight: return 315f;
            default: return 0f; // Right, None
        }
    }

    // Unit vector of the direction (zero for None)
    public static Vector2 Direction8ToVector(Direction8 d)
    {
        if (d == Direction8.None) return Vector2.zero;
        float rad = Direction8ToEulerZ(d) * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
    }

    public static float Direction2EulerZ(Direction4Diagonal d)
    {
        switch (d)
        {
            case Direction4Diagonal.UpRight: return 45f;
            case Direction4Diagonal.UpLeft: return 135f;
            case Direction4Diagonal.DownLeft: return 225f;
            default: return 315f;
        }
    }

    // Left, UpLeft, DownLeft: the sprite is drawn flipped
    public static bool IsInLeftSemiCircle(Direction8 d)
    {
        return d == Direction8.Left || d == Direction8.UpLeft || d == Direction8.DownLeft;
    }

    // Up and Down go to the right-hand diagonal, as the sprites face right unless flipped
    public static Direction4Diagonal Direction8ToDirection4Diagonal(Direction8 d)
    {
        switch (d)
        {
            case Direction8.Up:
            case Direction8.UpRight: return Direction4Diagonal.UpRight;
            case Direction8.UpLeft: return Direction4Diagonal.UpLeft;
            case Direction8.Left:
            case Direction8.DownLeft: return Direction4Diagonal.DownLeft;
            default: return Direction4Diagonal.DownRight;
        }
    }

    // A direction along the tile axes of a room (doors give them) as the isometric view shows it:
    // tile x goes up-right on the screen, tile y up-left
    public static Direction8 Dir4toDir8(Direction4 d)
    {
        switch (d)
        {
            case Direction4.Right: return Direction8.UpRight;
            case Direction4.Up: return Direction8.UpLeft;
            case Direction4.Left: return Direction8.DownLeft;
            case Direction4.Down: return Direction8.DownRight;
            default: return Direction8.None;
        }
    }

    // Whether two directions are at most maxSteps steps of 45 degrees apart
    public static bool IsNearby(Direction8 a, Direction8 b, int maxSteps = 1)
    {
        if (a == b) return true;
        if (a == Direction8.None || b == Direction8.None) return false;
        int steps = Mathf.Abs((int)a - (int)b);
        if (steps > 4) steps = 8 - steps;
        return steps <= maxSteps;
    }

    #endregion
}
