/*
 * Full-screen fade overlay reached through a lazily found static instance. Each fade stops any
 * running fade, moves the overlay to the last sibling so it draws on top, and lerps the image
 * color frame by frame. The callback runs one frame after the final color is set. FadeIn always
 * runs from black to clear, while FadeOut runs from the current color to a target. XFade chains a
 * fade to black, the action and a fade back in, and Awake starts a fade in.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIFade : MonoBehaviour
{
    private static UIFade instance;

    public UnityEngine.UI.Image fadeView;

    const float TransitionTime = 0.45f;

    public static UIFade Instance
    {
        get
        {
            // Finds the instance again when the cached one is missing or destroyed, because
            // Unity's null comparison reports destroyed objects as null.
            if (instance == null || instance.gameObject == null)
            {
                instance = GameObjectHelper.FindAny<UIFade>();
            }

            return instance;
        }
    }

    private void Awake()
    {
        FadeIn(null);
    }

    public void FadeOut(Color targetColor, Action callBack, float time = TransitionTime, bool clearOnEnd = false)
    {
        StopAllCoroutines();
        transform.SetAsLastSibling();
        StartCoroutine(BeginFadeOut(callBack, targetColor, time, clearOnEnd));
    }

    public void FadeIn(Action callBack = null)
    {
        StopAllCoroutines();
        transform.SetAsLastSibling();
        StartCoroutine(BeginFadeIn(callBack, time: TransitionTime));
    }

    public void FadeIn(Action callBack, float time = TransitionTime)
    {
        StopAllCoroutines();
        transform.SetAsLastSibling();
        StartCoroutine(BeginFadeIn(callBack, time));
    }

    public void XFade(Action action, float inOutTime = TransitionTime)
    {
        Instance.FadeOut(Color.black, () =>
        {
            action?.Invoke();
            Instance.FadeIn(null, inOutTime);

        }, inOutTime);
    }

    public void ChangeColor(Color color)
    {
        fadeView.color = color;
    }

    private IEnumerator BeginFadeOut(Action callbBack, Color targetColor, float time = TransitionTime, bool clearOnEnd = false)
    {
        Color fadeInColor = fadeView.color;

        // Duration is counted as frames at an assumed 60 per second, so 0.45 seconds becomes 27
        // frames; the real time depends on the frame rate.
        int framesToWork = Mathf.CeilToInt(60f * time);
        int framesWorking = 0;

        while (true)
        {
            float progress = (float)++framesWorking / (float)framesToWork;

            if (progress >= 1)
            {
                break;
            }

            fadeView.color = Color.Lerp(fadeInColor, targetColor, progress);

            yield return null;
        }

        fadeView.color = targetColor;

        yield return null;
       // With clearOnEnd the target color shows for one frame and is then cleared before the
       // callback runs.
       if(clearOnEnd) fadeView.color = Color.clear;

        callbBack?.Invoke();
    }

    private IEnumerator BeginFadeIn(Action callback, float time = TransitionTime)
    {
         // Starts from black whatever the overlay currently shows.
         fadeView.color = Color.black;

        int framesToWork = Mathf.CeilToInt(60f * time);
        int framesWorking = 0;

        Color fadeColor = fadeView.color;

        while (true)
        {
            float progress = (float)++framesWorking / (float)framesToWork;

            if (progress >= 1)
            {
                break;
            }

            fadeView.color = Color.Lerp(fadeColor, Color.clear, progress);

            yield return null;
        }

        fadeView.color = Color.clear;

        yield return null;
        callback?.Invoke();
    }
}
