using UnityEngine;

/// <summary>
/// The floor tiles of a room config: tile (x, y) (room coordinates) is floor when the floor polygon holds its
/// center. Answers whether a tile is floor or lies near the floor (for the zone planner's gaps).
/// </summary>
public class RoomArea
{
	private readonly string roomName;
	private readonly Rect _rect;
	private readonly int xMin;
	private readonly int yMin;
	private readonly int _width;
	private readonly int _height;
	private readonly bool[,] floor;
	// floorSum[x, y] = floor tiles in [0, x) x [0, y) of the grid
	private readonly int[,] floorSum;

	public RoomArea(Vector2[] floorVerts, string roomName)
	{
		this.roomName = roomName;
		_rect = LineHelper.GetMinRect(floorVerts);
		xMin = Mathf.FloorToInt(_rect.xMin);
		yMin = Mathf.FloorToInt(_rect.yMin);
		_width = Mathf.CeilToInt(_rect.xMax) - xMin;
		_height = Mathf.CeilToInt(_rect.yMax) - yMin;

		floor = new bool[_width, _height];
		floorSum = new int[_width + 1, _height + 1];
		for (int x = 0; x < _width; x++)
		{
			for (int y = 0; y < _height; y++)
			{
				floor[x, y] = floorVerts != null && floorVerts.Length >= 3 &&
					LineHelper.PolyContainsPoint(floorVerts, new Vector2(xMin + x + 0.5f, yMin + y + 0.5f));
			}
		}
		for (int x = 0; x < _width; x++)
		{
			for (int y = 0; y < _height; y++)
			{
				floorSum[x + 1, y + 1] = (floor[x, y] ? 1 : 0) + floorSum[x, y + 1] + floorSum[x + 1, y] - floorSum[x, y];
			}
		}
	}

	public Rect rect
	{
		get { return _rect; }
	}

	public int width
	{
		get { return _width; }
	}

	public int height
	{
		get { return _height; }
	}

	/// <summary> Whether the tile (room coordinates) is floor </summary>
	public bool IsFloor(int x, int y)
	{
		x -= xMin;
		y -= yMin;
		if (x < 0 || y < 0 || x >= _width || y >= _height)
			return false;
		return floor[x, y];
	}

	/// <summary> Whether a floor tile lies within gap tiles (on both axes) of the tile (room coordinates) </summary>
	public bool IsTileOccupied(int x, int y, int gap)
	{
		if (gap < 0)
			gap = 0;
		int x0 = Mathf.Max(x - gap - xMin, 0);
		int y0 = Mathf.Max(y - gap - yMin, 0);
		int x1 = Mathf.Min(x + gap - xMin + 1, _width);
		int y1 = Mathf.Min(y + gap - yMin + 1, _height);
		if (x0 >= x1 || y0 >= y1)
			return false;
		return floorSum[x1, y1] - floorSum[x0, y1] - floorSum[x1, y0] + floorSum[x0, y0] > 0;
	}

	public override string ToString()
	{
		return roomName + " " + _rect;
	}
}
