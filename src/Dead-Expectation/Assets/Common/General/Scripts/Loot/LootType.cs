/*
 * Loot categories as bit flags, so one mask can name several.
 */
using System;

[Flags]
[Serializable]
public enum LootType
{
    Common = 1,
    Blueprints = 2,
    Resources = 4,
    Jewelry = 8,
    Armory = 16,
    Medical = 32
}
