/*
 * Rlyeh doors. The bottom door lists passage tiles in columns x and x+1 for rows y-1 to y-3, and
 * the top door claims a 2 by 4 block.
 */
using UnityEngine;

// Вырезается BottomDoor Rlyeh, чтоб не мешал проходу
public class RlyehBottomDoor : BottomDoor
{
	public override RoomCoord[] GetPassageTiles()
	{
		int x = props.localPosition.x;
		int y = props.localPosition.y;
		
		return new RoomCoord[6] {
			new RoomCoord(x, y - 1), new RoomCoord(x, y - 2), new RoomCoord(x, y - 3),
			new RoomCoord(x + 1, y - 1), new RoomCoord(x + 1, y - 2), new RoomCoord(x + 1, y - 3)
		};
	}
}


public class RlyehTopDoor : TopDoor
{
	public override void Init(DoorProps p)
	{
		base.Init(p);
	}

	public override RoomCoord[] GetFullTileset()
	{
		int x = props.localPosition.x;
		int y = props.localPosition.y;

		// Rows y to y+3, two tiles each, listed row by row, eight tiles.
		return new RoomCoord[8] {
			new RoomCoord(x, y), new RoomCoord(x + 1, y),
			new RoomCoord(x, y + 1), new RoomCoord(x + 1, y + 1),
			new RoomCoord(x, y + 2), new RoomCoord(x + 1, y + 2),
			new RoomCoord(x, y + 3), new RoomCoord(x + 1, y + 3)
		};
	}
}
