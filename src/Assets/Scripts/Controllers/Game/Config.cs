using System;
using Localization;

/// <summary>
/// Global settings of the build: debug switches, zone planning values and feature flags. Set in code (or by the
/// debug console) before the systems that read them start; the shipped values are the release ones.
/// </summary>
public static class Config
{
	[Serializable]
	public class DebugSettings
	{
		/// <summary> Debug mode: debug hotkeys and cheats work </summary>
		public bool debug;
		/// <summary> Silence every sound (AudioListener volume 0) from the start </summary>
		public bool MuteAllSound;
		/// <summary> The player takes no damage </summary>
		public bool DebugInvulnerability;
		/// <summary> Show the health bars of units </summary>
		public bool HealthBarsOn;
		/// <summary> The world map can be opened before the quest that reveals it is done </summary>
		public bool OpenWorldMap;
		/// <summary> Start values of the player's main stats (0 = the profile's / base value) </summary>
		public float StartHealth;
		public float StartEnergy;
		public float StartMind;
		/// <summary> Items put into the inventory when a zone starts: "itemId" or "itemId:amount" </summary>
		public string[] AddItems;
	}

	public static DebugSettings debug = new DebugSettings();

	/// <summary> Zone planning threads: 0 = plan on the main thread, spread over frames </summary>
	public static int maxThreads = 2;

	/// <summary> Load Application.dataPath/SaveOverride.conf when there is no current profile </summary>
	public static bool useSaveOverride = false;

	/// <summary> The language used instead of the system's one on the first start (None = the system's) </summary>
	public static GameLanguage systemLanguageOverride = GameLanguage.None;

	/// <summary> The shortest corridor of any zone, in tiles, along each axis (a bridge leaves 2 tiles empty at each
	/// end, so 6 holds one two-tile section) </summary>
	public static int minHorzCorridorLength = 6;
	public static int minVertCorridorLength = 6;

	public static int GetMinCorridorLength(LineDir corridorDir)
	{
		return corridorDir == LineDir.Horizontal ? minHorzCorridorLength : minVertCorridorLength;
	}
}
