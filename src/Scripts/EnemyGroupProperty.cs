/*
 * Inspector entry that pairs a group's enemy with its prefab and its role.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyGroupProperty
{
	[SerializeField] public  UnitEnemy           enemy;
	[SerializeField] public  GameObject          prefab;
	[SerializeField] public  EnemyRoleInGroup    role;
}
