using UnityEngine;

/// <summary>
/// Key of the battle screen that lights up while an interactive object's key hint is shown
/// (InputKeyHighlighterActivator), with the name of that key.
/// </summary>
public class InputKeyHighlighter : MonoBehaviour
{
	public GameObject highlight;
	public UIText keyName;

	private InputKeyHighlighterActivator shownHint;
	private string shownKeyName = string.Empty;

	private void Update()
	{
		var hint = InputKeyHighlighterActivator.CurrentShown;
		var name = hint != null ? hint.GetKeyName() : string.Empty;
		// The widgets are updated only when the hint or its key name changes, not every frame.
		if (ReferenceEquals(hint, shownHint) && name == shownKeyName)
		{
			return;
		}
		shownHint = hint;
		shownKeyName = name;

		if (highlight != null)
		{
			// The highlight is shown only while some hint is shown.
			highlight.SetActive(hint != null);
		}
		if (keyName != null)
		{
			keyName.SetText(name);
		}
	}
}
