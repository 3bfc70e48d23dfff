/*
 * Drives the main-menu TV frame. SetActiveFrame shows or hides one CanvasGroup and the camera
 * blur, and TVOn starts the TV-on effect with the callback that SetActiveFrame stored. PlayOff
 * plays the TV-off effect and then fires the animator's Off trigger, while OnOff finishes hiding
 * the frame and runs the stored off callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuTVFrame : MonoBehaviour
{
    public CanvasGroup canvas;
    public TVRaycasterConverter converter;
    public static MainMenuTVFrame Inst;
    public Animator animator;

    private System.Action tvOnCallback;
    private System.Action callBackOff;

    public bool isActive 
    {
        get => canvas.interactable;
    }

    void Awake()
    {
        Inst = this;
        // Unscaled time keeps the frame animation running while Time.timeScale is zero.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    void Start()
    {
        converter.Init(UIMainMenuTV.Inst);
    }

    public void SetActiveFrame(bool isActive, System.Action callback = null)
    {
        canvas.alpha = isActive ? 1 : 0;
        canvas.interactable = isActive;
        canvas.blocksRaycasts = isActive;

        if (isActive)
        {
            animator.enabled = true;
        }
        // This is overwritten on every call, including with null when hiding, so call it before
        // TVOn.
        tvOnCallback = callback;

        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.SetActiveBlur(isActive);
        }
    }

    public void TVOn()
    {
        UIMainMenuTV.Inst.PlayTVOnEffect(tvOnCallback);
    }

    public void PlayOff(System.Action callBack)
    {
        callBackOff = callBack;

        UIMainMenuTV.Inst.PlayTVOff(() =>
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
        canvas.alpha = 0;
        canvas.interactable = false;
        canvas.blocksRaycasts = false;
        animator.enabled = false;
    }

}
