/*
 * Serializable pair of a damage list and a special-effect list, grouping what a ranged hit
 * delivers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RangedDamageContainer
{
    [Header("Настройки урона")] public List<Damage> allDamage = new List<Damage>();

    [Space(5f)] [Header("Специальные эффекты")] public List<EffectContainer> specialEffects = new List<EffectContainer>();
}
