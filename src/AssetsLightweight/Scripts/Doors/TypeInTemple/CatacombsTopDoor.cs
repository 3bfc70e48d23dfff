/*
 * Top door variant whose Init adds nothing to TopDoor's.
 */
using UnityEngine;

public class CatacombsTopDoor : TopDoor
{
	public override void Init(DoorProps p)
	{
		base.Init(p);
	}
}
