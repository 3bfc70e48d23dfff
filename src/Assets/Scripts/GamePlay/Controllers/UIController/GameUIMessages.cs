/*
 * Relays UI text requests from gameplay code to whichever UI subscribed to the matching action;
 * with no subscriber a request does nothing.
 */
using System;
using UnityEngine;

public static class GameUIMessages
{
	public static Action<string, Color> OnDisplayText;
	/// <summary>
	/// Carries a text id rather than a string.
	/// </summary>
	public static Action<int, Color> OnDisplayTextInQueue;
	public static Action<string, Vector3, Camera> OnDisplayBubbleText;
	public static Action<string, Color, Transform> OnDisplayUnitText;
	public static Action<string, Color, Vector3, Camera> OnDisplayVFXText;

	public static void DisplayText(string text, Color color)
	{
		OnDisplayText?.Invoke(text, color);
	}

	public static void TryDisplayTextInQueue(int textId, Color color)
	{
		OnDisplayTextInQueue?.Invoke(textId, color);
	}

	public static void DisplayBubbleText(string text, Vector3 position, Camera cam = null)
	{
		// World-positioned text needs a camera, so Camera.main is used when none is given.
		if (cam == null) cam = Camera.main;

		OnDisplayBubbleText?.Invoke(text, position, cam);
	}

	public static void DisplayUnitText(string text, Color color, Transform anchor)
	{
		OnDisplayUnitText?.Invoke(text, color, anchor);
	}

	public static void DisplayVFXText(string text, Color color, Vector3 position, Camera cam = null)
	{
		if (cam == null) cam = Camera.main;
		OnDisplayVFXText?.Invoke(text, color, position, cam);
	}
}
