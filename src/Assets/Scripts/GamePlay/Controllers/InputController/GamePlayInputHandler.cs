/*
 * Reads the player's actions each frame and raises events for movement, minimap, menus, escape and
 * help. Movement and minimap input go out whenever user input is not disabled; the menu, escape
 * and help hotkeys are checked only while GamePlayStateManager reports input as not disabled.
 * Listeners subscribe to the public actions, and any action without subscribers is skipped.
 */
using InControl;
using UnityEngine;

public class GamePlayInputHandler : MonoBehaviour
{
	public static GamePlayInputHandler Inst;

	private PlayerActionKey keyInput;
	// Ивенты. 
	public System.Action<UnitStateInput> OnUnitInput;
	public System.Action<MiniMapInput> OnMapInput;
	public System.Action OnInventoryUse;
	public System.Action OnQuestsUse;
	public System.Action OnWorldMapUse;
	public System.Action OnMapUse;
	public System.Action OnEscape;
	public System.Action OnHelp;

	private GamePlayStateManager gamePlayStateManager;

	private void Awake()
	{
		Inst = this;
	}

	private void Update()
	{
		// The action set may not exist yet when this component starts, so it is cached on the
		// first frame it appears.
		if (keyInput == null && GlobalInputManager.PlayerActions != null)
		{
			keyInput = GlobalInputManager.PlayerActions;
		}

		if (keyInput == null) return;
		if (GlobalInputManager.isDisabledAllUserInput) return;

		SendUnitInput();
		SendMiniMapInput();

		// Unit and minimap input are sent before this check, so they keep flowing while the
		// hotkeys are blocked.
		if (GamePlayStateManager.Inst.getInputState == InputCharacterState.Disable) return;
		
		CheckInventory();
		CheckQuests();
		CheckWorldMap();
		CheckMap();

		CheckEscape();
		CheckHelp();
	}

	private void SendUnitInput()
	{
		if (GamePlayStateManager.Inst.getInputState == InputCharacterState.Enable)
		{
			if (OnUnitInput != null && keyInput != null)
			{
				OnUnitInput(UnitStateInput.GetStateInput(keyInput));
			}
		}
		else if (OnUnitInput != null)
		{
			// When input is disabled, subscribers get a default-constructed input each frame
			// instead of the key state.
			OnUnitInput(new UnitStateInput());
		}
	}

	private void SendMiniMapInput()
	{
		// Minimap input goes out only while the minimap is shown.
		if (!MiniMap.Instance.IsShowing) return;
		if (OnMapInput == null) return;

		OnMapInput(new MiniMapInput(keyInput));
	}

	private void CheckInventory()
	{
		if (keyInput.inventory.WasPressed && OnInventoryUse != null)
		{
			OnInventoryUse();
		}
	}

	private void CheckQuests()
	{
		if (keyInput.quests.WasPressed && OnQuestsUse != null)
		{
			OnQuestsUse();
		}
	}

	private void CheckMap()
	{
		// Pressing help together with map does not open the map, because CheckHelp treats that
		// pair as help on XJoystick; this exclusion applies on every device.
		if (keyInput.map.WasPressed && OnMapUse != null && !keyInput.help.WasPressed)
		{
			OnMapUse();
		}
	}

	private void CheckWorldMap()
	{
		if (keyInput.worldMap.WasPressed && OnWorldMapUse != null)
		{
			if (UIScreenManager.Instance != null)
			{
				// The flag is set on the screen before the event fires so the screen can tell it
				// was opened by the hotkey.
				var screen = UIScreenManager.Instance.GetScreen(UIScreenName.WorldMap) as UIWorldMap;
				if (screen)
				{
					screen.isMapHotkeyPressedBeforeShowingScreen = true;
				}
			}
			OnWorldMapUse();
		}
	}

	private void CheckEscape()
	{
		if (keyInput.escape.WasPressed && OnEscape != null)
		{
			OnEscape();
		}
	}

	private void CheckHelp()
	{
		if (OnHelp == null) return;

		// On XJoystick help needs map pressed in the same frame; on Keyboard help alone is enough,
		// and other device types never raise it.
		if (keyInput.help.WasPressed && keyInput.map.WasPressed
			&& GlobalInputManager.currentInputDeviceType == InputDeviceType.XJoystick)
		{
			OnHelp();
			return;
		}

		if (keyInput.help.WasPressed && GlobalInputManager.currentInputDeviceType == InputDeviceType.Keyboard)
		{
			OnHelp();
			return;
		}
	}
}
