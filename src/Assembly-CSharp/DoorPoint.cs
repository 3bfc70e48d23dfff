using UnityEngine;

/// <summary> Where the room editor would put a new door: a passage on a floor segment of the edited room </summary>
public class DoorPoint
{
    public Vector2 newDoorCoord1;
    public Vector2 newDoorCoord2;
    public DoorOrientation orientation;
    public int segIdx;          // floor segment the door lies on
    public float scalarCoord;   // middle of the passage, from the lower end of the segment
    public int passageSize;
    public int gap;             // tiles kept free between two doors of a segment
}
