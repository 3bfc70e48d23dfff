/*
 * Relays Unity's frame, focus and quit callbacks to static events, so code that is not a
 * MonoBehaviour can subscribe, and raises onSecondPassed about once per scaled second. Update,
 * LateUpdate and quit handlers run through ProtectedInvokeAction, which drops any handler that
 * throws. SetActivePause switches Time.timeScale between 0 and 1.
 */
using System;
using UnityEngine;

public class GlobalTime : MonoBehaviour
{
	/// <summary>
	/// The empty default delegates keep these four events non-null, so they can be invoked without
	/// a null check.
	/// </summary>
	public static event Action onSecondPassed = delegate { };
	public static event Action onUpdate = delegate { };
	public static event Action onLateUpdate = delegate { };
	public static event Action OnQuitGame = delegate { };
	public static event Action<bool> OnSetActivePause;
	public static event Action<bool> onApplicationFocus;

	/// <summary>
	/// Holds only the fraction of the current second, not total elapsed time. It advances with
	/// scaled deltaTime, so it stops while paused.
	/// </summary>
	private static double currentTime;
	private static int lastTimeScaleSwitchFrame;
	private static bool lastTimeScaleState;

	public static float GetCurrentTime()
	{
		return (float)currentTime;
	}
	
	public static void SetActivePause(bool isActive)
	{
		int frameNumber = Time.frameCount;

		if (isActive)
		{
			Debug.Log("Setting timescale to 0: " + Time.realtimeSinceStartup + " : " + frameNumber);
		}
		else
		{
			Debug.Log("Setting timescale to 1: " + Time.realtimeSinceStartup + " : " + frameNumber);
		}

		// Example: pausing and then unpausing within the same frame logs an error, but only in the
		// Game or Multiplayer load modes.
		if (frameNumber == lastTimeScaleSwitchFrame && isActive != lastTimeScaleState)
		{
			if (ZoneManager.sceneLoadMode == GameplaySceneLoadMode.Game ||
			    ZoneManager.sceneLoadMode == GameplaySceneLoadMode.Multiplayer)
			{
				Debug.LogError("Switching timescale twice or more in the same frame");
			}
		}

		lastTimeScaleSwitchFrame = frameNumber;
		lastTimeScaleState = isActive;

		Time.timeScale = isActive ? 0 : 1;
		OnSetActivePause?.Invoke(isActive);
	}

	private void Update()
	{
		ProtectedInvokeAction(ref onUpdate);
		
	}

	private void LateUpdate()
	{
		ProtectedInvokeAction(ref onLateUpdate);

		currentTime += Time.deltaTime;

		if (currentTime > 1)
		{
			currentTime -= 1;

			if (onSecondPassed != null)
			{
				ProtectedInvokeAction(ref onSecondPassed);
			}
		}
	}

	private void OnApplicationFocus(bool isFocus)
	{
		if (onApplicationFocus != null)
		{
			onApplicationFocus(isFocus);
		}
	}

	private void OnApplicationQuit()
	{
		ProtectedInvokeAction(ref OnQuitGame);
	}
	
	private void ProtectedInvokeAction(ref Action action)
	{
		try
		{
			action();
		}
		catch (Exception ex)
		{
			FindExceptionMethod(ref action, ex);
		}
	}

	/// <summary>
	/// Logs the failure, then invokes each handler on its own, including handlers that already ran
	/// before the exception. Any handler that throws is removed from the event through the ref.
	/// </summary>
	private void FindExceptionMethod(ref Action action, Exception ex)
	{
		Debug.LogError("ERROR : in global time - " + ex);

		foreach (Action corrupted in action.GetInvocationList())
		{
			try
			{
				corrupted();
			}
			catch (Exception correctedEX)
			{
				action -= corrupted;
				Debug.LogException(correctedEX);
			}
		}
	}
}
