using System;
using Localization;

/// <summary>
/// A passive stat modifier of worn equipment: the EffectsManager adds value to the stat's modifier every frame while
/// the item is equipped (an item's state may override value, ItemInventoryStateData.GetPassiveEffectState).
/// </summary>
[Serializable]
public class PassiveModifyStat : IPassiveEffect
{
	public UnitStat stat;
	public float value;

	public PassiveEffectType GetPassiveEffectType()
	{
		return PassiveEffectType.ModifyStat;
	}

	// nothing to do at once: the unit's EffectsManager applies the modifier while the item is worn
	public void ExecuteEffect(Unit target)
	{
	}

	public string Description
	{
		get
		{
			if (value == 0)
			{
				return string.Empty;
			}
			return LocalizationManager.GetLocalizedStatName(stat) + " " + (value > 0 ? "+" : "") + value.ToString("0.##");
		}
	}
}
