/*
 * Serializable room view reset mode: leave objects in place, or reset fully.
 */
using System;

[Serializable]
public enum RoomViewResetMode
{
    LeaveObjs, Full
}
