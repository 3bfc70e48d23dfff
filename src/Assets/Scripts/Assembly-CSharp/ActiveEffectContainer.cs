/*
 * Plain data holders: a timed stat effect, and a resistance value per damage type that the
 * Inspector limits to -100..100.
 */
using System;
using UnityEngine;

public class ActiveEffectContainer
{
    public UnitStat stat;
    public float duration;
    public bool isPeriodic;
    public float value;
}

[Serializable]
public class DamageResist 
{
    public DamageType type;
    [Range(-100, 100)]
    public int value;
}
