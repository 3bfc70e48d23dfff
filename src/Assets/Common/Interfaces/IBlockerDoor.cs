/*
 * Contract reporting whether a door is currently blocked.
 */
using UnityEngine;

public interface IBlockerDoor
{
    bool isBlocked { get; }
}
