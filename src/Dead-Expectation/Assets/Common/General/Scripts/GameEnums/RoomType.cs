/*
 * Serializable room kinds; Common is zero, so it is the default.
 */
using System;

[Serializable]
public enum RoomType
{   
    Common,
    Secret,
    Final,
    First
}
