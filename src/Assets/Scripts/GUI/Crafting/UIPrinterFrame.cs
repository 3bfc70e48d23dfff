/*
 * Shows and hides the frame around the TV screen used by the crafting window. SetActiveFrame
 * toggles visibility, input and camera blur, and stores a callback that TVOn hands to the TV's
 * on-effect. PlayOff stores a second callback, asks the TV to play its off effect and then
 * triggers the animator's Off state. OnOff clears the blur, invokes that second callback and hides
 * the frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Photon.Pun;
using Sounds;

public class UIPrinterFrame : MonoBehaviour
{
    public CanvasGroup canvas;
    public Animator animator;
    public TVRaycasterConverter converter;

    /// <summary>
    /// Follows SetActiveFrame and OnOff, because both of them set interactable.
    /// </summary>
    public bool isActive => canvas.interactable;

    public static UIPrinterFrame Inst;
    private Action tvOnCallback;
    private Action callBackOff;

    private void Awake()
    {
        Inst = this;
        // Unscaled time lets the frame animate while Time.timeScale is zero.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    private void Start()
    {
        converter.Init(UIPrinterTV.Inst);
    }

    public void SetActiveFrame(bool isActive, Action callback = null)
    {
        canvas.alpha = isActive ? 1 : 0;
        canvas.interactable = isActive;
        canvas.blocksRaycasts = isActive;
        if (isActive)
        {
            // The animator is only ever enabled here; it is disabled only in OnOff.
            animator.enabled = isActive;
        }
        tvOnCallback = callback;
        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.SetActiveBlur(isActive);
        }
    }

    public void TVOn()
    {
        UIPrinterTV.Inst.PlayTVOnEffect(tvOnCallback);
    }

    public void PlayOff(Action callBack)
    {
        callBackOff = callBack;
        UIPrinterTV.Inst.PlayTVOff(delegate
        {
            this.animator.SetTrigger("Off");
        }
        );
    }

    public void OnOff()
    {
        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.SetActiveBlur(false);
        }
        callBackOff?.Invoke();
        canvas.alpha = 0;
        canvas.interactable = false;
        canvas.blocksRaycasts = false;
        animator.enabled = false;
    }
}
