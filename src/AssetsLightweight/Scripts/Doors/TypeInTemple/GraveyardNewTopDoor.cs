/*
 * Top door claiming a 4 by 5 block: columns x-1 to x+2 and rows y to y+4, 20 tiles filled column
 * by column.
 */
using UnityEngine;

// Новая дверь нижней локации
public class GraveyardNewTopDoor : TopDoor
{
	public override RoomCoord[] GetFullTileset()
	{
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
}
