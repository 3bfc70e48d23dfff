/*
 * Holds the player's money and intelligence as serialized counts whose setters scale gains by a
 * perk multiplier, clamp at zero, unlock an achievement at one million and then raise a change
 * event. Each assignment reads perk data through the player profile, so the profile must be loaded
 * before either value is set. A negative value logs an error but is still stored as zero.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerResources
{
	private PerksSaveData perksData => PlayerProfileController.Profile.perksSaveData;

	[SerializeField] private int money;
	public int Money
	{
		get => money;
		set
		{
			if(value < 0) Debug.LogError("You tried to give the money a negative amount");
			if (perksData.TryGetPerkMultiplier(UnitStat.MoneyDropMultiplayer, out var val) )
			{
				// Only the gain over the stored amount is scaled, truncated to int. For example,
				// money 100 set to 150 with multiplier 1.5 gives gain 50, scaled to 75, so 175 is
				// stored. Losses are not scaled.
				var defValue = value - money;
				if (defValue >= 0)
				{
					var newValue = defValue * val;
					value += (int) newValue - defValue;
				}
			}
			
			money = Mathf.Max(0, value);
			if (money >= 1000000)
			{
				Achievements.AchievementsController.achievements.get1MMoney.Unlock();
			}
			OnChangeMoney?.Invoke(money);
		}
	}
	[SerializeField] private int intelligence;
	public int Intelligence
	{
		get => intelligence;
		set
		{
			if(value < 0) Debug.LogError("You tried to give the intelligence a negative amount");
			if (perksData.TryGetPerkMultiplier( UnitStat.IntelligenceDropMultiplayer ,out var val) )
			{
				// Same scaling as Money, here applied to intelligence gains.
				var defValue = value - intelligence;
				if (defValue >= 0)
				{
					var newValue = defValue * val;
					value += (int) newValue - defValue;
				}
			}
			
			intelligence = Mathf.Max(0, value);
			if (intelligence >= 1000000)
			{
				Achievements.AchievementsController.achievements.get1MInfo.Unlock();
			}
			OnChangeIntelligence?.Invoke(intelligence);
		}
	}

	public event Action<int> OnChangeIntelligence;
	public event Action<int> OnChangeMoney;
}
