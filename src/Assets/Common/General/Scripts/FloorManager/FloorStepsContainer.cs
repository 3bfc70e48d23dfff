/*
 * Serializable pairing of a floor type with its array of step sound clips.
 */
using System;

[Serializable]
public struct FloorStepsContainer
{
    public FloorType floorType;
    public UnityEngine.AudioClip[] stepsSounds;
}
