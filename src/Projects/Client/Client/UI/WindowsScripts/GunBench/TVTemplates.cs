/*
 * Controls the frame around the gun bench TV and registers itself as the static Inst.
 * SetActiveFrame shows or hides the frame at once and stores a callback, which TVOn passes to the
 * TV's turn-on effect. PlayOff stores another callback, plays the TV turn-off and then fires the
 * animator's Off trigger. OnOff finishes hiding, removes the blur and runs that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGunBenchFrame : MonoBehaviour
{
    public CanvasGroup canvas;
    public Animator animator;
    public static UIGunBenchFrame Inst;
    public TVRaycasterConverter converter;

    private Action tvOnCallback;

    public bool isActive => canvas.interactable;
    private Action callBackOff;
    

    void Awake()
    {
        Inst = this;
        // Unscaled time keeps the frame animating while the game is paused.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    void Start()
    {
        // Done in Start so that UIGunBenchTV has already set its Inst in Awake.
        converter.Init(UIGunBenchTV.Inst);
    }

    public void SetActiveFrame(bool isActive, Action callback = null)
    {
        canvas.alpha = isActive ? 1 : 0;
        canvas.interactable = isActive;
        canvas.blocksRaycasts = isActive;
        if (isActive)
            animator.enabled = true;
        // Overwritten on every call, including with null.
        tvOnCallback = callback;

        if (CameraManager.Instance != null)
            CameraManager.Instance.SetActiveBlur(isActive);
    }

    public void TVOn()
    {
        UIGunBenchTV.Inst.PlayTVOnEffect(tvOnCallback);
    }

    public void PlayOff(Action callBack)
    {
        callBackOff = callBack;
        UIGunBenchTV.Inst.PlayTVOff(() => animator.SetTrigger("Off"));       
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
