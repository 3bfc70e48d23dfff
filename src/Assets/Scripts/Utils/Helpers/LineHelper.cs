using UnityEngine;

// 2D geometry of segments, polygons and rects
public static class LineHelper
{
    // The smallest rect holding all the points
    public static Rect GetMinRect(Vector2[] points)
    {
        if (points == null || points.Length == 0) return new Rect();
        float xMin = points[0].x, xMax = points[0].x, yMin = points[0].y, yMax = points[0].y;
        for (int i = 1; i < points.Length; i++)
        {
            xMin = Mathf.Min(xMin, points[i].x);
            xMax = Mathf.Max(xMax, points[i].x);
            yMin = Mathf.Min(yMin, points[i].y);
            yMax = Mathf.Max(yMax, points[i].y);
        }
        return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
    }

    // The common part of two rects; success is false when they do not overlap
    public static Rect RectIntersection(Rect a, Rect b, out bool success)
    {
        float xMin = Mathf.Max(a.xMin, b.xMin);
        float yMin = Mathf.Max(a.yMin, b.yMin);
        float xMax = Mathf.Min(a.xMax, b.xMax);
        float yMax = Mathf.Min(a.yMax, b.yMax);
        success = xMin <= xMax && yMin <= yMax;
        return success ? Rect.MinMaxRect(xMin, yMin, xMax, yMax) : new Rect();
    }

    // The rect grown by gap on every side
    public static Rect EnlargeRect(Rect r, float gap)
    {
        return Rect.MinMaxRect(r.xMin - gap, r.yMin - gap, r.xMax + gap, r.yMax + gap);
    }

    // The end of a horizontal segment with the smaller x, of a vertical one with the smaller y
    public static Vector2 GetLowestCoordPoint(LineDir dir, Vector2 a, Vector2 b)
    {
        if (dir == LineDir.Horizontal)
            return a.x <= b.x ? a : b;
        return a.y <= b.y ? a : b;
    }

    // Whether p lies on the segment ab (within tolerance)
    public static bool IsPointOnLine2D(Vector2 p, Vector2 a, Vector2 b, float tolerance)
    {
        Vector2 ab = b - a;
        float lengthSqr = ab.sqrMagnitude;
        if (lengthSqr <= tolerance * tolerance)
            return (p - a).magnitude <= tolerance;
        float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / lengthSqr);
        Vector2 closest = a + ab * t;
        return (p - closest).magnitude <= tolerance;
    }

    // Whether the segments a1a2 and b1b2 cross (touching at an end counts)
    public static bool IsIntersecting(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
    {
        float d1 = Cross(b2 - b1, a1 - b1);
        float d2 = Cross(b2 - b1, a2 - b1);
        float d3 = Cross(a2 - a1, b1 - a1);
        float d4 = Cross(a2 - a1, b2 - a1);

        if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
            return true;

        const float eps = 1e-6f;
        if (Mathf.Abs(d1) < eps && IsPointOnLine2D(a1, b1, b2, eps)) return true;
        if (Mathf.Abs(d2) < eps && IsPointOnLine2D(a2, b1, b2, eps)) return true;
        if (Mathf.Abs(d3) < eps && IsPointOnLine2D(b1, a1, a2, eps)) return true;
        if (Mathf.Abs(d4) < eps && IsPointOnLine2D(b2, a1, a2, eps)) return true;
        return false;
    }

    // Whether the point is inside the polygon (even-odd rule)
    public static bool PolyContainsPoint(Vector2[] poly, Vector2 p)
    {
        if (poly == null || poly.Length < 3) return false;
        bool inside = false;
        for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
        {
            if ((poly[i].y > p.y) != (poly[j].y > p.y)
                && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                inside = !inside;
        }
        return inside;
    }

    public static Vector3[] Vector2toVector3(Vector2[] points)
    {
        if (points == null) return null;
        var result = new Vector3[points.Length];
        for (int i = 0; i < points.Length; i++)
            result[i] = new Vector3(points[i].x, points[i].y, 0f);
        return result;
    }

    static float Cross(Vector2 a, Vector2 b)
    {
        return a.x * b.y - a.y * b.x;
    }
}
