namespace RoomsPathFinding
{
    /// <summary> Finds the way between rooms of the zone through their doors. </summary>
    public interface IRoomsPathfinder
    {
        /// <summary> The door of searchStartRoom to go through to reach targetRoom, or null. </summary>
        Door GetClosestDoorToTargetRoom(Room searchStartRoom, Room targetRoom);
    }
}
