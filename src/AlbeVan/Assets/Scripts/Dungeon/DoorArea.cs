using System;
using UnityEngine;
using ZoneGeneration;

/// <summary> Border of the room a door stands on: Top = the upper border (y = rect.yMax), Bottom = y = rect.yMin,
/// Left = x = rect.xMin, Right = x = rect.xMax. </summary>
public enum DoorOrientation
{
	Top,
	Bottom,
	Left,
	Right
}

/// <summary> What the zone planner must do with a door area besides what isObligatory says. </summary>
public enum DoorObligState
{
	NonObligatoryOpen,  // an ordinary door: it gets a corridor only if the planner needs it
	ObligatoryOpen,     // a corridor and a room must be attached to it
	Secret              // a secret room must be attached to it
}

/// <summary>
/// A stretch of a room border where a door may stand (the door takes passageSize tiles of it).
/// Points are in room tiles, point1 is the end with the smaller coordinate along the border.
/// </summary>
[Serializable]
public class DoorArea
{
	public DoorOrientation orientation;
	public Vector2 point1;
	public Vector2 point2;
	// offsets of point1 and point2 from the lower end of the floor segment the door lies on (room editor)
	public float[] scalarPoints = new float[2];
	public int segIdx;
	public int idx;

	public bool isDecorative;       // only a door picture: no corridor, no passage
	public bool isObligatory;       // a corridor must start here (or, with noCorridor, a closed door is always shown)
	public bool noCorridor;
	public DoorObligState obligState;
	public RoomConfig obligRoom;    // the room that must be attached to this door
	public Door prefabOverride;     // door prefab instead of the one of the room style
	public int minCorridorLength;
	public bool isPlayerSpawnPoint; // the player appears at this door when the room is the first one

	[NonSerialized] public bool selected;
	[NonSerialized] public Door door;   // the door built for this area (set by Door.Init)

	public DoorArea()
	{
	}

	/// <summary> The same door moved to pos1-pos2 on the floor segment segA-segB </summary>
	public DoorArea(DoorArea door, Vector2 pos1, Vector2 pos2, Vector2 segA, Vector2 segB)
	{
		CopyFrom(door);
		LineDir dir = door.lineDir;
		bool firstIsLower = dir == LineDir.Horizontal ? pos1.x <= pos2.x : pos1.y <= pos2.y;
		point1 = firstIsLower ? pos1 : pos2;
		point2 = firstIsLower ? pos2 : pos1;
		GetScalarPoints(segA, segB);
	}

	public LineDir lineDir
	{
		get
		{
			return orientation == DoorOrientation.Top || orientation == DoorOrientation.Bottom
				? LineDir.Horizontal : LineDir.Vertical;
		}
	}

	/// <summary> Direction of a corridor leaving this door (across the border). </summary>
	public LineDir corridorDir
	{
		get { return lineDir == LineDir.Horizontal ? LineDir.Vertical : LineDir.Horizontal; }
	}

	/// <summary> Doors of the left and right borders lead to horizontal corridors, top and bottom ones to vertical. </summary>
	public DoorGroup group
	{
		get { return corridorDir == LineDir.Horizontal ? DoorGroup.Horizontal : DoorGroup.Vertical; }
	}

	/// <summary> Length of the area along the border, tiles </summary>
	public int length
	{
		get
		{
			return lineDir == LineDir.Horizontal
				? Mathf.RoundToInt(Mathf.Abs(point2.x - point1.x))
				: Mathf.RoundToInt(Mathf.Abs(point2.y - point1.y));
		}
	}

	/// <summary> Sets scalarPoints: offsets of the points from the lower end of the segment a-b </summary>
	public void GetScalarPoints(Vector2 a, Vector2 b)
	{
		LineDir dir = lineDir;
		Vector2 lowest = LineHelper.GetLowestCoordPoint(dir, a, b);
		if (dir == LineDir.Horizontal)
			scalarPoints = new[] { point1.x - lowest.x, point2.x - lowest.x };
		else
			scalarPoints = new[] { point1.y - lowest.y, point2.y - lowest.y };
	}

	/// <summary> Whether a straight corridor can join this door with the other one (they face each other). </summary>
	public bool IsPair(DoorArea other)
	{
		return other != null && other.orientation == Opposite(orientation);
	}

	/// <summary> Whether a corridor heading that way arrives at this door (it heads against the door's side). </summary>
	public bool MatchCorridorOrientation(Orientation corridorOrientation)
	{
		switch (orientation)
		{
			case DoorOrientation.Top: return corridorOrientation == Orientation.Bottom;
			case DoorOrientation.Bottom: return corridorOrientation == Orientation.Top;
			case DoorOrientation.Left: return corridorOrientation == Orientation.Right;
			default: return corridorOrientation == Orientation.Left;
		}
	}

	public DoorArea GetCopy()
	{
		var copy = new DoorArea();
		copy.CopyFrom(this);
		return copy;
	}

	public static DoorOrientation Opposite(DoorOrientation o)
	{
		switch (o)
		{
			case DoorOrientation.Top: return DoorOrientation.Bottom;
			case DoorOrientation.Bottom: return DoorOrientation.Top;
			case DoorOrientation.Left: return DoorOrientation.Right;
			default: return DoorOrientation.Left;
		}
	}

	private void CopyFrom(DoorArea d)
	{
		orientation = d.orientation;
		point1 = d.point1;
		point2 = d.point2;
		scalarPoints = d.scalarPoints != null ? (float[])d.scalarPoints.Clone() : new float[2];
		segIdx = d.segIdx;
		idx = d.idx;
		isDecorative = d.isDecorative;
		isObligatory = d.isObligatory;
		noCorridor = d.noCorridor;
		obligState = d.obligState;
		obligRoom = d.obligRoom;
		prefabOverride = d.prefabOverride;
		minCorridorLength = d.minCorridorLength;
		isPlayerSpawnPoint = d.isPlayerSpawnPoint;
	}
}
