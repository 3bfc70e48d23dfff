using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// First screen of the game: the studio video (if any), then each studio logo for its time; then
/// <see cref="OnLogosShowingEnd"/> (the main menu manager goes on to the intro comics and the menu).
/// </summary>
public class UIStudiosScreen : UIScreenTemplate
{
    public VideoPlayer vPlayer;
    public UILogo[] logos = new UILogo[0];

    public event Action OnLogosShowingEnd;

    private Coroutine showingCoroutine;

    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        // All logos are hidden first, so a restart leaves none of them on screen.
        foreach (var logo in logos)
        {
            if (logo.logo != null)
            {
                logo.logo.SetActive(false);
            }
        }

        // A repeated show restarts the sequence instead of running two at once.
        if (showingCoroutine != null)
        {
            StopCoroutine(showingCoroutine);
        }
        showingCoroutine = StartCoroutine(ShowLogos());
    }

    protected override void OnHide(bool isHideView = true)
    {
        if (showingCoroutine != null)
        {
            StopCoroutine(showingCoroutine);
            // Cleared so a later show does not try to stop a coroutine that has already ended.
            showingCoroutine = null;
        }
        if (vPlayer != null)
        {
            vPlayer.Stop();
        }
    }

    private IEnumerator ShowLogos()
    {
        if (vPlayer != null && vPlayer.clip != null)
        {
            vPlayer.Play();
            // Waits one frame after Play before isPlaying is polled.
            yield return null;
            while (vPlayer.isPlaying)
            {
                yield return null;
            }
            vPlayer.Stop();
        }

        foreach (var logo in logos)
        {
            if (logo.logo == null) continue;

            logo.logo.SetActive(true);
            // Real time, so each logo keeps its duration when Time.timeScale is zero or changed.
            yield return new WaitForSecondsRealtime(logo.timeShow);
            logo.logo.SetActive(false);
        }

        // Cleared before the event, so a handler that shows or hides this screen sees no running
        // sequence.
        showingCoroutine = null;
        OnLogosShowingEnd?.Invoke();
    }
}
