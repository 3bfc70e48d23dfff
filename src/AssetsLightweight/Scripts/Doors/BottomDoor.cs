// Doors on the lower border of a room
public class BottomDoor : Door
{
    public override Direction4 GetPlayerDirection()
    {
        return Direction4.Up;
    }
}
