/*
 * Drives a TV-style frame that renders a UI screen through its own camera and plays glitch and
 * power animations on effectAnimator. SetScreen and DisableScreen move a screen into root and
 * back, turning the camera on or off. PlayTVOnEffect and PlayTVOff store callbacks that OnEndTvOn
 * and OnStartOffTV invoke, and OnEndOffTV resets the animator so the on effect can play again.
 * LateUpdate fires a random glitch variant after each interval drawn from glitchInterval, using
 * unscaled time so that time scale does not affect it.
 */
using UnityEngine;
using UnityEngine.UI;   
     
public class TVCommonTemplate : MonoBehaviour, INeedRaycastConvertion
{
    public RectTransform root;
    public Camera cam;
    public GraphicRaycaster raycaster;

    public Animator effectAnimator;

    [MinMaxRange(0, 300)]
    public RangedFloat glitchInterval;

    private float currentGlitchInterval;
    private float lastGlitchTime;

    private bool isPlayedEffect;

    public Camera GetCamera()
    {
        return cam;
    }

    public GraphicRaycaster GetRaycaster()
    {
        return raycaster;
    }

    protected virtual void Awake()
    {
        cam.enabled = false;
        // Screen sizes are ints, so the division truncates; e.g. a width of 1921 gives x = 960.
        transform.position = new Vector3(Screen.width / 2, Screen.height / 2, transform.position.z);
        effectAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        currentGlitchInterval = glitchInterval.random;
        lastGlitchTime = Time.unscaledTime;
    }

    void LateUpdate()
    {
        if (Time.unscaledTime - lastGlitchTime > currentGlitchInterval)
        {
            currentGlitchInterval = glitchInterval.random;
            lastGlitchTime = Time.unscaledTime;
            // The int overload of Range excludes the upper bound, so the variant is 0 to 3.
            int number = UnityEngine.Random.Range(0,4);

            effectAnimator.SetInteger("RandomGlitch", number);
            effectAnimator.SetTrigger("Glitch");
        }
    }

    public virtual void SetScreen(RectTransform screen)
    {
        cam.enabled = true;     
        screen.SetParent(root); 

        screen.localScale = Vector3.one;
        screen.localPosition = Vector3.zero;

        if (isPlayedEffect)
        {
            effectAnimator.SetTrigger("Destortion");
        }
    }

    public virtual void DisableScreen(RectTransform parentScreen, RectTransform screen)
    {
        screen.SetParent(parentScreen);

        cam.enabled = false;
    }

    public virtual void PlayTVOnEffect(System.Action callback = null)
    {
        // The flag stays set until OnEndOffTV, so repeat calls before then neither restart the
        // effect nor replace the callback.
        if (!isPlayedEffect)
        {
            isPlayedEffect = true;
            effectAnimator.enabled = true;

            this.tvOnCallBack = callback;
        }
    }

    public virtual void OnEndTvOn()
    {
        if (tvOnCallBack != null)
        {
            tvOnCallBack.Invoke();
        }
        tvOnCallBack = null;
    }

    System.Action tvOnCallBack;

    System.Action callbackOff;

    public virtual void PlayTVOff(System.Action callback)
    {
        callbackOff = callback;

        effectAnimator.SetTrigger("Off");
    }

    public virtual void OnStartOffTV()
    {
        if (callbackOff != null)
        {
            callbackOff.Invoke();
        }
    }

    public virtual void OnEndOffTV()
    {
        effectAnimator.SetTrigger("Reset");
        isPlayedEffect = false;
        effectAnimator.enabled = false;
    }
}
