/*
 * Two static throttles send localized texts through GameUIMessages, each at most once per two
 * seconds. UIUnitMessage shows a text that follows an anchor transform for a set time and then
 * deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class CanNotUseMessage
{
    const float TIME_WAIT = 2f;
    static float lastTimeSend;

    public static void Send()
    {
        // lastTimeSend starts at 0, so calls during the first two seconds of play are also
        // dropped.
        if (lastTimeSend + TIME_WAIT > Time.time)
        {
            return;
        }

        lastTimeSend = Time.time;
        GameUIMessages.DisplayText(Localization.LocalizationManager.GetText(Localization.LocalizationInterfaceText.GetCanNotUse()), Color.white);
    }
}

public static class LowEnergyMessage
{
    const float TIME_WAIT = 2f;
    static float lastTimeSend;

    public static void Send()
    {
        if (lastTimeSend + TIME_WAIT > Time.time)
        {
            return;
        }

        lastTimeSend = Time.time;
        GameUIMessages.DisplayText(Localization.LocalizationManager.GetText(Localization.LocalizationInterfaceText.GetNotEnoughEnergy()), Color.white);
    }
}

public class UIUnitMessage : MonoBehaviour
{
    [SerializeField]
    Text textView;


    public void SetText(string text, float timeShow, Transform anchor, Color color)
    {
        textView.text = text;
        textView.color = color;
        // Cancels any earlier display, so a reused message gets the new duration and anchor.
        StopAllCoroutines();
        StartCoroutine(ShowText(timeShow, anchor));
    }

    /// <summary>
    /// Stops early when the anchor is destroyed or inactive in the hierarchy; either way the object
    /// deactivates, which frees it for reuse by UIUnitMessageController's pool.
    /// </summary>
    IEnumerator ShowText(float timeShow, Transform anchor)
    {
        var timeDisableText = Time.time + timeShow;
        while (Time.time < timeDisableText)
        {
            if (anchor == null || !anchor.gameObject.activeInHierarchy)
            {
                break;
            }

            transform.position = anchor.position;
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
