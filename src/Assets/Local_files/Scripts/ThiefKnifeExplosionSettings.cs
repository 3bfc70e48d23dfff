/*
 * Explosive item that keeps one inspector-set Damage value in a private field.
 */
using UnityEngine;

public class ThiefKnifeExplosionSettings : ExplosiveItem
{
    [SerializeField] private Damage _damage;
}
