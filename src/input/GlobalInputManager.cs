using System;
using System.Collections.Generic;
using Control;
using InControl;
using UnityEngine;

/// <summary>
/// Input of the whole game. Holds the InControl action sets of the interface (InterfaceActions) and of the player
/// (PlayerActions), tells which device is in use (keyboard and mouse or a pad) and raises OnChangeInputDevice when it
/// changes, shows the cursor a screen asks for (system cursor for the UI, the battle screen's aim cursor), raises
/// OnRebindingSuccessful when an action's bindings change and rumbles the pad (Vibration).
/// Initialize (GameInitializer) makes the sets, gives the player actions the bindings kept in the global settings and
/// starts the object that updates everything once a frame, ahead of the scene's scripts and the event system: a key the
/// interface reads (E on a comics page) has acted before the event system submits with it.
/// </summary>
[DefaultExecutionOrder(-100)]
public class GlobalInputManager : MonoBehaviour
{
	public static InterfaceActionsKeys InterfaceActions { get; private set; }
	public static PlayerActionKey PlayerActions { get; private set; }

	public static InputDeviceType currentInputDeviceType { get; private set; } = InputDeviceType.Keyboard;
	public static CursorType activeCursor { get; private set; } = CursorType.UI;

	public static event Action<InputDeviceType> OnChangeInputDevice;
	public static event Action<PlayerAction> OnRebindingSuccessful;

	private static bool disabledAllUserInput;

	/// <summary> While true no action of either set reads input </summary>
	public static bool isDisabledAllUserInput
	{
		get { return disabledAllUserInput; }
		set
		{
			disabledAllUserInput = value;
			if (InterfaceActions != null) InterfaceActions.Enabled = !value;
			if (PlayerActions != null) PlayerActions.Enabled = !value;
		}
	}

	private static GlobalInputManager instance;
	private static VibrationHandler vibrationHandler;
	private static float currentVibration;
	private static InputDevice lastPadDevice;
	private static ulong lastPadInputTick;
	private static readonly Dictionary<PlayerAction, List<BindingSource>> knownBindings = new Dictionary<PlayerAction, List<BindingSource>>();

	public static void Initialize()
	{
		if (InterfaceActions == null)
		{
			InterfaceActions = new InterfaceActionsKeys();
		}
		if (PlayerActions == null)
		{
			PlayerActions = new PlayerActionKey();
		}
		isDisabledAllUserInput = disabledAllUserInput;

		LoadBindings();

		if (vibrationHandler == null)
		{
			vibrationHandler = new VibrationHandler(SetVibration);
		}

		if (InputManager.Devices.Count == 0)
		{
			currentInputDeviceType = InputDeviceType.Keyboard;
		}

		InputManager.OnActiveDeviceChanged -= OnActiveDeviceChanged;
		InputManager.OnActiveDeviceChanged += OnActiveDeviceChanged;
		InputManager.OnDeviceDetached -= OnDeviceDetached;
		InputManager.OnDeviceDetached += OnDeviceDetached;

		if (instance == null)
		{
			var go = new GameObject("GlobalInputManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<GlobalInputManager>();
		}

		ApplyCursor();
	}

	/// <summary> The player actions get the bindings saved in the global settings (the defaults when none are saved) </summary>
	private static void LoadBindings()
	{
		PlayerActions.Reset();
		var settings = GlobalSettingsController.settings;
		if (settings != null && !string.IsNullOrEmpty(settings.keyBindings))
		{
			PlayerActions.Load(settings.keyBindings);
		}

		knownBindings.Clear();
		foreach (var action in PlayerActions.Actions)
		{
			knownBindings[action] = new List<BindingSource>(action.Bindings);
		}
	}

	/// <summary> The action (interface or player) whose key a hint describes </summary>
	public static PlayerAction GetPlayerActionOfType(ActionDescriptionInputType type)
	{
		PlayerAction action = null;
		if (InterfaceActions != null)
		{
			action = InterfaceActions.GetPlayerActionOfType(type);
		}
		if (action == null && PlayerActions != null)
		{
			action = PlayerActions.GetPlayerActionOfType(type);
		}
		return action;
	}

	/// <summary> The keys pressed in this frame are used up: no action of either set reads them again in this frame,
	/// nor while they are held (a screen shown by a key is not closed by it, whatever the order in which the
	/// interface and the gameplay read their keys) </summary>
	public static void ConsumeInput()
	{
		ConsumePressed(InterfaceActions);
		ConsumePressed(PlayerActions);
	}

	private static void ConsumePressed(PlayerActionSet set)
	{
		if (set == null) return;
		foreach (var action in set.Actions)
		{
			if (action.WasPressed) action.ClearInputState();
		}
	}

	public static void SetActiveCursor(CursorType type)
	{
		activeCursor = type;
		ApplyCursor();
	}

	/// <summary> Rumbles the pad: the strongest of the running vibrations is felt until its time is over </summary>
	public static void Vibration(float intensity, float lifeTimeSc)
	{
		if (vibrationHandler == null)
		{
			vibrationHandler = new VibrationHandler(SetVibration);
		}
		vibrationHandler.Vibrate(intensity, lifeTimeSc);
	}

	private static void SetVibration(float intensity)
	{
		var device = InputManager.ActiveDevice;
		if (device == null || device == InputDevice.Null)
		{
			currentVibration = 0f;
			return;
		}
		if (Mathf.Approximately(intensity, currentVibration))
		{
			return;
		}
		currentVibration = intensity;
		if (intensity > 0f)
		{
			device.Vibrate(intensity);
		}
		else
		{
			device.StopVibration();
		}
	}

	/// <summary> With the keyboard: the system cursor over the UI, the aim cursor in battle. With a pad: none </summary>
	private static void ApplyCursor()
	{
		bool keyboard = currentInputDeviceType == InputDeviceType.Keyboard;
		Cursor.visible = keyboard && activeCursor == CursorType.UI;
		if (UICursorView.Instance != null)
		{
			UICursorView.Instance.SetActive(keyboard && activeCursor == CursorType.Aim);
		}
	}

	private static void SetInputDevice(InputDeviceType type)
	{
		if (currentInputDeviceType == type)
		{
			return;
		}
		currentInputDeviceType = type;
		ApplyCursor();
		OnChangeInputDevice?.Invoke(type);
	}

	private static void OnActiveDeviceChanged(InputDevice device)
	{
		if (device != null && device != InputDevice.Null)
		{
			lastPadDevice = device;
			lastPadInputTick = device.LastInputTick;
			SetInputDevice(InputDeviceType.XJoystick);
		}
	}

	private static void OnDeviceDetached(InputDevice device)
	{
		if (InputManager.Devices.Count == 0)
		{
			SetInputDevice(InputDeviceType.Keyboard);
		}
	}

	/// <summary> The device that gave input this frame becomes the current one </summary>
	private static void DetectInputDevice()
	{
		var device = InputManager.ActiveDevice;
		if (device != null && device != InputDevice.Null && device.IsAttached
			&& (device != lastPadDevice || device.LastInputTick != lastPadInputTick))
		{
			lastPadDevice = device;
			lastPadInputTick = device.LastInputTick;
			if (lastPadInputTick > 0)
			{
				SetInputDevice(InputDeviceType.XJoystick);
				return;
			}
		}

		if (Input.anyKeyDown || Input.GetAxisRaw("Mouse X") != 0f || Input.GetAxisRaw("Mouse Y") != 0f)
		{
			SetInputDevice(InputDeviceType.Keyboard);
		}
	}

	/// <summary> Raises OnRebindingSuccessful for each player action whose bindings changed (rebinding, reset, load) </summary>
	private static void CheckRebinding()
	{
		foreach (var action in PlayerActions.Actions)
		{
			if (!knownBindings.TryGetValue(action, out var known))
			{
				knownBindings[action] = new List<BindingSource>(action.Bindings);
				continue;
			}
			if (SameBindings(known, action.Bindings))
			{
				continue;
			}
			known.Clear();
			known.AddRange(action.Bindings);
			OnRebindingSuccessful?.Invoke(action);
		}
	}

	private static bool SameBindings(List<BindingSource> known, IReadOnlyList<BindingSource> bindings)
	{
		if (known.Count != bindings.Count)
		{
			return false;
		}
		for (int i = 0; i < known.Count; i++)
		{
			if (known[i] != bindings[i])
			{
				return false;
			}
		}
		return true;
	}

	private void Update()
	{
		if (instance != this)
		{
			return;
		}
		DetectInputDevice();
		InterfaceActions?.Update();
		PlayerActions?.Update();
		if (PlayerActions != null)
		{
			CheckRebinding();
		}
		vibrationHandler?.Update();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			SetVibration(0f);
		}
	}
}
