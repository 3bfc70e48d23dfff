/*
 * Rarity levels as bit flags, so several can be combined in one mask.
 */
using System;

[Serializable]
[Flags]
public enum RarityType
{
    Common = 1,
    Unusual = 2,
    Rare = 4,
    Legendary = 8,
    Unique = 16
}
