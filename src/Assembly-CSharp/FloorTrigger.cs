/*
 * Whenever a collider tagged Player enters, calls OnFloorTrigger on the Room found among its
 * parents in Start; with no parent Room it does nothing.
 */
using UnityEngine;

public class FloorTrigger : MonoBehaviour
{
    private Room room;

    private void Start()
    {
        room = GetComponentInParent<Room>();
    }

    private void OnTriggerEnter(Collider col)
    {
        if (room == null || !col.CompareTag("Player"))
            return;
        room.OnFloorTrigger();
    }
}
