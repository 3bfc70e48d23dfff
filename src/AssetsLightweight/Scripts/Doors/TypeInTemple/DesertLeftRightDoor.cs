/*
 * Desert side door. After base Init it hides the shadow child on the side opposite its
 * orientation, and it claims a 14-tile footprint: left of x for Left doors, from x rightward for
 * Right doors.
 */
using UnityEngine;

public class DesertLeftRightDoor : LeftRightDoor
{
	public override void Init(DoorProps p)
	{
		base.Init(p);

		// Right doors hide ShadowLeft and Left doors hide ShadowRight; any other orientation hides
		// neither.
		if (props.orientation == DoorOrientation.Right)
		{
			// В некоторых дверях есть собственная тень, и если она есть,
			// выключаем тень с противоположной стороны
			Transform shadow = secret.transform.Find("ShadowLeft");

			// The shadow child is optional, so a prefab without it is skipped silently.
			if (shadow != null)
			{
				shadow.gameObject.SetActive(false);
			}
		}
		else if (props.orientation == DoorOrientation.Left)
		{
			Transform shadow = secret.transform.Find("ShadowRight");

			if (shadow != null)
			{
				shadow.gameObject.SetActive(false);
			}
		}
	}

	public override RoomCoord[] GetFullTileset()
	{
		DoorOrientation orientation = props.orientation;
		int x = props.localPosition.x;
		int y = props.localPosition.y;

		// The columns hold 3, 5, 3 and 3 tiles. The five-tile column (x-2 here, x+1 for Right)
		// reaches one row below and one row above the y to y+2 band.
		if (orientation == DoorOrientation.Left)
		{
			return new RoomCoord[14] {
				new RoomCoord(x - 1, y), new RoomCoord(x - 1, y + 1), new RoomCoord(x - 1, y + 2),
				new RoomCoord(x - 2, y - 1), new RoomCoord(x - 2, y), new RoomCoord(x - 2, y + 1), new RoomCoord(x - 2, y + 2), new RoomCoord(x - 2, y + 3),
				new RoomCoord(x - 3, y), new RoomCoord(x - 3, y + 1), new RoomCoord(x - 3, y + 2),
				new RoomCoord(x - 4, y), new RoomCoord(x - 4, y + 1), new RoomCoord(x - 4, y + 2),
			};
		}
		else if (orientation == DoorOrientation.Right)
		{
			return new RoomCoord[14] {
				new RoomCoord(x, y), new RoomCoord(x, y + 1), new RoomCoord(x, y + 2),
				new RoomCoord(x + 1, y - 1), new RoomCoord(x + 1, y), new RoomCoord(x + 1, y + 1), new RoomCoord(x + 1, y + 2), new RoomCoord(x + 1, y + 3),
				new RoomCoord(x + 2, y), new RoomCoord(x + 2, y + 1), new RoomCoord(x + 2, y + 2),
				new RoomCoord(x + 3, y), new RoomCoord(x + 3, y + 1), new RoomCoord(x + 3, y + 2),
			};
		}

		// Only Left and Right are valid here; any other orientation throws.
		throw new System.Exception("Wrong door orientation");
	}
}
