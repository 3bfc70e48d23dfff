using System;
using UnityEngine;

/// <summary>
/// Settings of a passive effect of equipment in data (EffectContainer.passiveEffectFactory): GetEffect gives the
/// effect of passiveEffectType the EffectsManager and the shop read while the item is worn - a stat modifier
/// (PassiveModifyStat), a shop discount, or an immunity or ability that is there by being worn (PassiveEffect).
/// </summary>
[Serializable]
public class PassiveEffectFactory
{
	public PassiveEffectType passiveEffectType;

	[Header("Изменение стата")]
	public UnitStat stat = UnitStat.Health;
	public float value;

	[Header("Скидка в магазине")]
	public ShopDiscount shopDiscount = new ShopDiscount();

	[NonSerialized] private IPassiveEffect effect;

	public PassiveEffectFactory GetCopy()
	{
		PassiveEffectFactory copy = (PassiveEffectFactory)MemberwiseClone();
		copy.effect = null;
		if (shopDiscount != null)
		{
			copy.shopDiscount = new ShopDiscount {
				moneyDiscountAmount = shopDiscount.moneyDiscountAmount,
				moneyOverchargeAmount = shopDiscount.moneyOverchargeAmount
			};
		}
		return copy;
	}

	/// <summary>
	/// The passive effect (made once: it holds no state of its own), null for None.
	/// </summary>
	public IPassiveEffect GetEffect()
	{
		if (effect == null)
		{
			switch (passiveEffectType)
			{
				case PassiveEffectType.None:
					return null;
				case PassiveEffectType.ModifyStat:
					effect = new PassiveModifyStat { stat = stat, value = value };
					break;
				case PassiveEffectType.ShopDiscount:
					effect = shopDiscount ?? new ShopDiscount();
					break;
				default:
					effect = new PassiveEffect(passiveEffectType);
					break;
			}
		}
		return effect;
	}
}

/// <summary>
/// A passive effect that acts by being worn (an immunity, traps highlighted): the game asks for it by type
/// (EffectsManager.GetPassiveEffects).
/// </summary>
public class PassiveEffect : IPassiveEffect
{
	private readonly PassiveEffectType type;

	public PassiveEffect(PassiveEffectType type)
	{
		this.type = type;
	}

	public PassiveEffectType GetPassiveEffectType()
	{
		return type;
	}

	// nothing to do on the unit: its presence is what counts
	public void ExecuteEffect(Unit target)
	{
	}

	public string Description => string.Empty;
}
