using System.Collections.Generic;
using UnityEngine;

namespace ZoneGeneration
{
    /// <summary> A room planned in the zone: its config at a position (zone tiles); the Room once built. </summary>
    public class RoomDisposition
    {
        public Vector2 pos;
        public RoomConfig config;
        public RoomAssignment assignment;
        public Room room;
        public int assignedLayer;   // layer of the main path the room was taken for
        public int buildOrder;      // distance (in rooms) from the room the zone is built from
        public int number;          // number of the room in the zone, from 1

        // doors the main path tried to leave the room by (kept through rollbacks, so a dead end is not tried again)
        private readonly List<DoorArea> usedDoors = new List<DoorArea>();

        /// <summary> Position of the room in the isometric view </summary>
        public Vector2 isoPos
        {
            get { return config.iPos(pos); }
        }

        /// <summary> The door areas on that border of the room that a corridor may leave from </summary>
        public DoorArea[] GetDoors(DoorOrientation orientation)
        {
            var result = new List<DoorArea>();
            foreach (DoorArea area in config.doorAreas)
            {
                if (area.orientation != orientation || area.isDecorative || (area.isObligatory && area.noCorridor))
                    continue;
                result.Add(area);
            }
            return result.ToArray();
        }

        public bool IsDoorUsed(DoorArea area)
        {
            return usedDoors.Contains(area);
        }

        public void MarkDoorAsUsed(DoorArea area)
        {
            if (!usedDoors.Contains(area))
                usedDoors.Add(area);
        }

        public override string ToString()
        {
            return (config != null ? config.roomName : "?") + " " + pos + " (" + assignment + ")";
        }
    }
}
