/*
 * Side door variant that keeps LeftRightDoor's behaviour unchanged.
 */
using UnityEngine;


public class GraveyardLeftRightDoor : LeftRightDoor
{
	public override void Init(DoorProps p)
	{
		base.Init(p);
	}
}
