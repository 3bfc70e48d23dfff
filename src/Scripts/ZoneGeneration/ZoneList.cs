using System;

/// <summary> The zones of a mission: the one being played (saved with the profile) and where to go next. </summary>
[Serializable]
public class ZoneList {
	public ZoneConfigResource currentZone;
	public PlayerGlobalState globalState;

	public ZoneList(ZoneConfigResource startZone) {
		currentZone = startZone;
	}

	public ZoneConfigResource CurrentZone {
		get { return currentZone; }
	}

	public bool IsInSafeZone {
		get {
			ZoneConfigResource safeZone = ZonesManager.SafeZone;
			return currentZone != null && safeZone != null && currentZone.path == safeZone.path;
		}
	}

	/// <summary> Whether the pause menu may send the player back from the current zone </summary>
	public bool CurrentZoneAllowMenuLeave {
		get {
			ZoneConfig config = currentZone != null ? currentZone.LoadConfig() : null;
			return config != null && config.allowLeaveToShipFromPause;
		}
	}

	public void HandleNextZone(NextZoneType nextZone, ZoneConfigResource nextSpecialZone) {
		if (nextZone == NextZoneType.Specified && nextSpecialZone != null)
			currentZone = nextSpecialZone;
		else
			currentZone = ZonesManager.SafeZone;
	}
}
