/*
 * Serializable bundle of per-difficulty resistances and bonuses, edited in the inspector as part
 * of GameDifficultyDatabase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameDifficultyStats
{
	/// <summary>
	/// Defaults to one entry per damage type, ten in all, each with value 0; values set in the
	/// inspector replace these.
	/// </summary>
	[Space(5)]
	[Header("Дополнительная защита от урона")]
	[SerializeField]
	public List<DamageResist> baseDamageResists = new List<DamageResist>()
	{
		new DamageResist() { type = DamageType.Physical, value = 0 },
		new DamageResist() { type = DamageType.Acid, value = 0 },
		new DamageResist() { type = DamageType.Fire, value = 0 },
		new DamageResist() { type = DamageType.Poison, value = 0 },
		new DamageResist() { type = DamageType.Mental, value = 0 },
		new DamageResist() { type = DamageType.Electrical, value = 0 },
		new DamageResist() { type = DamageType.Ice, value = 0 },
		new DamageResist() { type = DamageType.Oxygen, value = 0 },
		new DamageResist() { type = DamageType.Bio, value = 0 },
		new DamageResist() { type = DamageType.Radiation, value = 0 },
	};

	public int damageBonus;
	public int hpBonus;
	public int energyBonus;
	/// <summary>
	/// Defaults to 0.5 unless set in the inspector.
	/// </summary>
	public float monsterWakeUpDealy = 0.5f;
}
