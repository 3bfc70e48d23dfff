/*
 * Side-wall door whose player direction is opposite its orientation: Left gives Right, anything
 * else gives Left.
 */
using UnityEngine;

// Left or right
public class LeftRightDoor : Door
{
	public override void Init(DoorProps p)
	{
		base.Init(p);
	}

	public override Direction4 GetPlayerDirection()
	{
		if (props.orientation == DoorOrientation.Left)
			return Direction4.Right;
		else
			return Direction4.Left;
	}
}
