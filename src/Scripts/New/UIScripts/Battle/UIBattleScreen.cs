/*
 * Battle HUD screen. Showing it enables its sub-panels, binds the player's health, armor and
 * energy stats to their flasks, routes gameplay hotkeys to other screens, unpauses the game, and
 * starts a real-time watchdog on the time scale. Hiding reverses the bindings and stops the
 * watchdog. Awake sets the static inst and listens for the player being disabled or changed. A
 * player change reruns Init and, if the screen is visible, binds the HUD to the new player.
 */
using System.Collections;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIBattleScreen : UIScreenTemplate
{
	public static UIBattleScreen inst;

	public UIEquip equipPanel;
	public UIQuestsPanel questsPanel;
	public UIEffectsPanel effectsPanel;
	public MicroMap microMap;

	public StatFlaskManager healthFlask;
	public StatFlaskManager armorFlask;
	public StatFlaskManager vitalityFlask;
	public UIAmmoCounter regularAmmoCounter;
	public UIWeaponView weaponView;
	public UIBossHealth bossHealth;
	public UIMindView mindView;
	public InputKeyHighlighter inputKeyHighlighter;
	public UIBattleQuestMarkers questMarkers;
	public UIMoneyAndInvestigate moneyAndInvestigate;

	public bool isShow;
	/// <summary>
	/// Shown only as a declaration here; nothing in this class reads or writes it.
	/// </summary>
	public static bool isSkipActivatedInput;
	Coroutine watchdogCoroutine;

	protected override void OnShow(UIScreenArgs screenArgs = null)
	{
		equipPanel.StartShow();
		microMap.ShowHide(true);
		bossHealth.ActiveScreen();
		effectsPanel.canvas.enabled = true;
		SubscribeComponents();
		// Touch controls are toggled here only when the active UI element is "Battle"; otherwise
		// they are left as they were.
		if (GameplayUIManager.Inst.currentActiveelement == "Battle")
		{
			if (GlobalInputManager.currentInputDeviceType == InputDeviceType.Touch)
			{
				InControl.TouchManager.Instance.controlsEnabled = true;
			}
			else
			{
				InControl.TouchManager.Instance.controlsEnabled = false;
			}
		}

		GamePlayStateManager.Inst.SetPause(false);
		// WaitActiveInput enables input before its single yield, so input is on as soon as the
		// coroutine starts.
		StartCoroutine(WaitActiveInput());
		GlobalInputManager.SetActiveCursor(CursorType.Aim);
		EventSystem.current.SetSelectedGameObject(null);
		isShow = true;

		onShow?.Invoke();

		// Started after isShow is set, because each watchdog pass checks isShow to decide whether
		// to continue.
		StartTimeWatchdog();
	}

	IEnumerator WaitActiveInput()
	{
		GamePlayStateManager.Inst.EnableInput();
		yield return null;
	}

	public override void Init()
	{
		base.Init();
		// The effects panel receives SetOxygenPanelActive as its callback.
		effectsPanel.Init(SetOxygenPanelActive);
		questsPanel.Init();
		regularAmmoCounter.Initialize();
		OnWeaponChangedActions();
		SetColors();
	}

	void SetOxygenPanelActive(bool active)
	{
	}

	protected override void OnHide(bool isHideView = true)
	{
		microMap.ShowHide(false);
		bossHealth.DisableScreen();
		UnsubscribeComponents();
		// Unlike OnShow, hiding always disables touch controls, whatever the active element is.
		InControl.TouchManager.Instance.controlsEnabled = false;
		mindView.OnHide();
		isShow = false;

		StopTimeWatchdog();
	}

	void Awake()
	{
		inst = this;
		// When the player is disabled, the handlers come off that player's stat objects.
		PlayerManager.OnPlayerDisabled += UnsubscribeComponents;
		PlayerManager.OnPlayerChanged += OnPlayerChangedActions;
	}

	void OnDestroy()
	{
		UnsubscribeComponents();

		PlayerManager.OnPlayerDisabled -= UnsubscribeComponents;
		PlayerManager.OnPlayerChanged -= OnPlayerChangedActions;
	}

	void SubscribeComponents()
	{
		PlayerStatsManager statsManager = PlayerManager.instancePlayer.playerStatsManager;

		// Every subscription added here has a matching removal in UnsubscribeComponents, so the
		// two lists must change together.
		statsManager.health.OnChange += healthFlask.ChangeCurrentAmount;
		statsManager.healthLimit.OnChange += healthFlask.ChangeMaxAmount;

		statsManager.armor.OnChange += armorFlask.ChangeCurrentAmount;
		statsManager.armorLimit.OnChange += armorFlask.ChangeMaxAmount;

		statsManager.energy.OnChange += vitalityFlask.ChangeCurrentAmount;
		statsManager.energyLimit.OnChange += vitalityFlask.ChangeMaxAmount;

		// Each limit is pushed before its current value, so the flask's fill ratio is computed
		// against the new maximum.
		healthFlask.ChangeMaxAmount(statsManager.healthLimit.Value);
		healthFlask.ChangeCurrentAmount(statsManager.health.Value);

		armorFlask.ChangeMaxAmount(statsManager.armorLimit.Value);
		armorFlask.ChangeCurrentAmount(statsManager.armor.Value);

		vitalityFlask.ChangeMaxAmount(statsManager.energyLimit.Value);
		vitalityFlask.ChangeCurrentAmount(statsManager.energy.Value);

		OnWeaponChangedActions();
		moneyAndInvestigate.Init();

		GamePlayInputHandler.Inst.OnInventoryUse += OpenInventory;
		GamePlayInputHandler.Inst.OnQuestsUse += OpenQuests;
		GamePlayInputHandler.Inst.OnMapUse += OpenMap;
		GamePlayInputHandler.Inst.OnWorldMapUse += OpenWorldMap;
		GamePlayInputHandler.Inst.OnEscape += OpenPause;
		GamePlayInputHandler.Inst.OnHelp += OpenHelp;
		PlayerManager.instancePlayer.OnWeaponChange += OnWeaponChangedActions;
	}

	void UnsubscribeComponents()
	{
		PlayerStatsManager statsManager = PlayerManager.instancePlayer.playerStatsManager;

		statsManager.health.OnChange -= healthFlask.ChangeCurrentAmount;
		statsManager.healthLimit.OnChange -= healthFlask.ChangeMaxAmount;

		statsManager.armor.OnChange -= armorFlask.ChangeCurrentAmount;
		statsManager.armorLimit.OnChange -= armorFlask.ChangeMaxAmount;

		statsManager.energy.OnChange -= vitalityFlask.ChangeCurrentAmount;
		statsManager.energyLimit.OnChange -= vitalityFlask.ChangeMaxAmount;

		GamePlayInputHandler.Inst.OnInventoryUse -= OpenInventory;
		GamePlayInputHandler.Inst.OnQuestsUse -= OpenQuests;
		GamePlayInputHandler.Inst.OnMapUse -= OpenMap;
		GamePlayInputHandler.Inst.OnWorldMapUse -= OpenWorldMap;
		GamePlayInputHandler.Inst.OnEscape -= OpenPause;
		GamePlayInputHandler.Inst.OnHelp -= OpenHelp;
		PlayerManager.instancePlayer.OnWeaponChange -= OnWeaponChangedActions;
	}

	void OpenQuests()
	{
		GameplayUIManager.Inst.Show(UIScreenName.Quests, null);
		effectsPanel.canvas.enabled = false;
	}

	void OpenWorldMap()
	{
		// The world map opens only after the hub event "ExploreOffice_checkMap" is completed or
		// the debug flag is set. Otherwise the world map's hotkey flag is cleared and nothing
		// opens.
		if (!(PlayerProfileController.IsEventCompleted("Hub quests", "ExploreOffice_checkMap") || Config.debug.OpenWorldMap))
		{
			(UIScreenManager.Instance.GetScreen(UIScreenName.WorldMap) as UIWorldMap).isMapHotkeyPressedBeforeShowingScreen = false;
			return;
		}
		var mission = PlayerProfileController.Profile.mission;
		var zones = mission?.zoneList;

		// It also refuses when there is no mission, or when the current zone forbids leaving
		// through the menu and the player is outside a safe zone.
		if (mission == null || (!zones.CurrentZoneAllowMenuLeave && !zones.IsInSafeZone))
		{
			(UIScreenManager.Instance.GetScreen(UIScreenName.WorldMap) as UIWorldMap).isMapHotkeyPressedBeforeShowingScreen = false;
			return;
		}

		GameplayUIManager.Inst.Show(UIScreenName.WorldMap, null);
		effectsPanel.canvas.enabled = false;
	}

	public void OpenInventory()
	{
		GameplayUIManager.Inst.Show(UIScreenName.Inventory, null);
		effectsPanel.canvas.enabled = false;
	}

	public void OpenMap()
	{
		GameplayUIManager.Inst.Show(UIScreenName.Map, null);
	}

	public void OpenPause()
	{
		GameplayUIManager.Inst.Show(UIScreenName.Pause, null);
	}

	void OpenHelp()
	{
		GameplayUIManager.Inst.ShowUIElement("Help");
	}

	/// <summary>
	/// Starts with an empty handler, so invoking it never hits a null delegate.
	/// </summary>
	public event System.Action onShow = () => { };

	void SetDistanceWeaponToCursor(RangedWeapon rw)
	{
		float distance;
		// The cursor range is the primary attack's ShotRange. It falls back to 3 when there is no
		// ranged weapon, no parameters, or no primary attack.
		if (rw != null && rw.parameters != null && rw.parameters.HasAttack(AttackType.Primary))
		{
			distance = rw.parameters.PrimaryAttack.ShotRange;
		}
		else
		{
			distance = 3;
		}
		UICursorView.Instance.SetWeaponDistance(distance);
	}

	void OnWeaponChangedActions()
	{
		RangedWeapon rw = PlayerManager.instancePlayer.rangedWeapon;
		SetDistanceWeaponToCursor(rw);
		weaponView.SetNewIco(rw);
		regularAmmoCounter.SetNewAmmo();
	}

	void OnPlayerChangedActions()
	{
		Init();
		if (isShow)
		{
			SubscribeComponents();
		}
	}

	void SetColors()
	{
	}

	/// <summary>
	/// Any previous chain is stopped first, so only one watchdog runs at a time.
	/// </summary>
	void StartTimeWatchdog()
	{
		if (watchdogCoroutine != null)
		{
			StopCoroutine(watchdogCoroutine);
		}
		watchdogCoroutine = StartCoroutine(TimeWatchdog());
	}

	void StopTimeWatchdog()
	{
		if (watchdogCoroutine != null)
		{
			StopCoroutine(watchdogCoroutine);
		}
	}

	/// <summary>
	/// Each pass waits 3 real-time seconds, checks the time scale, then starts a fresh pass and
	/// stores it so StopTimeWatchdog can stop the latest one. The chain ends once isShow is false.
	/// </summary>
	IEnumerator TimeWatchdog()
	{
		if (isShow)
		{
			yield return new WaitForSecondsRealtime(3f);
			WatchTimescale();
			watchdogCoroutine = StartCoroutine(TimeWatchdog());
		}
		else
		{
			StopTimeWatchdog();
		}
	}

	void WatchTimescale()
	{
		// Any time scale below 1 triggers a reset, including slow motion such as 0.5, not only 0.
		if (Time.timeScale < 1f)
		{
			Debug.LogError("Timescale 0 detected during battlesceen");
			ResetTimescale();
		}
	}

	public void ResetTimescale()
	{
		Debug.LogWarning("Resetting timescale to 1");
		GamePlayStateManager.Inst.SetPause(false);
		GamePlayStateManager.Inst.EnableInput();
		GlobalInputManager.SetActiveCursor(CursorType.Aim);
	}
}
