using UnityEngine;

/// <summary> The zones the game knows besides those a mission lists (Resources/Zones/ZonesManager). </summary>
[CreateAssetMenu(menuName = "Zone/Zones Manager")]
public class ZonesManager : ScriptableObject {
	private const string ResourcePath = "Zones/ZonesManager";

	[Tooltip("Безопасная зона (база), куда игрок возвращается между зонами")]
	public ZoneConfigResource safeZone;

	private static ZonesManager instance;

	public static ZonesManager Instance {
		get {
			if (instance == null) {
				instance = Resources.Load<ZonesManager>(ResourcePath);
				if (instance == null)
					Debug.LogError("Zones manager not found in Resources/" + ResourcePath);
			}
			return instance;
		}
	}

	public static ZoneConfigResource SafeZone {
		get { return Instance != null ? Instance.safeZone : null; }
	}
}

// UIStorage reads the zones through this namespace
namespace LocationManager {
}
