/*
 * Serializable change state of a room object: kept, changed, added or deleted.
 */
using System;

[Serializable]
public enum RoomObjStateChange
{
    Kept,
    Changed,
    Added,
    Deleted
}
