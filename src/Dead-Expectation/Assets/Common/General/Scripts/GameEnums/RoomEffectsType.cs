/*
 * Serializable room effect mode: none, add to zone effects, or override them.
 */
using System;

[Serializable]
public enum RoomEffectsType
{
    None,
    AddToZoneEffects,
    OverrideZoneEffects
}
