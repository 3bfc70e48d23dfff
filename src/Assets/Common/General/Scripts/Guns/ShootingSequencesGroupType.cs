/*
 * How several shooting sequences start: one by one or all at once.
 */
using System;

[Serializable]

public enum ShootingSequencesGroupType
{
    OneByOne,
    StartAtTheSameTime
}
