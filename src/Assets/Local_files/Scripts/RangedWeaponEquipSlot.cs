/*
 * Serializable container that holds one ranged-weapon slot type for the inspector.
 */
using System;

[Serializable]
public class RangedWeaponEquipSlot
{
    public RangedWeaponSlotType type;
}
