/*
 * Animates the loading-screen status text. ShowLoadingText shows the localized loading label with
 * cycling dots and a random hint, and ShowLoadingCompleteText swaps in a pulsing completion label.
 * Both effects are endless coroutines on this component, so each call first stops the one running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UILoadingStatusPanel : MonoBehaviour
{
    public UIText loading;
    public UIText loadingComplete;
    public UILoadingScreenHint loadingHint;

    public int LoadingCompleteText;
    public int loadingText;

    public float timeLoadingAnim;
    public float speedLoadingCompleteAnimation;
    private Color startColor;

    public void ShowLoadingText()
    {
        DisableAllEffect();
        loading.text = Localization.LocalizationManager.GetText(loadingText);
        loading.gameObject.SetActive(true);
        loadingHint.gameObject.SetActive(true);
        loadingComplete.gameObject.SetActive(false);
        loadingHint.ShowRandomHint();



        StartCoroutine(LoadingEffect());
    }

    public void ShowLoadingCompleteText()
    {
        DisableAllEffect();
        loadingComplete.text = Localization.LocalizationManager.GetText(LoadingCompleteText);
        loading.gameObject.SetActive(false);
        loadingComplete.gameObject.SetActive(true);
        // Captured once so the pulse keeps the label's RGB and only rewrites alpha.
        startColor = loadingComplete.color;
        StartCoroutine(LoadingCompleteEffect());
    }

    private IEnumerator LoadingEffect()
    {
        float time = 0;
        int dotCounter = 1;
        string iniText = loading.text;
        // Dots hidden with a fully transparent rich-text color still take up layout space, so the
        // visible text does not shift as dots appear.
        loading.text = iniText + ".<color=#00000000>.</color><color=#00000000>.</color>";

        while (true)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            if (time >= timeLoadingAnim)
            {
                string endText;
                // Cycles 1, 2, 3, then back to 1 visible dot, one step per timeLoadingAnim
                // seconds.
                dotCounter++;
                if (dotCounter > 3)
                {
                    dotCounter = 1;
                }
                if (dotCounter == 1)
                {
                    endText = ".<color=#00000000>.</color><color=#00000000>.</color>";
                }else if (dotCounter==2)
                {
                    endText = "..<color=#00000000>.</color>";
                }else
                {
                    endText = "...";
                }
                loading.text = iniText + endText;
                time = 0;
            }
        }
    }

    private IEnumerator LoadingCompleteEffect()
    {
        float time = 0;
        while (true)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            // PingPong moves alpha from 0 to 1 and back; with speed 2 a full rise takes 0.5 s.
            float value = Mathf.PingPong(time * speedLoadingCompleteAnimation, 1);
            startColor.a = value;
            loadingComplete.color = startColor;
        }
    }

    public void DisableAllEffect()
    {
        // Stops both effect loops; the last text and alpha stay as they were.
        StopAllCoroutines();
    }
}
