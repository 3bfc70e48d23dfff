/*
 * Top door with a wider footprint: GetFullTileset covers columns x-1 to x+2 over rows y and y+1,
 * eight tiles.
 */
using UnityEngine;

// New top doors with 4 pipes
public class TopDoor_4t : Door
{
	public override void Init(DoorProps p)
	{
		base.Init(p);
	}

	public override Direction4 GetPlayerDirection()
	{
		return Direction4.Down;
	}

	public override RoomCoord[] GetFullTileset()
	{
		int x = props.localPosition.x;
		int y = props.localPosition.y;

		// For a door at (5, 0) this yields x 4 to 7 at y 0 and again at y 1.
		return new RoomCoord[8] {
			new RoomCoord(x - 1, y), new RoomCoord(x    , y), new RoomCoord(x + 1, y), new RoomCoord(x + 2, y),
			new RoomCoord(x - 1, y + 1), new RoomCoord(x    , y + 1), new RoomCoord(x + 1, y + 1), new RoomCoord(x + 2, y + 1)
		};
	}
}
