/*
 * Serializable global settings container. GetDefault sets language to None and fills each
 * sub-settings object from its own default factory, while keyBindings starts as an empty string.
 */
using UnityEngine;
using System;
using Options;
using Random = UnityEngine.Random;

[Serializable]
public class GlobalSettingsData
{
	public static GlobalSettingsData GetDefault()
	{
		return new GlobalSettingsData
		{
			language = Localization.GameLanguage.None,
			soundSettingsdata = SoundSettingsData.GetDefaultSetting(),
			graphicSettingsData = GraphicSettingsData.GetDefaultSetting(),
			guiSettingsData = GUISettingsData.GetDefault(),
		};
	}

	public Localization.GameLanguage language;
	public SoundSettingsData soundSettingsdata;
	public GraphicSettingsData graphicSettingsData;
	public GUISettingsData guiSettingsData;
	public string keyBindings = string.Empty;
}
