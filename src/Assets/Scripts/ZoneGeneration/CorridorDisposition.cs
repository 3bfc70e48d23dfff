using UnityEngine;

namespace ZoneGeneration
{
    /// <summary>
    /// A corridor planned between two rooms of the zone (zone tiles). A straight corridor is one rect between
    /// two doors that face each other; a bent one is two elbows (rect1 from the first door, rect2 to the second)
    /// that share a corner. A temporal corridor keeps the place in front of a door free until its room is planned.
    /// </summary>
    public class CorridorDisposition
    {
        // depth of the place kept in front of a door by a temporal corridor (the shortest corridor)
        private const int TemporalCorridorDepth = 3;

        public CorridorAssignment assignment;
        public DoorDisposition prevRoomDoor;
        public DoorDisposition newRoomDoor;
        public DoorDisposition[] doors;

        public Rect rect;               // the whole corridor (bounds of both elbows for a bent one)
        public Rect rect1;              // first elbow (from prevRoomDoor)
        public Rect rect2;              // second elbow (to newRoomDoor)
        public Orientation orientation; // the way the corridor (its first elbow) heads from prevRoomDoor
        public Orientation secondElbowOrientation;
        public LineDir direction;       // the axis of the corridor (its first elbow)
        public LineDir secondElbowDirection;
        public RoomCoord cornerCoord;
        public int horzElbowLength;
        public int vertElbowLength;

        public bool isAdditional;       // joins two rooms already joined another way
        public Corridor corridor;       // built corridor

        private Rect corner;
        private bool bentValid;

        /// <summary> A temporal corridor in front of the door </summary>
        public CorridorDisposition(DoorDisposition door)
        {
            assignment = CorridorAssignment.Temporal;
            prevRoomDoor = door;
            doors = new[] { door };
            orientation = HeadingOf(door.orientation);
            direction = door.area.corridorDir;

            float x1 = door.point1.x, y1 = door.point1.y, x2 = door.point2.x, y2 = door.point2.y;
            switch (door.orientation)
            {
                case DoorOrientation.Top:
                    rect = Rect.MinMaxRect(x1, y1, x2, y1 + TemporalCorridorDepth);
                    break;
                case DoorOrientation.Bottom:
                    rect = Rect.MinMaxRect(x1, y1 - TemporalCorridorDepth, x2, y1);
                    break;
                case DoorOrientation.Right:
                    rect = Rect.MinMaxRect(x1, y1, x1 + TemporalCorridorDepth, y2);
                    break;
                default:
                    rect = Rect.MinMaxRect(x1 - TemporalCorridorDepth, y1, x1, y2);
                    break;
            }
            rect1 = rect;
        }

        /// <summary> A corridor from the door of one room to the door of another (Straight or Bent) </summary>
        public CorridorDisposition(DoorDisposition prevRoomDoor, DoorDisposition newRoomDoor, CorridorAssignment assignment)
        {
            this.assignment = assignment;
            this.prevRoomDoor = prevRoomDoor;
            this.newRoomDoor = newRoomDoor;
            doors = new[] { prevRoomDoor, newRoomDoor };
            orientation = HeadingOf(prevRoomDoor.orientation);
            direction = prevRoomDoor.area.corridorDir;

            if (assignment == CorridorAssignment.Bent)
                PlanBent();
            else
                PlanStraight();
        }

        /// <summary>
        /// The straight corridor from the door segment of one room to a door area of another room, or null when
        /// the area does not face the segment.
        /// </summary>
        public static CorridorDisposition GetStraightCorridor(DoorDisposition baseDoor, DoorArea targetDoorArea,
            RoomDisposition targetRoom)
        {
            if (!baseDoor.area.IsPair(targetDoorArea))
                return null;

            Vector2 t1 = targetRoom.pos + targetDoorArea.point1;
            Vector2 t2 = targetRoom.pos + targetDoorArea.point2;
            switch (baseDoor.orientation)
            {
                case DoorOrientation.Top:
                    if (t1.y <= baseDoor.point1.y) return null;
                    break;
                case DoorOrientation.Bottom:
                    if (t1.y >= baseDoor.point1.y) return null;
                    break;
                case DoorOrientation.Right:
                    if (t1.x <= baseDoor.point1.x) return null;
                    break;
                default:
                    if (t1.x >= baseDoor.point1.x) return null;
                    break;
            }

            // the passage must lie within the target door area
            if (targetDoorArea.lineDir == LineDir.Horizontal)
            {
                if (baseDoor.point1.x < t1.x || baseDoor.point2.x > t2.x) return null;
            }
            else
            {
                if (baseDoor.point1.y < t1.y || baseDoor.point2.y > t2.y) return null;
            }

            var targetDoor = new DoorDisposition(baseDoor, targetDoorArea, (int)targetRoom.pos.x,
                (int)targetRoom.pos.y, baseDoor.passageSize);
            targetDoor.roomDisposition = targetRoom;
            return new CorridorDisposition(baseDoor, targetDoor, CorridorAssignment.Straight);
        }

        public MinMaxCoord rect1MinMaxCoord
        {
            get { return new MinMaxCoord(rect1, corner); }
        }

        public MinMaxCoord rect2MinMaxCoord
        {
            get { return new MinMaxCoord(rect2, corner); }
        }

        /// <summary> Tile bounds of the whole corridor </summary>
        public MinMaxCoord GetMinMaxRectCoord(ZoneGenerationState state = null)
        {
            return new MinMaxCoord(rect);
        }

        public DoorDisposition GetOppositeDoor(DoorDisposition door)
        {
            if (doors.Length < 2)
                return null;
            return doors[0] == door ? doors[1] : doors[0];
        }

        public bool BelongsToRoom(RoomDisposition room)
        {
            foreach (DoorDisposition door in doors)
            {
                if (door != null && door.roomDisposition == room)
                    return true;
            }
            return false;
        }

        /// <summary> Whether the doors of a bent corridor are placed so that its two elbows can join them </summary>
        public bool IsBentValid()
        {
            return assignment == CorridorAssignment.Bent && bentValid;
        }

        public bool IsMinLength(int minHorzElbowLength, int minVertElbowLength)
        {
            return horzElbowLength >= minHorzElbowLength && vertElbowLength >= minVertElbowLength;
        }

        private void PlanStraight()
        {
            Vector2 a = prevRoomDoor.point1, b = prevRoomDoor.point2, c = newRoomDoor.point1;
            if (direction == LineDir.Vertical)
                rect = Rect.MinMaxRect(a.x, Mathf.Min(a.y, c.y), b.x, Mathf.Max(a.y, c.y));
            else
                rect = Rect.MinMaxRect(Mathf.Min(a.x, c.x), a.y, Mathf.Max(a.x, c.x), b.y);
            rect1 = rect;
            secondElbowOrientation = orientation;
            secondElbowDirection = direction;
            if (direction == LineDir.Vertical)
                vertElbowLength = Mathf.RoundToInt(rect.height);
            else
                horzElbowLength = Mathf.RoundToInt(rect.width);
        }

        private void PlanBent()
        {
            DoorDisposition b = prevRoomDoor, t = newRoomDoor;
            DoorOrientation ob = b.orientation, ot = t.orientation;
            secondElbowDirection = t.area.corridorDir;
            secondElbowOrientation = Opposite(HeadingOf(ot));
            bentValid = direction != secondElbowDirection;
            if (!bentValid)
                return;

            if (direction == LineDir.Vertical)
            {
                float bx1 = b.point1.x, bx2 = b.point2.x, by = b.point1.y;
                float ty1 = t.point1.y, ty2 = t.point2.y, tx = t.point1.x;
                if (ob == DoorOrientation.Top)
                {
                    bentValid &= ty1 > by;
                    rect1 = Rect.MinMaxRect(bx1, by, bx2, ty2);
                }
                else
                {
                    bentValid &= ty2 < by;
                    rect1 = Rect.MinMaxRect(bx1, ty1, bx2, by);
                }
                if (ot == DoorOrientation.Left)
                {
                    bentValid &= tx > bx2;
                    rect2 = Rect.MinMaxRect(bx1, ty1, tx, ty2);
                }
                else
                {
                    bentValid &= tx < bx1;
                    rect2 = Rect.MinMaxRect(tx, ty1, bx2, ty2);
                }
                corner = Rect.MinMaxRect(bx1, ty1, bx2, ty2);
                vertElbowLength = Mathf.RoundToInt(rect1.height);
                horzElbowLength = Mathf.RoundToInt(rect2.width);
            }
            else
            {
                float by1 = b.point1.y, by2 = b.point2.y, bx = b.point1.x;
                float tx1 = t.point1.x, tx2 = t.point2.x, ty = t.point1.y;
                if (ob == DoorOrientation.Right)
                {
                    bentValid &= tx1 > bx;
                    rect1 = Rect.MinMaxRect(bx, by1, tx2, by2);
                }
                else
                {
                    bentValid &= tx2 < bx;
                    rect1 = Rect.MinMaxRect(tx1, by1, bx, by2);
                }
                if (ot == DoorOrientation.Bottom)
                {
                    bentValid &= ty > by2;
                    rect2 = Rect.MinMaxRect(tx1, by1, tx2, ty);
                }
                else
                {
                    bentValid &= ty < by1;
                    rect2 = Rect.MinMaxRect(tx1, ty, tx2, by2);
                }
                corner = Rect.MinMaxRect(tx1, by1, tx2, by2);
                horzElbowLength = Mathf.RoundToInt(rect1.width);
                vertElbowLength = Mathf.RoundToInt(rect2.height);
            }

            rect = Rect.MinMaxRect(Mathf.Min(rect1.xMin, rect2.xMin), Mathf.Min(rect1.yMin, rect2.yMin),
                Mathf.Max(rect1.xMax, rect2.xMax), Mathf.Max(rect1.yMax, rect2.yMax));
            cornerCoord = new RoomCoord(Mathf.FloorToInt(corner.center.x), Mathf.FloorToInt(corner.center.y));
        }

        private static Orientation HeadingOf(DoorOrientation door)
        {
            switch (door)
            {
                case DoorOrientation.Top: return Orientation.Top;
                case DoorOrientation.Bottom: return Orientation.Bottom;
                case DoorOrientation.Left: return Orientation.Left;
                default: return Orientation.Right;
            }
        }

        private static Orientation Opposite(Orientation o)
        {
            switch (o)
            {
                case Orientation.Top: return Orientation.Bottom;
                case Orientation.Bottom: return Orientation.Top;
                case Orientation.Left: return Orientation.Right;
                default: return Orientation.Left;
            }
        }
    }
}
