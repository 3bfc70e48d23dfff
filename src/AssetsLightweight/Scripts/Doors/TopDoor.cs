// Top doors
public class TopDoor : Door
{
	public override void Init(DoorProps p)
	{
		base.Init(p);
	}

	public override Direction4 GetPlayerDirection()
	{
		// Every top door reports Down as the player's direction.
		return Direction4.Down;
	}
}
