/*
 * Serializable item categories; None is zero and therefore the default value.
 */
using System;
using UnityEngine;

[Serializable]
public enum ItemType
{
    None,
    Weapon,
    Clothes,
    UsableItem,
    QuestItem,
    SellableItem,
    SpecialItem,
    WeaponPart,
    Resource,
    WeaponBlueprint,
    ItemBlueprint
}
