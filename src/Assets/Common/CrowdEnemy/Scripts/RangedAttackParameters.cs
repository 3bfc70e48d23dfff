/*
 * Serializable settings for one ranged attack, with attackChance limited to 0–100 in the
 * Inspector.
 */
using UnityEngine;
using System;

[Serializable]
public struct RangedAttackParameters
{
    [Range(0, 100.00f)]
    public float attackChance;
    public Bullet bulletPrefab;
    public string animationName;
    public bool isPrecise;
}
