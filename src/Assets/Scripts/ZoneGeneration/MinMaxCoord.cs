using UnityEngine;

namespace ZoneGeneration
{
    /// <summary>
    /// Tile bounds of a corridor (or of one elbow): tiles x in [xMin, xMax), y in [yMin, yMax).
    /// cornerTileX/Y: the lower left tile of the corner of a bent corridor (the bounds' own corner otherwise).
    /// </summary>
    public struct MinMaxCoord
    {
        public int xMin;
        public int xMax;
        public int yMin;
        public int yMax;
        public int cornerTileX;
        public int cornerTileY;

        public MinMaxCoord(Rect r)
        {
            xMin = Mathf.RoundToInt(r.xMin);
            xMax = Mathf.RoundToInt(r.xMax);
            yMin = Mathf.RoundToInt(r.yMin);
            yMax = Mathf.RoundToInt(r.yMax);
            cornerTileX = xMin;
            cornerTileY = yMin;
        }

        public MinMaxCoord(Rect r, Rect corner) : this(r)
        {
            cornerTileX = Mathf.RoundToInt(corner.xMin);
            cornerTileY = Mathf.RoundToInt(corner.yMin);
        }
    }
}
