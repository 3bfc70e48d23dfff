/*
 * Clicks the attached Button whenever the interface action for description.key is pressed,
 * resolving that action again on each enable.
 */
using InControl;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIDescriptionInputButton : MonoBehaviour
{
	public DesciptionKey description;

	private Button button;

	private PlayerAction action;

	private void OnEnable()
	{
		if (button == null)
		{
			button = base.gameObject.GetComponent<Button>();
		}
		action = GlobalInputManager.InterfaceActions.GetPlayerActionOfType(description.key);
	}

	private void Update()
	{
		// Checked every frame; a null action means no shortcut is active.
		if (action != null && action.WasPressed)
		{
			button.onClick.Invoke();
		}
	}
}
