/*
 * Top door claiming a 10 by 12 block, columns x-4 to x+5 and rows y to y+11, 120 tiles.
 */
using UnityEngine;

public class NyarlathotepTopDoor : TopDoor
{
	public override RoomCoord[] GetFullTileset()
	{
		int x = props.localPosition.x - 4;
		int y = props.localPosition.y;

		RoomCoord[] tileset = new RoomCoord[120];
		int i = 0;

		for (int xi = x; xi < x + 10; xi++)
		{
			for (int yi = y; yi < y + 12; yi++)
			{
				tileset[i] = new RoomCoord(xi, yi);
				i++;
			}
		}

		return tileset;
	}
}
