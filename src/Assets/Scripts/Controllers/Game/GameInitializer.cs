using Achievements;
using Localization;
using Options;
using StorePlatfroms;
using System;
#if FACEPUNCH_STEAM
using Steamworks;
#endif
using UnityEngine;

static public class GameInitializer
{
	static public Action OnGameInitializationSuccessful = () => { };

	public static bool isInitialized;

	static public void InitGame()
	{
		if (isInitialized) return;

		InitCanvasShader();

		// Data Subsystem
		DataBaseManager.Init();
		PerksDatabase.Init();
		
		// Player Subsystem
		PlayerProfileController.InitSaveSystem();
		PlayerProfileController.Initialize();
		GlobalSettingsController.Initialize();

		// Global Subsystem
		AchievementsController.Initialize();
		LocalizationManager.Initialize(PlayerProfileController.GetLanguage());
		GlobalInputManager.Initialize();
		
		GraphicsSettingsController.Initialize();
		SoundSettingsController.Initialize();
		
		StorePlatformManager.Init();

		if (Config.debug.MuteAllSound)
		{
			AudioListener.volume = 0;
		}

		OnGameInitializationSuccessful?.Invoke();

		if (ZoneManager.sceneLoadMode == GameplaySceneLoadMode.Test)
		{
			PlayerProfileController.Profile.mission = new PlayerProfileMission(
				new ZoneList(
					ZoneManager.Instance.testZone)
				);
			MissionController.currentMission = PlayerProfileController.Profile.mission;
		}

		isInitialized = true;
	}

	static void InitCanvasShader()
	{
		var shader = Resources.Load<Shader>("Shaders/Defualt_UIBright");
		Canvas.GetDefaultCanvasMaterial().shader = shader;
	}
}
