/*
 * Logs every RoomConfig in rooms whose buildFrame is false, then logs how many configs were gone
 * through.
 */
using UnityEngine;

public class NoBorderDetectHelper : MonoBehaviour
{
    public RoomConfig[] rooms;

    [InspectorButton("CheckBorder")]
    public bool checkBorder;

    private void CheckBorder()
    {
        int RoomCount = 0;
        foreach (RoomConfig rc in rooms)
        {
            RoomCount++;
            if (!rc.buildFrame)
                Debug.Log("Room " + rc.roomName + " (" + rc.name + ") has no border");
        }
        Debug.Log("All rooms have been checked (" + RoomCount + ")");
    }
}
