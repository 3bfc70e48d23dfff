using System;
using UnityEngine;

/// <summary>
/// A key hint of the description panel: the action whose bound key is shown, the keyboard key shown when the
/// action has none, and the localisation id of the hint's text (0 = the key only).
/// </summary>
[Serializable]
public class DesciptionKey
{
	public ActionDescriptionInputType key;
	public KeyCode keyCode;
	public int textId;

	public DesciptionKey(ActionDescriptionInputType key, KeyCode keyCode, int textId)
	{
		this.key = key;
		this.keyCode = keyCode;
		this.textId = textId;
	}
}
