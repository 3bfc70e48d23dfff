using UnityEngine;

/// <summary>
/// The story mission of the current profile: the zone being played and its saved progress live in
/// PlayerProfileController.Profile.mission (saved with the profile); this starts a new one or continues the saved one
/// by loading the Gameplay scene, whose ZoneManager builds the mission's current zone.
/// </summary>
public static class MissionController
{
	/// <summary> The mission of the profile in use (null before a profile is loaded or when it has no mission) </summary>
	public static PlayerProfileMission currentMission
	{
		get { return PlayerProfileController.Profile?.mission; }
		set
		{
			if (PlayerProfileController.Profile != null)
				PlayerProfileController.Profile.mission = value;
		}
	}

	/// <summary> The profile has a mission with a zone to go back to </summary>
	public static bool isCanContinue
	{
		get
		{
			ZoneConfigResource zone = currentMission?.zoneList?.CurrentZone;
			return zone != null && !string.IsNullOrEmpty(zone.path);
		}
	}

	/// <summary>
	/// Makes the new profile (already holding its mission) the current one, saves it and starts its first zone.
	/// </summary>
	public static void StartNewMission(PlayerProfileData profile)
	{
		PlayerProfileController.SwitchMode(PlayerProfileController.ProfileMode.SinglePlayer);
		PlayerProfileController.SetUserProfile(profile);
		Game.SaveGame();

		Debug.Log("Starting new mission in zone " + profile.mission?.zoneList?.CurrentZone?.name);
		LoadMissionZone();
	}

	/// <summary> Continues the mission of the last saved profile from its last save </summary>
	public static void ContinueMission()
	{
		PlayerProfileController.SwitchMode(PlayerProfileController.ProfileMode.SinglePlayer);
		PlayerProfileController.SetUserProfile(SaveSystem.LoadUserCurrentProfile());

		if (!isCanContinue)
		{
			Debug.LogError("There is no saved mission to continue");
			return;
		}

		Debug.Log("Continuing mission in zone " + currentMission.zoneList.CurrentZone.name);
		LoadMissionZone();
	}

	private static void LoadMissionZone()
	{
		LoadingScreen.ShowScreen(SceneLoader.LoadGamePlayScene);
	}
}
