using System;
using UnityEngine;

/// <summary>
/// Settings of a special effect in data (EffectContainer.effectFactory of items, weapons, traps, spells, global
/// effects): GetEffect makes a new effect of effectType to put on a unit (each unit gets its own).
/// </summary>
[Serializable]
public class EffectFactory
{
	public SpecialEffectType effectType;
	public EffectAnimType effectAnimType = EffectAnimType.InitAndLoop;

	[Tooltip("Урон, изменение стата, урон кровотечения в секунду, дистанция отталкивания")]
	public float value;
	[Tooltip("Длительность, сек (0 - мгновенный эффект)")]
	public float duration;

	[Header("Урон")]
	public DamageType damageType = DamageType.Physical;
	public DamageMethod damageMethod = DamageMethod.Melee;
	public EnemyRace race = EnemyRace.AnyRace;
	[Tooltip("Наносить урон каждую секунду в течение длительности")]
	public bool isPeriodic;

	[Header("Изменение стата")]
	public UnitStat stat = UnitStat.Health;
	[Tooltip("Изменить значение стата один раз (иначе - модификатор на время действия)")]
	public bool isInstant;

	public EffectFactory GetCopy()
	{
		return (EffectFactory)MemberwiseClone();
	}

	/// <summary>
	/// A new effect; divider shares its strength between several projectiles of one shot.
	/// </summary>
	public ISpecialEffect GetEffect(int divider = 1)
	{
		return Create(value / Mathf.Max(divider, 1), duration, effectAnimType);
	}

	/// <summary>
	/// A new effect that acts at once and does not last (a hit on contact).
	/// </summary>
	public ISpecialEffect GetEffect(EffectTime time)
	{
		return Create(value, 0, effectAnimType);
	}

	/// <summary>
	/// A new effect shown with its full animation (initial and looping) on the unit.
	/// </summary>
	public ISpecialEffect GetEffect(EffectVisualLevel level)
	{
		return Create(value, duration, EffectAnimType.InitAndLoop);
	}

	private ISpecialEffect Create(float effectValue, float effectDuration, EffectAnimType animType)
	{
		switch (effectType)
		{
			case SpecialEffectType.None:
				return null;
			case SpecialEffectType.Damage:
				Damage damage = new Damage {
					type = damageType,
					method = damageMethod,
					race = race,
					value = effectValue,
					duration = effectDuration,
					isPeriodic = isPeriodic,
					effectAnimType = animType
				};
				damage.Initialize();
				return damage;
			case SpecialEffectType.ModifyStat:
				return new ModifyStat {
					stat = stat,
					value = effectValue,
					duration = effectDuration,
					isInstant = isInstant,
					effectAnimType = animType
				};
			case SpecialEffectType.Push:
				return new Push {
					value = effectValue,
					duration = effectDuration,
					effectAnimType = animType
				};
			default:
				return new SpecialEffect {
					type = effectType,
					visualType = GetVisualType(effectType),
					value = effectValue,
					duration = effectDuration,
					effectAnimType = animType
				};
		}
	}

	private static EffectVisualType GetVisualType(SpecialEffectType type)
	{
		switch (type)
		{
			case SpecialEffectType.Invisibility: return EffectVisualType.Invisibility;
			case SpecialEffectType.Invulnerability: return EffectVisualType.Invulnerability;
			case SpecialEffectType.SafeRoomTeleport: return EffectVisualType.Teleport;
			case SpecialEffectType.Stun: return EffectVisualType.Stun;
			case SpecialEffectType.Bleeding: return EffectVisualType.Bleeding;
			case SpecialEffectType.Freeze: return EffectVisualType.Freeze;
			case SpecialEffectType.OpenMap: return EffectVisualType.OpenMap;
			default: return EffectVisualType.None;
		}
	}
}

/// <summary>
/// When an effect made by EffectFactory.GetEffect(EffectTime) acts: Now - at once, without lasting.
/// </summary>
public enum EffectTime
{
	Now
}

/// <summary>
/// How much of an effect's animation EffectFactory.GetEffect(EffectVisualLevel) shows: Hight - all of it.
/// </summary>
public enum EffectVisualLevel
{
	Hight
}
