/*
 * Drives the loading screen overlay. OnScreenActivatedActions fades the black cover out, lowers
 * mixer volume and keeps the UI cursor forced on. WaitCloseScreen waits for a key press that is
 * not a hint-button click. Disabled fades to black, deactivates the object and then calls back,
 * and all fades use unscaled time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.VirtualTexturing;
using UnityEngine.UI;

public class UILoadingScreen : MonoBehaviour
{
    public Transform evidenceConteiner;
    public Text chapterTextView;
    public Image fade;
    public float fadeTime;

    public UILoadingStatusPanel statusPanel;
    public UILoadingScreenHint hint;

    Coroutine guardCursorCoroutine;

    /// <summary>
    /// Метод вызывается когда отрисовывается экран загрузки. Тут можно проиграть анимацию, ну или сделать что душа захочет
    /// </summary>
    public void OnScreenActivatedActions(System.Action fadeCallback )
    {
        // The volume fade is 0.1 s shorter than the visual fade, for example 0.9 s when fadeTime
        // is 1.
        Sounds.TypeMixerContainer.Instance.FadeOutVolume(fadeTime -0.1f);
        StartCoroutine(ShowFade(fadeCallback, false));
        statusPanel.ShowLoadingText();
        guardCursorCoroutine = StartCoroutine(GuardCursor());
    }

    public void WaitCloseScreen(System.Action callback) {
        StartCoroutine(WaitUserInput(callback));
        statusPanel.ShowLoadingCompleteText();
    }

    public void Disabled(System.Action fadeCallback)
    {
        StartCoroutine(ShowFade( fadeCallback, true ));
        statusPanel.DisableAllEffect();
    }

    IEnumerator ShowFade(System.Action FadeReleaseEvent, bool isFadeIn)
    {
        //инициализация фэйда
        fade.color = isFadeIn ? Color.clear : Color.black;

        //параметры для lerp-а
        float startTime = Time.unscaledTime;
        Color colorFade = fade.color;
        var lerpOf = isFadeIn ? 0 : 1;
        var lerpTo = isFadeIn ? 1 : 0;

        //задаем изменение прозрачности фона через lerp
        while ((Time.unscaledTime - startTime) / fadeTime < 1)
        {
            var delta = (Time.unscaledTime - startTime) / fadeTime;
            colorFade.a = Mathf.Lerp(lerpOf, lerpTo, delta);
            fade.color = colorFade;
            yield return null;
        }

        //конечная инициализация прозрачности для фэйда
        fade.color = isFadeIn ? Color.black : Color.clear;
        
        // Deactivating the GameObject also stops its coroutines, GuardCursor among them.
        if (isFadeIn)
        {
            gameObject.SetActive(false);
        }

        //если есть колбэк - вызываем
        FadeReleaseEvent?.Invoke();

    }

    IEnumerator WaitUserInput(System.Action callback)
    {

        // anyKeyDown also counts mouse clicks, so a click on a hint arrow would otherwise close
        // the screen; input is ignored while the hint reports a recent click.
        while (!Input.anyKeyDown || hint.IsButtonClicked)        //выполняем ждем нажатия клавишы
        {
            yield return null;
        }

        StartCoroutine(WaitButtons(callback) );
    }

    IEnumerator WaitButtons(System.Action callback)
    {
        float time = 0;
        // Gives a hint button's click 0.25 s to register after the key press; if one arrives,
        // waiting starts over.
        do 
        {
            yield return null;
            if ( hint.IsButtonClicked )
            {
                StartCoroutine(WaitUserInput(callback));
                yield break;
            }
            time += Time.unscaledDeltaTime;
        } while (time < 0.25f);

        //если есть колбэк - вызываем
        if (callback!=null)
        {
            // GuardCursor is stopped first, or it would set the UI cursor again on the next frame.
            StopCoroutine(guardCursorCoroutine);
            GlobalInputManager.SetActiveCursor(CursorType.None);
            callback();
        }
    }

    IEnumerator GuardCursor()
    {
        while (true)
        {
            GlobalInputManager.SetActiveCursor(CursorType.UI);
            yield return null;
        }
    }

}
