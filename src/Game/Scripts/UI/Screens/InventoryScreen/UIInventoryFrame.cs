/*
 * Controls the inventory frame: its visibility through a CanvasGroup, its animator, the TV on/off
 * effects and the camera blur. Awake registers the frame as the static Inst. Start hands
 * UIInventoryTV.Inst to the raycaster converter; that instance is set in the TV's own Awake.
 * SetActiveFrame stores a callback that TVOn later passes to the TV's on effect. PlayOff stores a
 * callback, plays the TV off effect and then fires the animator "Off" trigger. OnOff hides the
 * frame, runs the stored callback and stops the animator.
 */
using System;
using UnityEngine;

public class UIInventoryFrame : MonoBehaviour
{
    /// <summary>
    /// Reports whether the frame is shown, read from whether the canvas accepts interaction.
    /// </summary>
    public bool isActive
    {
        get { return canvas.interactable; }
    }
		
    public CanvasGroup canvas;
    public static UIInventoryFrame Inst;
    public Animator animator;
    public TVRaycasterConverter converter;

    private Action tvOnCallback;
    private Action callBackOff;

    private void Awake()
    {
        Inst = this;
        // Unscaled time keeps the frame animating while the game is paused.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    private void Start()
    {
        converter.Init(UIInventoryTV.Inst);
    }

    public void SetActiveFrame(bool isActive, Action callback = null)
    {
        canvas.alpha = isActive ? 1 : 0;
        canvas.interactable = isActive;
        canvas.blocksRaycasts = isActive;
        // The animator is only switched on here; OnOff switches it off once the frame is hidden.
        if (isActive)
            animator.enabled = true;
        // The callback is replaced on every call, even with null, and only TVOn uses it.
        tvOnCallback = callback;

        // The camera manager may not exist, so the blur is set only when it does.
        if (CameraManager.Instance != null)
            CameraManager.Instance.SetActiveBlur(isActive);
    }

    public void TVOn()
    {
        UIInventoryTV.Inst.PlayTVOnEffect(tvOnCallback);
    }

    public void PlayOff(Action callBack)
    {
        callBackOff = callBack;
        UIInventoryTV.Inst.PlayTVOff(() => { animator.SetTrigger("Off"); });
    }

    public void OnOff()
    {
        if (CameraManager.Instance != null)
            CameraManager.Instance.SetActiveBlur(false);
        if (callBackOff != null)
            callBackOff();
        canvas.alpha = 0;
        canvas.interactable = false;
        canvas.blocksRaycasts = false;
        animator.enabled = false;
    }
}
