/*
 * Turns an input action into a short label for display, choosing by whether the device is an
 * XJoystick or any other type. Each public overload resolves a PlayerAction: it is passed in
 * directly, looked up through GlobalInputManager by description type, or found by the name of an
 * InputActionType. The action then goes to one of two private lookups. Both compare the action's
 * bindings against the label table built in the static constructor, and fall back to the binding's
 * own name when no entry matches.
 */
using System.Collections.Generic;
using InControl;

public static class InputActionKeyName
{
	/// <summary>
	/// Pairs a binding with its label; lookups match with BindingSource.Equals, so the label serves
	/// any binding equal to the stored one.
	/// </summary>
	private struct KeyName
	{
		public BindingSource bindingSource;

		public string Name;

		public KeyName(BindingSource bindingSource, string Name)
		{
			this.bindingSource = bindingSource;
			this.Name = Name;
		}
	}

	/// <summary>
	/// Scanned in insertion order, and the first equal binding wins, so several stick directions
	/// can share a label such as "LS".
	/// </summary>
	private static List<KeyName> keys;

	/// <summary>
	/// XJoystick goes to the device-binding lookup; every other device type goes to the keyboard
	/// lookup.
	/// </summary>
	public static string GetKeyName(InputDeviceType type, PlayerAction action)
	{
		if (action == null)
		{
			return "Null";
		}
		switch (type)
		{
		case InputDeviceType.XJoystick:
			return GetXJoystickKeyName(action);
		default:
			return GetKeyboardKeyName(action);
		}
	}

	/// <summary>
	/// A missing action still comes back as "Null", because both private lookups check for it.
	/// </summary>
	public static string GetKeyName(InputDeviceType deviceType, ActionDescriptionInputType type)
	{
		switch (deviceType)
		{
		case InputDeviceType.XJoystick:
			return GetXJoystickKeyName(GlobalInputManager.GetPlayerActionOfType(type));
		default:
			return GetKeyboardKeyName(GlobalInputManager.GetPlayerActionOfType(type));
		}
	}

	/// <summary>
	/// GetPlayerAction maps the enum to an action through its member name.
	/// </summary>
	public static string GetKeyName(InputDeviceType deviceType, InputActionType type)
	{
		switch (deviceType)
		{
		case InputDeviceType.XJoystick:
			return GetXJoystickKeyName(GetPlayerAction(type));
		default:
			return GetKeyboardKeyName(GetPlayerAction(type));
		}
	}

	/// <summary>
	/// Only the first binding decides the result: its table label if one matches, otherwise its own
	/// Name. With no bindings the answer is "None". For example, an action bound to Space and then
	/// Return yields "SP".
	/// </summary>
	private static string GetKeyboardKeyName(PlayerAction action)
	{
		if (action == null)
		{
			return "Null";
		}
		foreach (BindingSource binding in action.Bindings)
		{
			foreach (KeyName key in keys)
			{
				if (binding.Equals(key.bindingSource))
				{
					return key.Name;
				}
			}
			return binding.Name;
		}
		return "None";
	}

	/// <summary>
	/// Bindings that are not DeviceBindingSource are skipped, so keyboard or mouse bindings are
	/// passed over. The first device binding decides the label, and "None" comes back if the action
	/// has none.
	/// </summary>
	private static string GetXJoystickKeyName(PlayerAction action)
	{
		if (action == null)
		{
			return "Null";
		}
		foreach (BindingSource binding in action.Bindings)
		{
			if (binding is DeviceBindingSource)
			{
				foreach (KeyName key in keys)
				{
					if (binding.Equals(key.bindingSource))
					{
						return key.Name;
					}
				}
				return binding.Name;
			}
		}
		return "None";
	}

	/// <summary>
	/// Fills the table once, before any member is used, with controller buttons, stick directions,
	/// arrow keys, the right mouse button, Space, Return and Escape.
	/// </summary>
	static InputActionKeyName()
	{
		keys = new List<KeyName>(50);
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.Action1), "A"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.Action2), "B"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.Action3), "X"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.Action4), "Y"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.DPadUp), "D - Up"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.DPadRight), "D-Right"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.DPadDown), "D-Down"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.LeftBumper), "LB"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.LeftTrigger), "LT"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.RightBumper), "RB"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.RightTrigger), "RT"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.RightStickButton), "RS"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.LeftStickUp), "LS"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.LeftStickRight), "LS"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.LeftStickDown), "LS"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.LeftStickLeft), "LS"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.RightStickUp), "RS"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.RightStickRight), "RS"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.RightStickDown), "RS"));
		keys.Add(new KeyName(new DeviceBindingSource(InputControlType.RightStickLeft), "RS"));
		keys.Add(new KeyName(new KeyBindingSource(Key.UpArrow), '↑'.ToString()));
		keys.Add(new KeyName(new KeyBindingSource(Key.RightArrow), '→'.ToString()));
		keys.Add(new KeyName(new KeyBindingSource(Key.DownArrow), '↓'.ToString()));
		keys.Add(new KeyName(new KeyBindingSource(Key.LeftArrow), '←'.ToString()));
		keys.Add(new KeyName(new MouseBindingSource(Mouse.RightButton), "RMB"));
		keys.Add(new KeyName(new KeyBindingSource(Key.Space), "SP"));
		keys.Add(new KeyName(new KeyBindingSource(Key.Return), "Enter"));
		keys.Add(new KeyName(new KeyBindingSource(Key.Escape), "Esc"));
	}

	/// <summary>
	/// The enum member name must match the action's name exactly for the lookup to find it.
	/// </summary>
	private static PlayerAction GetPlayerAction(InputActionType type)
	{
		return GlobalInputManager.PlayerActions.GetPlayerActionByName(type.ToString());
	}
}
