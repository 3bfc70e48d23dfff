/*
 * Serializable loot handling mode: chance-based or quantity-based.
 */
using System;

[Serializable]
public enum LootManageType
{
    Probabilistic,
    Quantitative
}
