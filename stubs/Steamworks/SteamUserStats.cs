// Stand-in for Facepunch.Steamworks' SteamUserStats (namespace Steamworks): the user's achievements, held in memory
// while the client runs (the set of achieved names).
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		internal static readonly HashSet<string> achieved = new HashSet<string>();

		static SteamUserStats()
		{
			// EngineLoop.Reset (tests): a fresh user with no achievements.
			UnityEngine.EngineLoop.AfterReset += achieved.Clear;
		}

		public static bool SetAchievement(string name)
		{
			if (!SteamClient.IsValid || string.IsNullOrEmpty(name)) return false;
			achieved.Add(name);
			return true;
		}

		public static bool ClearAchievement(string name)
		{
			if (!SteamClient.IsValid || string.IsNullOrEmpty(name)) return false;
			achieved.Remove(name);
			return true;
		}

		/// <summary>
		/// Nothing is uploaded here; this only returns whether the client is valid, where
		/// Facepunch.Steamworks sends the stats to Steam.
		/// </summary>
		public static bool StoreStats()
		{
			return SteamClient.IsValid;
		}

		public static bool RequestCurrentStats()
		{
			return SteamClient.IsValid;
		}
	}
}
