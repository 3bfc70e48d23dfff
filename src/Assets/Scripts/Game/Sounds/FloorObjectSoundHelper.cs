/*
 * Tags an object with the floor type that FloorSurfaceDetector reports while touching it.
 */
using UnityEngine;

public class FloorObjectSoundHelper : MonoBehaviour
{
    public FloorType floorType;
}
