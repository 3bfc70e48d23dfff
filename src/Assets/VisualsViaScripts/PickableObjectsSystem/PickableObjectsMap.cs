/*
 * Tracks which quarter-unit cells of a location hold pickable objects, so that new pickables can
 * be placed without overlapping. Callers pass world-space rectangles. Each corner is converted
 * into room coordinates and then into a clamped cell index, and IsRectFree, TakeRect and
 * ReleaseRect walk the inclusive cell range between the two corners.
 */
using UnityEngine;

public class PickableObjectsMap
{
    private ILocation location;
    private Room room;
    /// <summary>
    /// A cell is true while taken; cells are plain booleans, not counts.
    /// </summary>
    private bool[,] tilemap;
    private int col;
    private int row;

    private float timer;

    /// <summary>
    /// Four cells per unit, with the size floored: a MinRect of 10.7 by 6 gives a 40 by 24 grid.
    /// </summary>
    public PickableObjectsMap(ILocation location)
    {
        this.location = location;
        // Vector2TileCoord and Update read room, so the location must be a Room for any rectangle
        // call.
        room = location as Room;

        col = Mathf.FloorToInt(location.MinRect.width) * 4;
        row = Mathf.FloorToInt(location.MinRect.height) * 4;

        tilemap = new bool[col, row];
    }

    /// <summary>
    /// Returns false at the first taken cell it finds.
    /// </summary>
    public bool IsRectFree(Vector2 _min, Vector2 _max)
    {
        int[] minIndex = Vector2TileCoord(_min);
        // The -1 shift makes the max edge exclusive: a rectangle from x 0.3 to 2.0 maps to cells 1
        // through 7.
        int[] maxIndex = Vector2TileCoord(_max, -1);

        for (int i = minIndex[0]; i <= maxIndex[0]; i++)
        {
            for (int j = minIndex[1]; j <= maxIndex[1]; j++)
            {
                if (tilemap[i, j])
                {
                    return false;
                }
            }
        }
        return true;
    }

    public void TakeRect(Vector2 _min, Vector2 _max)
    {
        int[] minIndex = Vector2TileCoord(_min);
        int[] maxIndex = Vector2TileCoord(_max, -1);

        for (int i = minIndex[0]; i <= maxIndex[0]; i++)
        {
            for (int j = minIndex[1]; j <= maxIndex[1]; j++)
            {
                tilemap[i, j] = true;
            }
        }
    }

    /// <summary>
    /// Clears every cell in range, including cells that an overlapping rectangle also took.
    /// </summary>
    public void ReleaseRect(Vector2 _min, Vector2 _max)
    {
        int[] minIndex = Vector2TileCoord(_min);
        int[] maxIndex = Vector2TileCoord(_max, -1);

        for (int i = minIndex[0]; i <= maxIndex[0] ; i++)
        {
            for (int j = minIndex[1]; j <= maxIndex[1]; j++)
            {
                tilemap[i, j] = false;
            }
        }
    }

    private int[] Vector2TileCoord(Vector2 pos, int cor = 0)
    {
        int[] result = new int[2];

        pos = room.config.roomCoord(pos - room.GlobalPos);

        // Clamping keeps indexes inside the grid, so points outside the room map onto edge cells.
        result[0] = Mathf.RoundToInt(Mathf.Clamp(pos.x * 4 + cor, 0, col - 1));
        result[1] = Mathf.RoundToInt(Mathf.Clamp(pos.y * 4 + cor, 0, row - 1));

        return result;
    }

    /// <summary>
    /// Once the timer passes one second, draws a short debug mark in each cell, red for taken and
    /// green for free, lasting one second.
    /// </summary>
    private void Update()
    {
        timer += Time.deltaTime;
        if(timer > 1)
        {
            timer = 0;
            for (int i = 0; i < col; i++)
            {
                for (int j = 0; j < row; j++)
                {
                    Vector3 p1 = location.GlobalPos + room.config.iPos(new Vector3(i * 0.25f + 0.1f, j * 0.25f + 0.1f));
                    Vector3 p2 = p1 + new Vector3(0.05f, 0.05f, 0);
                    if (tilemap[i, j])
                    {
                        // Draw a Red Line
                        Debug.DrawLine(p1, p2, Color.red, 1f);
                    }
                    else
                    {
                        // Draw a Green Line
                        Debug.DrawLine(p1, p2, Color.green, 1f);
                    }
                }
            }
        }
    }
}
