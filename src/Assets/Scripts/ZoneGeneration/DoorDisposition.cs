using UnityEngine;

namespace ZoneGeneration
{
    /// <summary>
    /// A door planned on a room of the zone: the stretch of a door area (point1..point2, zone tiles, along the
    /// room border) that a corridor leaves from. The Door object is set when the zone is built.
    /// </summary>
    public class DoorDisposition
    {
        public DoorArea area;
        public RoomDisposition roomDisposition;
        public Door door;
        public Vector2 point1;
        public Vector2 point2;
        public int passageSize;

        /// <summary> The passage of passageSize tiles at shift tiles from the start of the door area of the room </summary>
        public DoorDisposition(DoorArea area, RoomDisposition roomDisposition, int passageSize, int shift)
        {
            this.area = area;
            this.roomDisposition = roomDisposition;
            this.passageSize = passageSize;
            Vector2 along = Along(area);
            point1 = roomDisposition.pos + area.point1 + along * shift;
            point2 = point1 + along * passageSize;
        }

        /// <summary> The passage of a new room (placed at roomX, roomY) that faces the passage of another room </summary>
        public DoorDisposition(DoorDisposition facingDoor, DoorArea area, int roomX, int roomY, int passageSize)
        {
            this.area = area;
            this.passageSize = passageSize;
            Vector2 areaStart = new Vector2(roomX, roomY) + area.point1;
            if (area.lineDir == LineDir.Horizontal)
                point1 = new Vector2(facingDoor.point1.x, areaStart.y);
            else
                point1 = new Vector2(areaStart.x, facingDoor.point1.y);
            point2 = point1 + Along(area) * passageSize;
        }

        /// <summary> The whole door area of a room at roomPos (a door kept for a room not planned yet) </summary>
        public DoorDisposition(DoorArea area, Vector2 roomPos)
        {
            this.area = area;
            point1 = roomPos + area.point1;
            point2 = roomPos + area.point2;
            passageSize = area.length;
        }

        public DoorOrientation orientation
        {
            get { return area.orientation; }
        }

        private static Vector2 Along(DoorArea area)
        {
            return area.lineDir == LineDir.Horizontal ? Vector2.right : Vector2.up;
        }
    }
}
