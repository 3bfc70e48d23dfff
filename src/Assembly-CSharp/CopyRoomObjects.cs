/*
 * Holds source and target room configs, plus an inspector button that names CopyObjects.
 */
using System.Linq;
using UnityEngine;

public class CopyRoomObjects : MonoBehaviour
{
    public RoomConfig[] from;
    public RoomConfig[] to;

    [InspectorButton("CopyObjects")]
    public bool copyObjects;
}
