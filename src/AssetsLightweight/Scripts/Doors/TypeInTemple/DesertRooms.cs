/*
 * Desert bottom door whose passage tiles are columns x and x+1, three rows below it, y-1 to y-3.
 */
using UnityEngine;

// Вырезается BottomDoor Desert, чтоб не мешал проходу
public class DesertBottomDoor : BottomDoor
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
