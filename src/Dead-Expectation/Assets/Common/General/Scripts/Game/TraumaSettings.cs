/*
 * Serializable trauma configuration: a damage threshold as a percent of max HP, a trauma chance in
 * percent, and the list of possible trauma effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct TraumaSettings
{
    [Tooltip("% от максимального хп, которое должен получить игрок в виде урона единовременно.")]
    [Range(0f, 100f)]
    public int minDamageThreshold;
    [Tooltip("Шанс получить травму, если игроку было нанесено необходимое кол-во урона.")]
    [Range(0f, 100f)]
    public int traumaChance;
    [Tooltip("Список случайных травм.")]
    public List<GlobalEffectsContainer> traumaEffects;
}
