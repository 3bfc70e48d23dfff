/*
 * Shows and hides a full-screen frame around the recycle TV. SetActiveFrame sets canvas visibility
 * and blur and stores a callback that TVOn later passes to the TV-on effect; PlayOff plays the
 * TV-off effect, then fires the animator's Off trigger, and OnOff blurs off, runs the off callback
 * and hides the frame.
 */
using System;
using UnityEngine;

public class UIRecycleFrame : MonoBehaviour
{
    public CanvasGroup canvas;
    public Animator animator;
    public TVRaycasterConverter converter;

    public static UIRecycleFrame Inst;

    /// <summary>
    /// The frame counts as active while its canvas group accepts input.
    /// </summary>
    public bool isActive => canvas.interactable;

    private Action tvOnCallback;
    private Action callBackOff;

    private void Awake()
    {
        Inst = this;
        // Unscaled time lets the frame's animations play while the game is paused.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    private void Start()
    {
        // Runs in Start so UIRecycleTV has already stored its instance in its own Awake.
        converter.Init(UIRecycleTV.Inst);
    }

    /// <summary>
    /// The callback is not run here; it is kept for TVOn.
    /// </summary>
    public void SetActiveFrame(bool isActive, Action callback = null)
    {
        canvas.alpha = isActive ? 1 : 0;
        canvas.interactable = isActive;
        canvas.blocksRaycasts = isActive;
        if (isActive)
            animator.enabled = true;

        tvOnCallback = callback;

        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.SetActiveBlur(isActive);
        }
    }

    public void TVOn()
    {
        UIRecycleTV.Inst.PlayTVOnEffect(tvOnCallback);
    }

    public void PlayOff(Action callBack)
    {
        callBackOff = callBack;

        UIRecycleTV.Inst.PlayTVOff(() =>
        {
            animator.SetTrigger("Off");
        });
    }

    /// <summary>
    /// Undoes SetActiveFrame(true) and runs the callback stored by PlayOff before hiding the
    /// canvas.
    /// </summary>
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
