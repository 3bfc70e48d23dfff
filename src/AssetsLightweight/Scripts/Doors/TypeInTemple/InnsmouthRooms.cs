/*
 * Top door variant whose Init only calls TopDoor's.
 */
using UnityEngine;

public class InnsmouthTopDoor : TopDoor
{
	public override void Init(DoorProps p)
	{
		base.Init(p);
	}
}
