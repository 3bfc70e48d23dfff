/*
 * Jungle door set: a bottom door whose footprint hangs below it, a side door built directly on
 * Door, and a top door with a tall block footprint. Each one overrides GetFullTileset with fixed
 * offsets from props.localPosition, so moving the door moves the whole footprint.
 */
using UnityEngine;


// Вырезается BottomDoor Jungle, чтоб не мешал проходу
public class JungleBottomDoor : BottomDoor
{
	// bottom icicle
	public override RoomCoord[] GetFullTileset()
	{
		// The loop starts one tile left of and one tile below the door. It walks x-1 to x+2 and,
		// downward, y-1 to y-3, filling 4 × 3 = 12 entries column by column.
		int x = props.localPosition.x - 1;
		int y = props.localPosition.y - 1;

		RoomCoord[] tileset = new RoomCoord[12];
		int i = 0;

		for (int xi = x; xi < x + 4; xi++)
		{
			for (int yi = y; yi > y - 3; yi--)
			{
				tileset[i] = new RoomCoord(xi, yi);
				i++;
			}
		}

		return tileset;
	}
}


/// <summary>
/// Для 5-трубного замка (без накладки)
/// </summary>
public class JungleLeftRightDoor : Door
{
	public override void Init(DoorProps p)
	{
		base.Init(p);
	}

	public override Direction4 GetPlayerDirection()
	{
		// This is the same mapping as LeftRightDoor: Left gives Right, and any other orientation
		// gives Left.
		if (props.orientation == DoorOrientation.Left)
			return Direction4.Right;
		else
			return Direction4.Left;
	}

	public override RoomCoord[] GetFullTileset()
	{
		DoorOrientation orientation = props.orientation;
		int x = props.localPosition.x;
		int y = props.localPosition.y;

		// There are four columns of 5, 7, 5 and 5 tiles, all starting at y-2; the second column
		// (x-2 here, x+1 for Right) reaches y+4, for 22 tiles in all.
		if (orientation == DoorOrientation.Left)
		{
			return new RoomCoord[22] {
				new RoomCoord(x - 1, y - 2), new RoomCoord(x - 1, y - 1), new RoomCoord(x - 1, y), new RoomCoord(x - 1, y + 1), new RoomCoord(x - 1, y + 2),
				new RoomCoord(x - 2, y - 2), new RoomCoord(x - 2, y - 1), new RoomCoord(x - 2, y), new RoomCoord(x - 2, y + 1), new RoomCoord(x - 2, y + 2), new RoomCoord(x - 2, y + 3), new RoomCoord(x - 2, y + 4),
				new RoomCoord(x - 3, y - 2), new RoomCoord(x - 3, y - 1), new RoomCoord(x - 3, y), new RoomCoord(x - 3, y + 1), new RoomCoord(x - 3, y + 2),
				new RoomCoord(x - 4, y - 2), new RoomCoord(x - 4, y - 1), new RoomCoord(x - 4, y), new RoomCoord(x - 4, y + 1), new RoomCoord(x - 4, y + 2),
			};
		}
		else if (orientation == DoorOrientation.Right)
		{
			return new RoomCoord[22] {
				new RoomCoord(x, y - 2), new RoomCoord(x, y - 1), new RoomCoord(x, y), new RoomCoord(x, y + 1), new RoomCoord(x, y + 2),
				new RoomCoord(x + 1, y - 2), new RoomCoord(x + 1, y - 1), new RoomCoord(x + 1, y), new RoomCoord(x + 1, y + 1), new RoomCoord(x + 1, y + 2), new RoomCoord(x + 1, y + 3), new RoomCoord(x + 1, y + 4),
				new RoomCoord(x + 2, y - 2), new RoomCoord(x + 2, y - 1), new RoomCoord(x + 2, y), new RoomCoord(x + 2, y + 1), new RoomCoord(x + 2, y + 2),
				new RoomCoord(x + 3, y - 2), new RoomCoord(x + 3, y - 1), new RoomCoord(x + 3, y), new RoomCoord(x + 3, y + 1), new RoomCoord(x + 3, y + 2),
			};
		}

		// Only Left and Right orientations are handled; others throw.
		throw new System.Exception("Wrong door orientation");
	}
}


public class JungleTopDoor : TopDoor
{
	public GameObject stairs;

	public override void Init(DoorProps p)
	{
		base.Init(p);
	}

	public override RoomCoord[] GetFullTileset()
	{
		// This is the same 4 by 5 block as the graveyard top door: x-1 to x+2 and y to y+4, 20
		// tiles.
		int x = props.localPosition.x - 1;
		int y = props.localPosition.y;

		RoomCoord[] tileset = new RoomCoord[20];
		int i = 0;

		for (int xi = x; xi < x + 4; xi++)
		{
			for (int yi = y; yi < y + 5; yi++)
			{
				tileset[i] = new RoomCoord(xi, yi);
				i++;
			}
		}

		return tileset;
	}

	public override void MakeSecret()
	{
		base.MakeSecret();
	}

	protected override void OpenDoor()
	{
		base.OpenDoor();
	}

	public override void Close(DoorState closedState)
	{
		base.Close(closedState);
	}
}
