/*
 * Lift contract: id, direction, connection, position and room, plus lifting a player with a
 * completion callback and receive-mode control.
 */
using System;
using UnityEngine;

public interface ILift
{
    string Id { get; }
    LiftDirection direction { get; }
    LiftParams props { get; set; }
    string connectsTo { get; }
    Vector3 position { get; }

    void LiftPlayer(Vector3 targetPosition, Action onReachDest);
    void SetReceiveMode();
    void ResetReceiveMode();
    void Reset();
    Room room { get; }
}
