/*
 * Weighted set of shot patterns with a chance, a mode and a pause setting.
 */
using System;
using UnityEngine;

[Serializable]
public class ShootingSequencesGroup
{
    [Range(0, 100)]
    public int chance;
    public ShootingSequencesGroupType type;
    [Range(0, 5)]
    public float oneByOnePause;
    public ShootingSequenceData[] sequences;
    
}
