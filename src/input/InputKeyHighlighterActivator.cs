using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Key hint over an interactive object (chest, altar, NPC, pickable): shown while the player can use the object,
/// with the name of the key bound to the action (Use by default) on the device in use. While any hint is shown the
/// battle screen's InputKeyHighlighter lights up the same key.
/// </summary>
public class InputKeyHighlighterActivator : MonoBehaviour
{
	[Tooltip("Object of the hint (the own object if empty)")]
	[SerializeField] private GameObject view;
	[SerializeField] private TMP_Text keyName;
	[SerializeField] private InputActionType action = InputActionType.Use;

	private static readonly List<InputKeyHighlighterActivator> shownHints = new List<InputKeyHighlighterActivator>();

	public bool isShown { get; private set; }

	/// <summary> The hint shown last that is still shown, or null </summary>
	public static InputKeyHighlighterActivator CurrentShown
	{
		get
		{
			shownHints.RemoveAll(hint => hint == null || !hint.isShown);
			return shownHints.Count > 0 ? shownHints[shownHints.Count - 1] : null;
		}
	}

	public void SetActive(bool isShow)
	{
		isShown = isShow;
		shownHints.Remove(this);
		if (isShow)
		{
			shownHints.Add(this);
			UpdateKeyName();
			GlobalInputManager.OnChangeInputDevice -= OnChangeDevice;
			GlobalInputManager.OnChangeInputDevice += OnChangeDevice;
		}
		else
		{
			GlobalInputManager.OnChangeInputDevice -= OnChangeDevice;
		}
		(view != null ? view : gameObject).SetActive(isShow);
	}

	public string GetKeyName()
	{
		if (GlobalInputManager.PlayerActions == null)
		{
			return string.Empty;
		}
		return InputActionKeyName.GetKeyName(GlobalInputManager.currentInputDeviceType, action);
	}

	private void UpdateKeyName()
	{
		if (keyName != null)
		{
			keyName.SetText(GetKeyName());
		}
	}

	private void OnChangeDevice(InputDeviceType device)
	{
		UpdateKeyName();
	}

	private void OnDestroy()
	{
		shownHints.Remove(this);
		GlobalInputManager.OnChangeInputDevice -= OnChangeDevice;
	}
}
