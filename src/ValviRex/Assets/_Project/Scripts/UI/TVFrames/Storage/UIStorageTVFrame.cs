/*
 * Shows and hides the storage TV frame by toggling its canvas group, and the camera blur follows
 * along. SetActiveFrame stores the turn-on callback that TVOn later hands to the storage TV
 * effect. PlayOff stores the turn-off callback, and OnOff runs it and hides the frame, so PlayOff
 * must come before OnOff.
 */
using System;
using Sounds;
using UI;
using UnityEngine;



public class UIStorageTVFrame : MonoBehaviour
{
	public CanvasGroup canvas;

	public Animator animator;

	public TVRaycasterConverter converter;

	public static UIStorageTVFrame Inst;

	private Action tvOnCallback;

	private Action callBackOff;

	public bool isActive => canvas.interactable;

	private void Awake()
	{
		Inst = this;
		// Unscaled time lets the animator keep running while Time.timeScale is zero.
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
	}

	private void Start()
	{
		converter.Init(UIStorageTV.Inst);
	}

	public void SetActiveFrame(bool isActive, Action callback = null)
	{
		canvas.alpha = (isActive ? 1 : 0);
		canvas.interactable = isActive;
		canvas.blocksRaycasts = isActive;
		if (isActive)
		{
			animator.enabled = true;
		}
		tvOnCallback = callback;
		if (CameraManager.Instance != null)
		{
			CameraManager.Instance.SetActiveBlur(isActive);
		}
	}

	public void TVOn()
	{
		UIStorageTV.Inst.PlayTVOnEffect(tvOnCallback);
	}

	public void PlayOff(Action callBack)
	{
		callBackOff = callBack;
		UIStorageTV.Inst.PlayTVOff(delegate
		{
			animator.SetTrigger("Off");
		});
	}

	public void OnOff()
	{
		if (CameraManager.Instance != null)
		{
			CameraManager.Instance.SetActiveBlur(false);
		}
		callBackOff?.Invoke();
		canvas.alpha = 0f;
		canvas.interactable = false;
		canvas.blocksRaycasts = false;
		animator.enabled = false;
	}
}
