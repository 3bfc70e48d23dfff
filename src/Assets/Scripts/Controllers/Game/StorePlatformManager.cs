using System;
using System.Collections.Generic;
using System.Reflection;
using Achievements;
using UnityEngine;
#if FACEPUNCH_STEAM
using Steamworks;
#endif

namespace StorePlatfroms
{
	/// <summary>
	/// The store platform the game is released on: Steam through Facepunch.Steamworks when built with FACEPUNCH_STEAM,
	/// none otherwise. The client is started once at game start; achievements unlocked in the game are reported to it.
	/// </summary>
	public static class StorePlatformManager
	{
#if FACEPUNCH_STEAM
		/// <summary> Steam app id the client starts with (Steam's public test app until the store's id is set) </summary>
		private const uint SteamAppId = 480;
#endif

		public static bool IsInitialized { get; private set; }

		public static void Init()
		{
			if (IsInitialized)
				return;

#if FACEPUNCH_STEAM
			try
			{
				SteamClient.Init(SteamAppId);
			}
			catch (Exception e)
			{
				Debug.LogWarning("Steam client is not available, achievements stay local: " + e.Message);
				return;
			}

			IsInitialized = SteamClient.IsValid;
			if (!IsInitialized)
				return;

			SteamUserStats.RequestCurrentStats();
			DebugHelper.Green("Steam client initialized");
#endif
		}

		/// <summary> Reports an unlocked achievement (by its store id) to the store; already unlocked ones are left </summary>
		public static void UnlockAchievement(string id)
		{
			if (string.IsNullOrEmpty(id))
				return;

#if FACEPUNCH_STEAM
			if (!IsInitialized)
			{
				Debug.Log("Store platform is not initialized, achievement " + id + " is kept locally only");
				return;
			}

			var achievement = new Steamworks.Data.Achievement(id);
			if (achievement.State)
				return;

			if (achievement.Trigger())
				Debug.Log("Achievement unlocked on the store: " + id);
			else
				Debug.LogWarning("Store did not accept achievement " + id);
#endif
		}

		/// <summary>
		/// Clears every achievement: on the store and in the local achievements file (debug command reset_achivement).
		/// </summary>
		public static void ResetAchivement()
		{
			AchievementsData cleared = AchievementsData.GetDefault();

#if FACEPUNCH_STEAM
			if (IsInitialized)
			{
				foreach (Achievement achievement in GetAchievements(cleared))
					new Steamworks.Data.Achievement(achievement.Id).Clear();
			}
#endif

			if (SaveSystem.saveSystem != null)
			{
				SaveSystem.SaveAchievements(cleared);
				AchievementsController.Initialize();
			}

			Debug.Log("Achievements reset");
		}

		/// <summary> Every achievement held by the save data </summary>
		private static IEnumerable<Achievement> GetAchievements(AchievementsData data)
		{
			foreach (FieldInfo field in typeof(AchievementsData).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (typeof(Achievement).IsAssignableFrom(field.FieldType) && field.GetValue(data) is Achievement achievement)
					yield return achievement;
			}
		}
	}
}
