/*
 * Runs the death screen. Init binds restart to the Back key, and it adds a ship option on Action2
 * with its key prompt only when the zone allows both leaving to the ship from pause and returning
 * to base. OnShow fills the hero line, death cause, portrait and zone name, switches to the UI
 * cursor and hides the restart button in multiplayer. Exit paths reset time scale, fade sound and
 * screen, then hand off to the gameplay state manager. Restart either reloads the scene locally or
 * reconnects to the multiplayer room.
 */
using System.Collections.Generic;
using Localization;
using Sounds;
using UnityEngine;
using UnityEngine.Accessibility;
using UnityEngine.UI;



public class UIDieScreen : UIScreenTemplate
{
	public UIText heroNameview;

	public UIText causeDieView;

	public UIText zoneName;

	public Image heroPortret;

	public GameObject saveRoomButton;

	public GameObject restartButton;

	public UIScreenDescriptionInpuKey restartDescription;

	public UIScreenDescriptionInpuKey goShipDescription;

	public List<CharacterPortret> heroPortrets = new List<CharacterPortret>();

	private float diffStep;

	private UIScreenInputAction restartAction;

	private UIScreenInputAction shipAction;

	private void Awake()
	{
	}

	public override void Init()
	{
		base.Init();
		isControlInput = true;
		// Prompts and actions use the same zone check, so a shown ship prompt always has a
		// matching action.
		List<UIScreenDescriptionInpuKey> list = new List<UIScreenDescriptionInpuKey>();
		list.Add(restartDescription);
		if (ZoneManager.Instance.ZoneConfig.zoneConfig.allowLeaveToShipFromPause && ZoneManager.Instance.ZoneConfig.zoneConfig.allowToReturnToBase)
		{
			list.Add(goShipDescription);
		}
		InitDescriptionKey(list.ToArray());
		restartAction = new UIScreenInputAction(OnRestartButton, InterfaceActionKey.Back);
		shipAction = new UIScreenInputAction(ReturnToSaveRoom, InterfaceActionKey.Action2);
		List<UIScreenInputAction> list2 = new List<UIScreenInputAction>();
		list2.Add(restartAction);
		if (ZoneManager.Instance.ZoneConfig.zoneConfig.allowLeaveToShipFromPause && ZoneManager.Instance.ZoneConfig.zoneConfig.allowToReturnToBase)
		{
			list2.Add(shipAction);
		}
		InitInputActions(list2.ToArray());
	}

	protected override void OnShow(UIScreenArgs screenArgs = null)
	{
		// Random.Range excludes its upper bound, so this yields 10000 to 99999, padded to eight
		// digits: 42137 becomes 00042137.
		string textArg = Random.Range(10000, 100000).ToString("D8");
		CharacterType currentCharacter = PlayerProfileController.CurrentCharacter;
		bool textArg2 = currentCharacter == CharacterType.Witch || currentCharacter == CharacterType.Medium;
		string localizedCharacterType = LocalizationManager.GetLocalizedCharacterType(currentCharacter);
		string localizedCharacterName = LocalizationManager.GetLocalizedCharacterName(currentCharacter);
		// Witch and Medium get a different fourth format argument than the other characters.
		string text = LocalizationManager.GetText(textArg2 ? 1199 : 1198);
		string text2 = LocalizationManager.GetText(1193);
		heroNameview.text = string.Format(text2, textArg, localizedCharacterType, localizedCharacterName, text);
		DeathReasons reason = PlayerManager.instancePlayer.GetEffectManager().unitStatsManager.reasonDeath.reason;
		causeDieView.text = LocalizationManager.GetText(LocalizationInterfaceText.GetDeathReasonTextId(reason));
		// A character missing from heroPortrets leaves the portrait sprite null.
		heroPortret.sprite = heroPortrets.Find((CharacterPortret x) => x.character == currentCharacter)?.portret;
		zoneName.text = LocalizationManager.GetText(ZoneManager.Instance.ZoneConfig.idLocName);
		EnableInput();
		GlobalInputManager.SetActiveCursor(CursorType.UI);
		FillStats();
		if (!ZoneManager.IsMultiplayer)
		{
			restartButton.SetActive(true);
		}
		else
		{
			restartButton.SetActive(false);
		}
	}

	public void ReturnToSaveRoom()
	{
		// Time scale goes back to 1 before the 0.45 second sound and screen fade, and the state
		// change runs in the fade's callback.
		Time.timeScale = 1f;
		TypeMixerContainer.Instance.FadeOutVolume(0.45f);
		UIFade.Instance.FadeOut(Color.black, delegate
		{
			GamePlayStateManager.Inst.ReturnToSaveRoom();
		}, 0.45f);
	}

	public void OnExitButton()
	{
		Time.timeScale = 1f;
		TypeMixerContainer.Instance.FadeOutVolume(0.45f);
		UIFade.Instance.FadeOut(Color.black, delegate
		{
			GamePlayStateManager.Inst.Exit();
		}, 0.45f);
	}

	public void OnMainMenuButton()
	{
		Time.timeScale = 1f;
		TypeMixerContainer.Instance.FadeOutVolume(0.45f);
		UIFade.Instance.FadeOut(Color.black, delegate
		{
			GamePlayStateManager.Inst.ReturnMainMenu();
		}, 0.45f);
	}

	public void OnRestartButton()
	{
		if (ZoneManager.IsMultiplayer)
		{
			RespawnInMultiplayerGame();
			return;
		}
		// In single player, screens are hidden first. With an active mission, the saved profile is
		// reloaded inside a loading screen before the scene loads; otherwise the gameplay scene is
		// loaded directly.
		UIScreenManager.Instance.HideAll();
		if (MissionController.currentMission != null)
		{
			LoadUserProfileAndReloadGameplay();
		}
		else
		{
			SceneLoader.LoadGamePlayScene();
		}
	}

	public void OnReconnectButton()
	{
		RespawnInMultiplayerGame();
	}

	public void OnMultiplayerMenuButton()
	{
		PUN2Controller.Instance.LeaveGameToMenu();
	}

	private void FillStats()
	{
	}

	private void LoadUserProfileAndReloadGameplay()
	{
		Time.timeScale = 1f;
		LoadingScreen.ShowScreen(delegate
		{
			// The saved profile replaces the current one before the gameplay scene loads.
			PlayerProfileController.SetUserProfile(SaveSystem.LoadUserCurrentProfile());
			SceneLoader.LoadGamePlayScene();
			Time.timeScale = 1f;
		});
	}

	private void RespawnInMultiplayerGame()
	{
		// The profile is restored from save before reconnecting; if the reconnect reports false,
		// nothing further happens.
		PlayerProfileController.SetUserProfile(SaveSystem.LoadUserCurrentProfile());
		PUN2Controller.Instance.ReconnectToPreviousGame(delegate(bool result)
		{
			if (result)
			{
				PUN2Controller.Instance.DisableCustomPUN2Events();
				Time.timeScale = 1f;
				LoadingScreen.ShowScreen(delegate
				{
					SceneLoader.LoadGamePlayScene();
					Time.timeScale = 1f;
				});
			}
		});
	}

	/// <summary>
	/// Pairs a character with the portrait sprite that OnShow looks up.
	/// </summary>
	[System.Serializable]
	public class CharacterPortret
	{
		public CharacterType character;

		public Sprite portret;
	}
}
