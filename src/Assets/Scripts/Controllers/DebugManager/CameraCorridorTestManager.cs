/*
 * Holds inspector settings for testing a corridor between two rooms and maps the chosen direction
 * to the door side on each room. In each direction name the first word is the side the corridor
 * leaves the base room from and the second is the side it turns toward, so the target door faces
 * back against the turn.
 */
using System;
using UnityEngine;

public class CorridorTestManager : MonoBehaviour
{
	#region Singleton

	private static CorridorTestManager instance;

	void Awake()
	{
		// The last instance to wake becomes Instance.
		instance = this;
	}

	public static CorridorTestManager Instance
	{
		get
		{
			return instance;
		}
	}

	#endregion

	public RoomConfig testRoom1;
	public RoomConfig testRoom2;

	public bool minimalShift;
	public Vector2Int roomShift;
	public TestCorridorDir corDir;
	public int minHorzElbowLength;
	public int minVertElbowLength;
	public CorridorType corridorType;
	public BridgeStyle bridgeStyle;

	public DoorOrientation BaseDoorOrientation
	{
		get
		{
			switch(corDir)
			{
				case TestCorridorDir.TopRight:
				case TestCorridorDir.TopLeft:
					return DoorOrientation.Top;

				case TestCorridorDir.BottomRight:
				case TestCorridorDir.BottomLeft:
					return DoorOrientation.Bottom;

				case TestCorridorDir.RightTop:
				case TestCorridorDir.RightBottom:
					return DoorOrientation.Right;

				case TestCorridorDir.LeftTop:
				case TestCorridorDir.LeftBottom:
					return DoorOrientation.Left;

			}

			// Reached only for a corDir value none of the cases list.
			throw new Exception("Wrong corridor direction");
		}
	}

	public DoorOrientation TargetDoorOrientation
	{
		get
		{
			switch (corDir)
			{
				// Example: TopRight leaves the base room through its top door and enters the
				// target room through its left door.
				case TestCorridorDir.TopRight:
				case TestCorridorDir.BottomRight:
					return DoorOrientation.Left;

				case TestCorridorDir.TopLeft:
				case TestCorridorDir.BottomLeft:
					return DoorOrientation.Right;

				case TestCorridorDir.RightTop:
				case TestCorridorDir.LeftTop:
					return DoorOrientation.Bottom;

				case TestCorridorDir.RightBottom:
				case TestCorridorDir.LeftBottom:
					return DoorOrientation.Top;
			}

			throw new Exception("Wrong corridor direction");
		}
	}
}
