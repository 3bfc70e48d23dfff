// Stand-in for Facepunch.Steamworks' Steamworks.Data.Achievement: one achievement by its API name, read from and
// written to the in-memory SteamUserStats.
namespace Steamworks.Data
{
	public struct Achievement
	{
		public string Identifier { get; }

		public Achievement(string name)
		{
			Identifier = name;
		}

		public bool State => Identifier != null && SteamUserStats.achieved.Contains(Identifier);

		public bool Trigger(bool apply = true)
		{
			if (!SteamUserStats.SetAchievement(Identifier)) return false;
			return !apply || SteamUserStats.StoreStats();
		}

		public bool Clear()
		{
			return SteamUserStats.ClearAchievement(Identifier) && SteamUserStats.StoreStats();
		}
	}
}
