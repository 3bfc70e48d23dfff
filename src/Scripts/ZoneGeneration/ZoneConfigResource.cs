using System;
using UnityEngine;

/// <summary>
/// A zone as the mission and the menus name it: where its ZoneConfig lies in Resources (loaded only when the zone
/// is played) and what to show of it before.
/// </summary>
[Serializable]
public class ZoneConfigResource {
	public string name;
	[Tooltip("Путь к ZoneConfig в Resources")]
	public string path;
	public int idLocName;
	[Tooltip("Комната, с которой начинается зона при входе на лифте")]
	public RoomConfig startingRoom;

	[Header("Запрос возврата на базу")]
	public bool showBaseRequestScreen;
	public int baseRequestHeaderLocID;
	public int baseRequestYesLocID;
	public int baseRequestNoLocID;

	[NonSerialized]
	public ZoneConfig zoneConfig;

	/// <summary> A resource for a config that is already loaded (test zones) </summary>
	public static ZoneConfigResource FromZoneConfig(string name, ZoneConfig zoneConfig) {
		return new ZoneConfigResource {
			name = name,
			path = zoneConfig != null ? zoneConfig.resourcePath : null,
			zoneConfig = zoneConfig
		};
	}

	/// <summary> The config, loaded from Resources if it is not yet </summary>
	public ZoneConfig LoadConfig() {
		if (zoneConfig == null && !string.IsNullOrEmpty(path))
			zoneConfig = Resources.Load<ZoneConfig>(path);
		return zoneConfig;
	}
}
