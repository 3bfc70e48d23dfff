/*
 * Carries two boolean options, isDrawOneFloorTile and showDoors, for room viewing.
 */
namespace LabyrinthAPI 
{
    public class IsoRoomViewProps 
    {
        public bool isDrawOneFloorTile;
        public bool showDoors;
    }
}
