/*
 * Serves as an asset describing how an isometric room looks: floor sprites, frame sprites, doors,
 * wall, wall-object and basement prefabs. Getters hand out one element per call. For each group,
 * an Order value picks random selection or a cycling sequence, and the floor also has a
 * fixed-choice mode. The cursors behind the sequences are non-serialized and live only in memory.
 * SetThreadRandom must run before the wall and basement getters, which use the injected generator
 * directly; the floor falls back to UnityEngine.Random. ResetBackWallIndexes must run before
 * sequential back-wall picks.
 */
using System;
using UnityEngine;

/// <summary>
/// Holds one row of back-wall prefab variants; GetBackWall picks from it by row index.
/// </summary>
[Serializable]
public class ObjectsRow {
	public GameObject[] prefabs; // набор префабов для левой и правой стен, ряд сверху вниз
}

[CreateAssetMenu(menuName = "Room/Isometric Room Style")]
public class IsoRoomStyle : ScriptableObject {

	[Header("Пол")]
	public Order floorOrder;
	[Tooltip("Спрайты тайлов пола")]
	public Sprite[] floorSprites;
	[Range(0f, 1f), Tooltip("Глянцевитость пола")]
	public float floorGlossiness;

	[Tooltip("Спрайты для рамки по краю пола. 8 тайлов, начиная с верхнего по часовой стрелке")]
	public Sprite[] floorFrameSprites = new Sprite[8];

	[Header("Двери")]
	[Tooltip("Верхняя дверь")]
	public Door topDoor;
	[Tooltip("Нижняя дверь")]
	public Door bottomDoor;
	[Tooltip("Левая дверь")]
	public Door leftDoor;
	[Tooltip("Правая дверь")]
	public Door rightDoor;

	[Tooltip("Порядок использования префабов для задней стены")]
	public Order backWallOrder;
	[Tooltip("Префабы верхней левой большой стены")]
	public ObjectsRow[] leftBackWalls;
	[Tooltip("Префабы верхней правой большой стены")]
	public ObjectsRow[] rightBackWalls;
	[Space, Header("Стены")]
	[Tooltip("Высота одного ряда задней стены")]
	public int backWallRowHeight = 8;

	[Tooltip("Ширина правой стены в тайлах")]
	public int rightWallsTileRatio = 1;
	[Tooltip("Ширина левой стены в тайлах")]
	public int leftWallsTileRatio = 1;
	[Tooltip("Ширина верхней стены в тайлах")]
	public int upperWallsTileRatio = 1;
	[Tooltip("Ширина нтжней стены в тайлах")]
	public int bottomWallsTileRatio = 1;

	[Space]
	[Tooltip("Порядок использования префабов для малой стены")]
	public Order frontWallsOrder;
	[Tooltip("Префабы правой стены")]
	public GameObject[] rightFrontWalls;
	[Tooltip("Префабы нижней левой малой стены")]
	public GameObject[] leftFrontWalls;
	[Tooltip("Префабы верхней стены")]
	public GameObject[] upperFrontWalls;
	[Tooltip("Префабы нижней стены")]
	public GameObject[] bottomFrontWalls;
	[Tooltip("Обрезать тайлы фундамента в углах (для случаев, когда ширина фундамента не кратна размеру тайла пола)")]
	public bool allowAutoResize = true;

	[Space, Header("Объекты на стенах")]
	public SpriteProps[] wallObjects;

	[Space, Header("Фундамент")]
	[Tooltip("Порядок использования префабов для фундамента")]
	public Order basementOrder;
	[ Tooltip("Префабы фундамента под правой верхней стеной")]
	public GameObject[] rightBasements;
	[Tooltip("Префабы фундамента под левой верхней стеной")]
	public GameObject[] upperBasements;
	[Tooltip("Префабы фундамента под левой нижней стеной")]
	public GameObject[] leftBasements;
	[Tooltip("Префабы фундамента под правой нижней стеной")]
	public GameObject[] bottomBasements;

	/// <summary>
	/// Serves as a shared cursor for Sequence and the fixed choice of OneFrom; RandomizeFloorIndex
	/// sets it.
	/// </summary>
	[NonSerialized] int lastFloorIdx;
	[NonSerialized] int[] lastBackWallIdxs;
	/// <summary>
	/// Shared by all four front-wall orientations, so a sequence continues across them; a cursor
	/// past a shorter array resets to 0.
	/// </summary>
	[NonSerialized] int lastIndex; // индекс предыдущего элемента
	[NonSerialized] int lastBaseIdx; // индекс предыдущего фундамента

	[NonSerialized]
	private ThreadRandom random;

	public void SetThreadRandom(ThreadRandom random) {
		this.random = random;
	}

	public Sprite RandomFloorSprite {
		get {
			// Returns null when no floor sprites are set.
			if (floorSprites == null ||	floorSprites.Length == 0) { return null; }
			ZoneGeneration.ZoneGenerationManager zenMngr = ZoneGeneration.ZoneGenerationManager.Instance;
			if (zenMngr != null && zenMngr.debugTiles) {
				int n = zenMngr.debugFloorIdx;
				// An out-of-range debug index is logged, and selection falls through to the normal
				// order.
				if (n < 0 || n >= floorSprites.Length) {
					Debug.LogError("Wrong floor tile index " + n + " in ZoneGenerationManager.debugFloorIdx");
				} else {
					return floorSprites[n];
				}
			}
			switch (floorOrder) {
				case Order.Random:
					// The injected generator makes choices follow the seed set by the room;
					// without it the global Unity generator is used.
					int i = random == null ? UnityEngine.Random.Range(0, floorSprites.Length) : random.Range(0, floorSprites.Length);
					return floorSprites[i];
				case Order.Sequence:
					// Advances before reading, so starting from 0 with three sprites gives indices
					// 1, 2, 0, 1.
					++lastFloorIdx;
					if (lastFloorIdx >= floorSprites.Length) {
						lastFloorIdx = 0;
					}
					return floorSprites[lastFloorIdx];
				case Order.OneFrom:
					// Returns the same sprite on every call until the index changes.
					return floorSprites[lastFloorIdx];
			}
			// Any other order value yields the first sprite.
			return floorSprites[0];
		}
	}

	public void RandomizeFloorIndex() {
		lastFloorIdx = random != null ? random.Range(0, floorSprites.Length) : UnityEngine.Random.Range(0, floorSprites.Length);
	}

	/// <summary>
	/// Возвращает префаб большой задней стены.
	/// </summary>
	/// <param name="left"></param>
	/// <param name="row">ряд по счёту сверху вниз</param>
	/// <returns></returns>
	public GameObject GetBackWall(bool left, int row) {
		// A row past either list returns null, so the usable row count is the shorter of the two
		// lists.
		if (row >= leftBackWalls.Length || row >= rightBackWalls.Length) {
			return null;
		}
		GameObject[] d = left ? leftBackWalls[row].prefabs : rightBackWalls[row].prefabs;
		if (d == null || d.Length < 1) {
			return null;
		}
		switch (backWallOrder) {
			case Order.Random:
				return d[random.Range(0, d.Length)];
			case Order.Sequence:
				// Left and right share one cursor per row, so the modulo keeps it in range for the
				// shorter side. With three left and two right prefabs and a cursor of 2, the right
				// side gets index 0 and its cursor resets to 0.
				GameObject g = d[lastBackWallIdxs[row] % d.Length];
				++lastBackWallIdxs[row];
				if (lastBackWallIdxs[row] >= d.Length) {
					lastBackWallIdxs[row] = 0;
				}
				return g;
		}
		// Any other order value falls back to random selection.
		return d[random.Range(0, d.Length)];
	}

	public void ResetBackWallIndexes() {
		// Sized by the left list; GetBackWall only reaches rows below both lengths, so the index
		// always fits.
		lastBackWallIdxs = new int[leftBackWalls.Length];
	}

	/// <summary>
	/// Возвращает префаб малой стены указанной в o ориентации.
	/// </summary>
	/// <param name="o"></param>
	/// <returns></returns>
	public GameObject GetFrontWall(RoomBorderOrientation o) {
		// Orientations not listed below, such as corners, use the upper walls.
		GameObject[] d = upperFrontWalls;
		switch (o) {
			case RoomBorderOrientation.Left:
				d = leftFrontWalls;
				break;
			case RoomBorderOrientation.Right:
				d = rightFrontWalls;
				break;
			case RoomBorderOrientation.Upper:
				d = upperFrontWalls;
				break;
			case RoomBorderOrientation.Lower:
				d = bottomFrontWalls;
				break;
		}
		// An empty array yields null.
		if (d.Length < 1) { return null; }
		switch (frontWallsOrder) {
			case Order.Random:
				return d[random.Range(0, d.Length)];
			case Order.Sequence:
				++lastIndex;
				if (lastIndex >= d.Length) {
					lastIndex = 0;
				}
				return d[lastIndex];
		}
		return d[random.Range(0, d.Length)];
	}

	public GameObject GetBasement(RoomBorderOrientation orientation) {
		// Orientations not listed below use the left basements.
		GameObject[] d = leftBasements;
		switch (orientation) {
			case RoomBorderOrientation.Left:
				d = leftBasements;
				break;
			case RoomBorderOrientation.Right:
				d = rightBasements;
				break;
			case RoomBorderOrientation.Upper:
				d = upperBasements;
				break;
			case RoomBorderOrientation.Lower:
				d = bottomBasements;
				break;
		}			
		if (d.Length < 1) { return null; }
		switch (basementOrder) {
			case Order.Random:
				return d[random.Range(0, d.Length)];
			case Order.Sequence:
				// A single cursor serves all orientations, as with lastIndex.
				++lastBaseIdx;
				if (lastBaseIdx >= d.Length) {
					lastBaseIdx = 0;
				}
				return d[lastBaseIdx];
		}
		return d[random.Range(0, d.Length)];
	}

	/// <summary>
	/// Maps the eight orientations clockwise from Upper (0) to UpperLeft (7), matching the tooltip
	/// order. Any other orientation throws, and an unset or empty array yields null.
	/// </summary>
	public Sprite GetFloorFrameSprite(RoomBorderOrientation bor) {
		if (floorFrameSprites == null || floorFrameSprites.Length == 0) { return null; }
		int idx;
		switch (bor) {
			case RoomBorderOrientation.Upper:
				idx = 0;
				break;
			case RoomBorderOrientation.UpperRight:
				idx = 1;
				break;
			case RoomBorderOrientation.Right:
				idx = 2;
				break;
			case RoomBorderOrientation.LowerRight:
				idx = 3;
				break;
			case RoomBorderOrientation.Lower:
				idx = 4;
				break;
			case RoomBorderOrientation.LowerLeft:
				idx = 5;
				break;
			case RoomBorderOrientation.Left:
				idx = 6;
				break;
			case RoomBorderOrientation.UpperLeft:
				idx = 7;
				break;
			default: throw new NotImplementedException();
		}
		return floorFrameSprites[idx];
	}
}
