using System;
using UnityEngine;

[Serializable]
public class TileSpriteOverrideData {
	public int x; // координаты тайла в RoomConfig.floorVerts
	public int y;
	public Sprite sprite; // переопределение спрайта

	/// <summary>
	/// The sprite reference is shared, not duplicated. Only the coordinates are independent in the
	/// copy.
	/// </summary>
	public TileSpriteOverrideData GetCopy() {
		return new TileSpriteOverrideData { x = x, y = y, sprite = sprite };
	}
}
