/*
 * Slides a description panel's RectTransform between a shown and a hidden anchored position
 * whenever the input panel raises OnShowPanel. A show request stops any running slide and moves
 * straight to basePoint. A hide request waits half a real-time second, then moves to hidePoint.
 * All timing uses unscaled time, so the slide also runs while the game's time scale is 0.
 */
using System.Collections;
using UnityEngine;

public class UIDescriptionPanelAnimator : MonoBehaviour
{
    public float time = 1f;
    public Vector2 basePoint;
    public Vector2 hidePoint;
    public RectTransform rect;
    public UIDescriptionInputPanel panel;
    bool isAnimate;
    bool isActive;

    void Start()
    {
        panel.OnShowPanel += SetActivePanel;
    }

    void OnDestroy()
    {
        panel.OnShowPanel -= SetActivePanel;
    }

    /// <summary>
    /// A show while already active, or a hide while inactive, does nothing. A show that arrives
    /// during a running slide first stops it and clears isAnimate, so the second branch can start
    /// the new slide in the same call.
    /// </summary>
    void SetActivePanel(bool isShow)
    {
        if (!isActive & isShow && isAnimate)
        {
            StopAllCoroutines();
            isAnimate = false;
        }
        if (!isActive & isShow && !isAnimate)
        {
            StopAllCoroutines();
            isActive = isShow;
            StartCoroutine(MoveToPoint(basePoint, time));
        }
        else if (isActive && !isShow)
        {
            isActive = isShow;
            StartCoroutine(WaitAction(() => StartCoroutine(MoveToPoint(hidePoint, time)), 0.5f));
        }
    }

    IEnumerator WaitAction(System.Action action, float time)
    {
        yield return new WaitForSecondsRealtime(time);
        action?.Invoke();
    }

    /// <summary>
    /// Lerps from wherever the rect currently is. For example, with time 1 and 0.25 s elapsed,
    /// progress is 0.25. The final SetPosition places it exactly on target even if no frame landed
    /// on progress 1, and it also handles a time of 0.
    /// </summary>
    IEnumerator MoveToPoint(Vector2 target, float time)
    {
        isAnimate = true;
        var startPoint = rect.anchoredPosition;
        float startTime = Time.unscaledTime;
        while (Time.unscaledTime < startTime + time)
        {
            float progress = (Time.unscaledTime - startTime) / time;
            SetPosition(Vector2.Lerp(startPoint, target, progress));
            yield return null;
        }
        SetPosition(target);
        yield return null;
        isAnimate = false;
    }

    void SetPosition(Vector2 position)
    {
        rect.anchoredPosition = position;
    }
}
