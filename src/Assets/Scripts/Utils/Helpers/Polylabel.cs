using System.Collections.Generic;
using UnityEngine;

// Label position of a polygon: its pole of inaccessibility, the inner point farthest from the edges
// (found to the precision by subdividing square cells, best-bound first).
public class Polylabel
{
    private Vector2[] outer = new Vector2[0];
    private float precision = 1f;

    public void SetOuterPolygon(Vector2[] points)
    {
        outer = points ?? new Vector2[0];
    }

    public void SetPrecision(float value)
    {
        precision = value > 0f ? value : 1f;
    }

    public Vector2 GetLabelPos()
    {
        if (outer.Length == 0) return Vector2.zero;
        if (outer.Length < 3) return Centroid();

        Rect bounds = LineHelper.GetMinRect(outer);
        float cellSize = Mathf.Min(bounds.width, bounds.height);
        if (cellSize <= 0f) return bounds.center;
        float h = cellSize / 2f;

        var queue = new List<Cell>();
        for (float x = bounds.xMin; x < bounds.xMax; x += cellSize)
            for (float y = bounds.yMin; y < bounds.yMax; y += cellSize)
                queue.Add(new Cell(new Vector2(x + h, y + h), h, this));

        // the centroid and the middle of the bounds are the first guesses
        Cell best = new Cell(Centroid(), 0f, this);
        Cell middle = new Cell(bounds.center, 0f, this);
        if (middle.distance > best.distance) best = middle;

        while (queue.Count > 0)
        {
            int top = 0;
            for (int i = 1; i < queue.Count; i++)
                if (queue[i].max > queue[top].max) top = i;
            Cell cell = queue[top];
            queue[top] = queue[queue.Count - 1];
            queue.RemoveAt(queue.Count - 1);

            if (cell.distance > best.distance) best = cell;
            // no better point can be in this cell
            if (cell.max - best.distance <= precision) continue;

            h = cell.half / 2f;
            queue.Add(new Cell(cell.center + new Vector2(-h, -h), h, this));
            queue.Add(new Cell(cell.center + new Vector2(h, -h), h, this));
            queue.Add(new Cell(cell.center + new Vector2(-h, h), h, this));
            queue.Add(new Cell(cell.center + new Vector2(h, h), h, this));
        }
        return best.center;
    }

    // Distance from the point to the polygon's outline, negative outside
    private float SignedDistance(Vector2 p)
    {
        float minSqr = float.MaxValue;
        for (int i = 0, j = outer.Length - 1; i < outer.Length; j = i++)
            minSqr = Mathf.Min(minSqr, SegmentDistanceSqr(p, outer[j], outer[i]));
        float d = Mathf.Sqrt(minSqr);
        return LineHelper.PolyContainsPoint(outer, p) ? d : -d;
    }

    private static float SegmentDistanceSqr(Vector2 p, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        float lengthSqr = ab.sqrMagnitude;
        float t = lengthSqr > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / lengthSqr) : 0f;
        return (p - (a + ab * t)).sqrMagnitude;
    }

    // Centroid of the polygon's area (the mean of its points when it has none)
    private Vector2 Centroid()
    {
        float area = 0f;
        Vector2 c = Vector2.zero;
        for (int i = 0, j = outer.Length - 1; i < outer.Length; j = i++)
        {
            float f = outer[j].x * outer[i].y - outer[i].x * outer[j].y;
            c += (outer[j] + outer[i]) * f;
            area += f * 3f;
        }
        if (Mathf.Abs(area) > 1e-6f) return c / area;
        Vector2 sum = Vector2.zero;
        foreach (var p in outer) sum += p;
        return sum / outer.Length;
    }

    private struct Cell
    {
        public Vector2 center;
        public float half;      // half the cell's side
        public float distance;  // from the center to the outline
        public float max;       // the most any point of the cell can be from the outline

        public Cell(Vector2 center, float half, Polylabel poly)
        {
            this.center = center;
            this.half = half;
            distance = poly.SignedDistance(center);
            max = distance + half * Mathf.Sqrt(2f);
        }
    }
}
