/*
 * Shows one rebindable input action as a row. Init stores the action and its options window,
 * UpdateViewKey labels the row with the first keyboard or mouse binding, and a click hands the row
 * back to the window for rebinding.
 */
using UnityEngine;
using TMPro;

using InControl;

public class OptionInputItem : MonoBehaviour
{
	public UIText nameAction;
	public UIText nameKey;

	private PlayerAction action;
	private UIInputOptionWindow inputOptions;

	private const string emptyKey = "Empty";

	public PlayerAction getAction { get { return action; } }

	public bool isUnbinding {get;private set;}

	public void Init(UIInputOptionWindow inputOptions, PlayerAction action)
	{
		this.action = action;
		this.inputOptions = inputOptions;

		UpdateViewKey();
	}

	public void OnKlick()
	{
		inputOptions.OnRebindItem(this);
	}

	public void UpdateViewKey()
	{
		string keyText = emptyKey;
		foreach (var binding in action.Bindings)
		{
			if (binding.BindingSourceType == BindingSourceType.KeyBindingSource 
			|| binding.BindingSourceType == BindingSourceType.MouseBindingSource)
			{
				keyText = binding.Name;
				break;
			}
		}

		// With no keyboard or mouse binding the label stays Empty, the row is flagged and its name
		// turns red.
		isUnbinding = keyText == emptyKey;
		nameAction.color = keyText == emptyKey ? Color.red :nameAction.color;

		keyText = "[ "+ keyText +" ]";
		var actionName = Localization.LocalizationManager.GetText(Localization.LocalizationInterfaceText.GetLocIdActionInputName(action.Name, keyText));

		nameKey.SetText(keyText);
		nameAction.SetText(actionName);
	}

}
