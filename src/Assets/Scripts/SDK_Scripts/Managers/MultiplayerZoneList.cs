using UnityEngine;

/// <summary>
/// The zones a co-op game can be played in (Resources/Zones/MultiplayerZoneList). A Photon room carries the index of
/// its zone in this list (room property "ZoneIdx").
/// </summary>
[CreateAssetMenu(menuName = "Zone/Multiplayer Zone List")]
public class MultiplayerZoneList : ScriptableObject
{
	private const string ResourcePath = "Zones/MultiplayerZoneList";

	[Tooltip("Зоны сетевой игры")]
	public ZoneConfigResource[] multiplayerZones = new ZoneConfigResource[0];

	private static MultiplayerZoneList instance;

	public static MultiplayerZoneList Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Resources.Load<MultiplayerZoneList>(ResourcePath);
				if (instance == null)
					Debug.LogError("Multiplayer zone list not found in Resources/" + ResourcePath);
			}
			return instance;
		}
	}

	/// <summary>
	/// Index of the zone in the list; a profile with no zone yet starts at the first one; -1 for a zone that is not
	/// a multiplayer zone.
	/// </summary>
	public int GetIndex(ZoneConfigResource zone)
	{
		if (multiplayerZones == null || multiplayerZones.Length == 0)
			return -1;

		if (zone == null || string.IsNullOrEmpty(zone.path))
			return 0;

		for (int i = 0; i < multiplayerZones.Length; i++)
		{
			if (multiplayerZones[i] != null && multiplayerZones[i].path == zone.path)
				return i;
		}

		return -1;
	}
}
