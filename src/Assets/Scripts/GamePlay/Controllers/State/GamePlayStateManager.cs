/*
 * Holds gameplay session state: the input flag read by GamePlayInputHandler, the player's life
 * state, and the handlers for the current player's death and resurrection. Initialize must run to
 * enable input and subscribe to player events; it also follows player swaps through PlayerManager
 * events. Zone transitions and saves go through here, and the three save paths differ in zone
 * progress: moving to the next zone clears it, SaveCurrentZoneProgress stores a snapshot, and
 * SaveInventoryAndStorage leaves it as it was.
 */
using System;
using Localization;
using UnityEngine;

public class GamePlayStateManager : MonoBehaviour
{
	#region Singleton
	public static GamePlayStateManager Inst;

	void Awake()
	{
		Inst = this;
	}

	public static System.Action OnGamePlayIsInitialize = () => { };

	#endregion

	#region State
	/// <summary>
	/// Input stays disabled until Initialize runs.
	/// </summary>
	private InputCharacterState inputState = InputCharacterState.Disable;
	public bool isInitialized { get; private set; }

	private PlayerState playerState;

	public VibrationSetting vibrationDieSetting;

	/// <summary>
	/// When set, PlayerDie leaves the pause state unchanged.
	/// </summary>
	public Action specialDie;

	public InputCharacterState getInputState
	{
		get { return inputState; }
	}

	public PlayerState getPlayerState
	{
		get { return playerState; }
	}
	#endregion

	public void Initialize(bool ignoreBattleScreen = false)
	{
		GameplayUIManager.Inst.Init();
		
		GlobalTime.SetActivePause(false);

		if (!ignoreBattleScreen)
		{
			GameplayUIManager.Inst.Show(UIScreenName.Battle);
		}

		inputState = InputCharacterState.Enable;

		// Subscribes to the player that already exists; the handler registered next covers players
		// set later.
		OnPlayerChanged();
		PlayerManager.OnPlayerDisabled += OnPlayerDisabled;
		PlayerManager.OnPlayerChanged += OnPlayerChanged;

		playerState = PlayerState.Life;

		isInitialized = true;

		OnGamePlayIsInitialize();
	}

	public void SetPause(bool isActive)
	{
		GlobalTime.SetActivePause(isActive);
	}

	void OnDisable()
	{
		// Unsubscribes from the current player and clears Inst so nothing reaches this disabled
		// instance.
		PlayerManager.instancePlayer.OnDie -= PlayerDie;
		PlayerManager.instancePlayer.OnResurrect -= PlayerResurrect;
		Inst = null;
	}

	void OnDestroy()
	{
		// The static PlayerManager events are removed here so they stop calling into the destroyed
		// component.
		PlayerManager.OnPlayerDisabled -= OnPlayerDisabled;
		PlayerManager.OnPlayerChanged -= OnPlayerChanged;
	}

	public void Exit()
	{
		Application.Quit();
	}

	public void ReturnMainMenu()
	{
		GlobalTime.SetActivePause(false);
		GameplayUIManager.Inst.HideAllElements();
		PUN2Controller.Instance.SetIdleState();
		SceneLoader.LoadMainMenuScene();
	}

	public void PlayerDie()
	{
		playerState = PlayerState.Die;
		GameplayUIManager.Inst.HideAllElements();
		
		// VIBRATION
		GlobalInputManager.Vibration(vibrationDieSetting.intensity, vibrationDieSetting.lifeTimeSc);

        // Without a special death handler the game is unpaused so the death effects play.
        if (specialDie == null)
        {
            Inst.SetPause(false);
        }

		CameraManager.Instance.ShowDeathEffects(() =>
		{
			UIFade.Instance.XFade(
				() => { GameplayUIManager.Inst.Show(UIScreenName.Die); },
				0.45f);
		});
	}

	public void PlayerResurrect(Action callback)
	{
		// The state reads Die while the death effects play and returns to Life only after they
		// finish, just before the callback.
		playerState = PlayerState.Die;
		GameplayUIManager.Inst.HideAllElements();

		CameraManager.Instance.ShowDeathEffects(() =>
		{
			playerState = PlayerState.Life;
			callback();
		});
	}

	public void ZoneCompleted(NextZoneType nextZone = NextZoneType.SafeZone,
		ZoneConfigResource nextSpecialZone = null)
	{
		// Without a mission there is nothing to advance, so the zone is reloaded in test mode.
		if (MissionController.currentMission == null)
		{
			Debug.LogError("Current Mission is empty. Reloading zone.");
			SceneLoader.ReloadGamePlaySceneInTestMode();
			return;
		}

		var currentMission = MissionController.currentMission;
		if (nextZone == NextZoneType.Specified)
		{
			if (currentMission.zoneList.CurrentZone.showBaseRequestScreen)
			{
				// Each id comes from the special zone when one is given and its id is not 0,
				// otherwise from a built-in default.
				var baseHeaderId = nextSpecialZone != null && nextSpecialZone.baseRequestHeaderLocID != 0 ? nextSpecialZone.baseRequestHeaderLocID : 813;
				var baseYesId = nextSpecialZone != null && nextSpecialZone.baseRequestYesLocID != 0 ? nextSpecialZone.baseRequestYesLocID : 13;
				var baseNoId = nextSpecialZone != null && nextSpecialZone.baseRequestNoLocID != 0 ? nextSpecialZone.baseRequestNoLocID : 220;
				SetPause(true);
				DisableInput();
				GlobalInputManager.SetActiveCursor(CursorType.UI);
				UIRequestScreen.ShowRequest(false,
					new UIRequestArgs()
					{
						message = LocalizationManager.GetText(baseHeaderId),
						OnYes = () =>
						{
							// Yes goes to the requested zone; No, below, goes to the safe zone
							// instead; both unpause afterwards.
							LoadNextZone(currentMission, NextZoneType.Specified, nextSpecialZone);
							SetPause(false);
						},
						OnNo = () =>
						{
							LoadNextZone(currentMission, NextZoneType.SafeZone, nextSpecialZone);
							SetPause(false);
						},
						yesButtonOverrideId = baseYesId,
						noButtonOverrideId = baseNoId,
						gameplayMode = true
					});

				return;
			}

			LoadNextZone(currentMission, nextZone, nextSpecialZone);
			return;
		}

		// Non-specified transitions ignore nextSpecialZone.
		LoadNextZone(currentMission, nextZone);
	}

	public void LoadNextZone(PlayerProfileMission currentMission, NextZoneType nextZone,
		ZoneConfigResource nextSpecialZone = null, bool ignoreSaving = false)
	{
		// The mission advances before saving, so the save records the zone being entered.
		currentMission.zoneList.HandleNextZone(nextZone, nextSpecialZone);
		if (!ignoreSaving)
		{
			SaveGame(currentMission, nextSpecialZone);
		}

		// After a 0.45 second fade to black the loading screen shows and then loads the gameplay
		// scene.
		UIFade.Instance.FadeOut(Color.black, () =>
		{
			LoadingScreen.ShowScreen(() => { SceneLoader.LoadGamePlayScene(); });
		}, 0.45f, false);
	}

	private void SaveGame(PlayerProfileMission currentMission, ZoneConfigResource nextSpecialZone = null)
	{
		Debug.Log("Save game");

		var state = new PlayerGlobalState();
		state.currentGlobalEffects = PlayerManager.instancePlayer.GetEffectManager().GetGlobalEffects();

		currentMission.zoneList.globalState = state;
		// Zone progress is cleared so the next zone starts fresh.
		currentMission.zoneSaveData = null;

		PlayerInventoryManager.SetCurrentPlayerInventoryToUserProfile();
		PlayerProfileController.SetCurrentUserResourcesToUserProfile();
		PlayerInventoryManager.SaveCurrentStateStorageToUserProfile();
		PlayerInventoryManager.SaveCurrentQuestStorageToUserProfile();

		PlayerProfileController.SetCurrentPlayerStatsToUserProfile();

		GameAchievemntsController.SaveData();

		// The entered zone is marked as visited: the special zone when given, otherwise the safe
		// zone.
		if (nextSpecialZone != null)
		{
			PlayerProfileController.AddVisitedZone(nextSpecialZone.path);
		}
		else
		{
			PlayerProfileController.AddVisitedZone(ZonesManager.SafeZone.path);
		}

		DebugHelper.Cyan("Saving game and ALL settings");

		// Written last so the profile contains every value set above.
		Game.SaveGame();
	}
    
	public void FinishBossKill()
	{
		SetPause(false);
		
		Debug.Log("FinishBossKill");
		SceneLoader.LoadGamePlayScene();
	}

	public void DisableInput()
	{
		inputState = InputCharacterState.Disable;
	}

	public void EnableInput()
	{
		inputState = InputCharacterState.Enable;
	}
	
	public void ReturnToSaveRoom()
	{
		Debug.Log("Return to safe zone");
		SetPause(false);
		
		PUN2Controller.Instance.SetIdleState();
		
		// The profile is replaced by the one loaded from the save, dropping progress made since
		// the last save, before the mission is sent to the safe zone and saved again.
		PlayerProfileController.SetUserProfile(SaveSystem.LoadUserCurrentProfile());
		MissionController.currentMission.zoneList.HandleNextZone(NextZoneType.SafeZone, null);
		MissionController.currentMission.zoneSaveData = null;
		
		DebugHelper.Cyan("Saving game losing all inventory progress");
		Game.SaveGame();

		UIFade.Instance.FadeOut(Color.black, () =>
		{
			LoadingScreen.ShowScreen(SceneLoader.LoadGamePlayScene); // Reload this scene
		}, 0.45f, false);
	}
	
	public void SaveCurrentZoneProgress()
	{
		Debug.Log("Save current zone progress");
		if (MissionController.currentMission == null)
		{
			Debug.LogError("Current Mission is empty. Cannot save progress");
			return;
		}

		var state = new PlayerGlobalState();
		state.currentGlobalEffects = PlayerManager.instancePlayer.GetEffectManager().GetGlobalEffects();
		MissionController.currentMission.zoneList.globalState = state;
		
		PlayerInventoryManager.SetCurrentPlayerInventoryToUserProfile();
		PlayerProfileController.SetCurrentUserResourcesToUserProfile();
		PlayerInventoryManager.SaveCurrentStateStorageToUserProfile();
		PlayerInventoryManager.SaveCurrentQuestStorageToUserProfile();

		// Stores a snapshot of the current zone so it can be restored later, unlike LoadNextZone
		// which clears it.
		var zoneSaveData = ZoneSaveHelper.GetSaveData();
		MissionController.currentMission.zoneSaveData = zoneSaveData;
		
		GameAchievemntsController.SaveData();
		
		DebugHelper.Cyan("Saving game with current zone progress");
		Game.SaveGame();
	}

	public void SaveInventoryAndStorage()
	{
		Debug.Log("Save inventory and storage");
		if (MissionController.currentMission == null)
		{
			Debug.LogError("Current Mission is empty. Cannot save inventory and storage");
			return;
		}

		var state = new PlayerGlobalState();
		state.currentGlobalEffects = PlayerManager.instancePlayer.GetEffectManager().GetGlobalEffects();
		// Unlike SaveCurrentZoneProgress, zoneSaveData is left untouched here.
		MissionController.currentMission.zoneList.globalState = state;
		
		PlayerInventoryManager.SetCurrentPlayerInventoryToUserProfile();
		PlayerProfileController.SetCurrentUserResourcesToUserProfile();
		PlayerInventoryManager.SaveCurrentStateStorageToUserProfile();
		PlayerInventoryManager.SaveCurrentQuestStorageToUserProfile();

		DebugHelper.Cyan("Saving game with new inventory and storage content");
		Game.SaveGame();
	}

	private void OnPlayerDisabled()
	{
		PlayerManager.instancePlayer.OnDie -= PlayerDie;
		PlayerManager.instancePlayer.OnResurrect -= PlayerResurrect;
	}

	private void OnPlayerChanged()
	{
		PlayerManager.instancePlayer.OnDie += PlayerDie;
		PlayerManager.instancePlayer.OnResurrect += PlayerResurrect;
	}
}
