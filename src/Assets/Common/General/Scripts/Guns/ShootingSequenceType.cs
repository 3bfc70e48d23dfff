/*
 * Serializable shooting pattern kind: shots fired in sequence or as a burst.
 */
using System;

[Serializable]
public enum ShootingSequenceType
{
    Sequence,
    Burst
}
