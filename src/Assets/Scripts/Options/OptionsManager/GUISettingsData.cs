using System;

/// <summary>
/// Interface settings kept in the global settings file.
/// </summary>
[Serializable]
public class GUISettingsData
{
	/// <summary> Seconds the pointer rests on a slot before its description popup opens </summary>
	public float popupWindowWaitTime;

	public static GUISettingsData GetDefault()
	{
		return new GUISettingsData
		{
			popupWindowWaitTime = 0.5f
		};
	}
}
