/*
 * Serializable stat blocks for enemies, pets and items, filled in through the inspector. Pets add
 * a maximum lifetime to the enemy fields, and items hold only health.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyStats
{
    [Tooltip("Количество здоровья, едениц")]        public int   health;
    [Tooltip("Скорость движения, юнитов / сек")]    public float movementSpeed;
    [Tooltip("Радиус обзора, юнитов")]              public float sight;
    [Tooltip("Не получать урона при попадании в физический коллайдер (необходимо турели с культистом, которую не должно повреждать попадание по ножке стула)")]
    public bool noDmgOnPhysColHit;
}

/// <summary>
/// Declares the same first four fields as EnemyStats separately, with no shared base type.
/// </summary>
[Serializable]
public class PetStats
{
    [Tooltip("Количество здоровья, едениц")] public int health;
    [Tooltip("Скорость движения, юнитов / сек")] public float movementSpeed;
    [Tooltip("Радиус обзора, юнитов")] public float sight;
    [Tooltip("Не получать урона при попадании в физический коллайдер (необходимо турели с культистом, которую не должно повреждать попадание по ножке стула)")]
    public bool noDmgOnPhysColHit;
    [Tooltip("Максимальное время жизни")] public float timeToLive;
}

[Serializable]
public class ItemStats
{
    public int   health;
}
