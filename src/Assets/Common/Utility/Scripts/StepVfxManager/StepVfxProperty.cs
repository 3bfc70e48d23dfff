/*
 * Serializable pairing of a floor type with its step VFX GameObject.
 */
using System;
using UnityEngine;

[Serializable]
public struct StepVfxProperty
{
    public FloorType floor;
    public GameObject vfx;
}
