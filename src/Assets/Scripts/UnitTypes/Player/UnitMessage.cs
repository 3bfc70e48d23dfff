/*
 * Holds unit phrases; PlayerMessages makes the player character speak when hurt. Init hooks
 * OnGetDamage on the player's stats. On each hit the player says nothing if dead or if the pause
 * since the last phrase is still running. Otherwise it picks a low-health phrase when health is
 * low, else a damage phrase by chance. Say picks a random id, shows its localized text and starts
 * the pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Short phrases that units say above their heads (GameUIMessages.DisplayUnitText) on game events.
/// </summary>
public static class UnitMessage {
	/// <summary>
	/// Events of a unit that a message can react to.
	/// </summary>
	public interface IUnitEventsState {
		event Action OnFirstSeenPlayer;
		event Action OnLoseSightOfPlayer;
		event Action OnPlayerIsDead;
		event Action OnGetDamage;
	}

	/// <summary>
	/// Phrases of the player character: on taking damage and when the health gets low.
	/// </summary>
	[Serializable]
	public class PlayerMessages {
		[Tooltip("Фразы при получении урона (id локализации)")]
		public List<int> onDamageTextIds = new List<int>();
		[Tooltip("Шанс фразы при получении урона, %")]
		[Range(0, 100)]
		public int onDamageChance = 20;
		[Tooltip("Фразы при низком здоровье (id локализации)")]
		public List<int> lowHealthTextIds = new List<int>();
		[Tooltip("Низкое здоровье, % от максимального")]
		[Range(0, 100)]
		public int lowHealthPercent = 25;
		[Tooltip("Минимальное время между фразами, сек")]
		public float minInterval = 5f;
		public Color textColor = Color.white;

		private UnitPlayer player;
		/// <summary>
		/// Time.time before which no new phrase is said; 0 lets the first hit speak at once.
		/// </summary>
		private float nextMessageTime;

		public void Init(UnitPlayer player) {
			this.player = player;
			nextMessageTime = 0;
			if (player.playerStatsManager != null) {
				// Removing before adding keeps a repeated Init from subscribing twice.
				player.playerStatsManager.OnGetDamage -= OnGetDamage;
				player.playerStatsManager.OnGetDamage += OnGetDamage;
			}
		}

		private void OnGetDamage() {
			if (player == null || player.isDead || Time.time < nextMessageTime) {
				return;
			}

			var stats = player.playerStatsManager;
			// The healthLimit above zero check keeps the ratio from dividing by zero.
			bool lowHealth = stats.healthLimit.Value > 0 &&
							 stats.health.Value / stats.healthLimit.Value * 100f <= lowHealthPercent;

			// A low-health phrase skips the chance roll; with no low-health phrases the damage
			// phrases are used instead.
			if (lowHealth && lowHealthTextIds.Count > 0) {
				Say(lowHealthTextIds);
			}
			else if (onDamageTextIds.Count > 0 && UnityEngine.Random.Range(0, 100) < onDamageChance) {
				Say(onDamageTextIds);
			}
		}

		private void Say(List<int> ids) {
			// The upper bound of the int Random.Range is exclusive, so the index stays within the
			// list.
			int id = ids[UnityEngine.Random.Range(0, ids.Count)];
			string text = Localization.LocalizationManager.GetText(id);
			if (string.IsNullOrEmpty(text)) {
				return;
			}
			// The pause starts only when text is actually shown; an empty localization leaves the
			// next hit free to speak.
			nextMessageTime = Time.time + minInterval;
			GameUIMessages.DisplayUnitText(text, textColor, player.transform);
		}
	}
}
