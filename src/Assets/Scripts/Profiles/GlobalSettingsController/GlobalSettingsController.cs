/// <summary>
/// Holds the global settings loaded from SaveSystem by Initialize; settings stays null until
/// Initialize runs.
/// </summary>
public static class GlobalSettingsController
{
	public static GlobalSettingsData settings { get; private set; }

	public static void Initialize()
	{
		settings = SaveSystem.LoadGlobalSettings();
	}
}
