/*
 * Plays a timed intro sequence on UI images and text. StartShow caches the rect transforms and
 * starts the earth drift, then starts the voice-over and first subtitle after timeBeforeVoice.
 * Each hidden subtitle starts the next one, and the second and fifth subtitles also start the boss
 * fade-ins and the hero reveal. The hero reveal schedules the comet and the fade to the logo,
 * which ends in Finish. All waits and lerps use real time, so Time.timeScale has no effect, and
 * Space, back or the left mouse button ends the intro early through HardStop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIIntroScreen : MonoBehaviour, IScreenShow
{
    /// <summary>
    /// Shown in list order, and the index reached also triggers later stages, so the list needs at
    /// least five entries for the hero stage and the logo to run.
    /// </summary>
    public List<SubtitlesProperty> subtitles = new List<SubtitlesProperty>();

    public Image earth;
    public Image sky;
    public Image comet;
    public Image[] bosses;
    public CanvasGroup heroes;
    public CanvasGroup logo;
    public Text message;

    public float timeBeforeVoice;
    public float earthSpeed;
    public float timeBetweenBosses;
    public float timeToShowHeroes;
    public float timeOnLogo;
    public float moveEarthUp;
    public float timeMoveComet;

    public Vector2 targetEarthPos;
    public Vector2 targetHeroesPos;
    public Vector3 earthHeroesScale;
    public AudioClip voiceOver;

    public DesciptionKey chooseEscape = new DesciptionKey(ActionDescriptionInputType.Back, KeyCode.Escape, 0);

    private int currentSubtitleIndex = 0;
    private int currentBossIndex = 0;
    private RectTransform earthRect;
    private RectTransform skyRect;
    private RectTransform cometRect;
    /// <summary>
    /// Set at the end of StartShow, so Update only reacts to the mouse after the show has begun.
    /// </summary>
    private bool isShow = false;
    /// <summary>
    /// Guards HardStop so that repeated triggers, such as a mouse button held over many frames, run
    /// Finish only once.
    /// </summary>
    private bool isStop = false;

    /// <summary>
    /// Must run before any coroutine here, since they all read the rect transforms cached below;
    /// message starts transparent so the first subtitle can fade in.
    /// </summary>
    public void StartShow()
    {
        message.color = Color.clear;
        currentSubtitleIndex = 0;
        currentBossIndex = 0;
        earthRect = earth.rectTransform;
        skyRect = sky.rectTransform;
        cometRect = comet.rectTransform;
        StartCoroutine(ShowEarth());
        WaitToAction(timeBeforeVoice, () => {
            StartCoroutine(ShowCurrentSubtitle());
            PlaySound(voiceOver, Sounds.AudioType.UI);
        });

        GlobalInputManager.InterfaceActions.OldOnBack += HardStop;
        GlobalInputManager.InterfaceActions.OnSpace += HardStop;
        WaitToAction(3f, () =>
        {
            UIDescriptionInputPanel.instance.ShowDescriptionsKey(new DesciptionKey[] { chooseEscape });
        });
        isShow = true;

    }

    private void PlaySound(AudioClip audio, Sounds.AudioType type)
    {
        SoundManager.Instance.GetAudioSource().SetClip(audio).SetType(type).SetPosition(Camera.main.transform.position).Play();
    }


    private void WaitToAction(float seconds, System.Action action)
    {
        StartCoroutine(IEWaitToAction(seconds, action));
    }

    /// <summary>
    /// Waits in unscaled time, so the action still runs with timeScale at 0; the wait is dropped if
    /// StopAllCoroutines runs first.
    /// </summary>
    private IEnumerator IEWaitToAction(float seconds, System.Action action)
    {
        yield return new WaitForSecondsRealtime(seconds);
        action?.Invoke();
    }

    /// <summary>
    /// Runs for 25 real seconds and moves earth and sky each frame by earthSpeed *
    /// unscaledDeltaTime of their remaining distance, so they ease out. With earthSpeed 0.5 at 60
    /// fps each frame covers about 0.8% of the gap, and the targets are approached rather than
    /// reached.
    /// </summary>
    IEnumerator ShowEarth()
    {
        float startTime = Time.realtimeSinceStartup;
        Vector2 targetSkyPos = new Vector2(skyRect.anchoredPosition.x, skyRect.anchoredPosition.y - 400);
        while ((Time.realtimeSinceStartup - startTime) / 25f < 1)
        {
            earthRect.anchoredPosition = Vector2.Lerp(earthRect.anchoredPosition, targetEarthPos, earthSpeed * Time.unscaledDeltaTime);
            skyRect.anchoredPosition = Vector2.Lerp(skyRect.anchoredPosition, targetSkyPos, earthSpeed * Time.unscaledDeltaTime);
            yield return null;
        }
    }
    /// <summary>
    /// Fades the subtitle from clear to white over 0.5 s, then hands it to HideSubtitle, which
    /// drives the rest of the chain.
    /// </summary>
    IEnumerator ShowCurrentSubtitle()
    {
        float startTime = Time.realtimeSinceStartup;
        var currentSubtitle = subtitles[currentSubtitleIndex];
        message.text = Localization.LocalizationManager.GetText(currentSubtitle.textId);
        while ((Time.realtimeSinceStartup - startTime) / 0.5f < 1)
        {
            message.color = Color.Lerp(Color.clear, Color.white, (Time.realtimeSinceStartup - startTime) / 0.5f);
            yield return null;
        }
        StartCoroutine(HideSubtitle(currentSubtitle));
    }

    IEnumerator HideSubtitle(SubtitlesProperty currentSubtitle)
    {
        // A subtitle's total time is 0.5 s fade-in plus subtitleTTL, then 0.5 s fade-out, then the
        // optional pauseAfter before the next one.
        yield return new WaitForSecondsRealtime(currentSubtitle.subtitleTTL);
        float startTime = Time.realtimeSinceStartup;
        while ((Time.realtimeSinceStartup - startTime) / 0.5f < 1)
        {
            message.color = Color.Lerp(Color.white, Color.clear, (Time.realtimeSinceStartup - startTime) / 0.5f);
            yield return null;
        }
        if (currentSubtitle.pauseAfter > 0)
        {
            yield return new WaitForSecondsRealtime(currentSubtitle.pauseAfter);
        }
        if (currentSubtitleIndex < subtitles.Count - 1)
        {
            currentSubtitleIndex += 1;
            StartCoroutine(ShowCurrentSubtitle());
            // Index 1 is the second subtitle and index 4 the fifth; each stage starts once because
            // the index only grows.
            if (currentSubtitleIndex == 1) //first boss
            {
                StartCoroutine(ShowBoss());
            } else if (currentSubtitleIndex == 4) //heroes
            {
                StartCoroutine(ShowHeroes());
            }
        }
    }

    /// <summary>
    /// Each boss fades from clear to white over 3 s, and the next starts after timeBetweenBosses;
    /// the chain stops at the last array element.
    /// </summary>
    IEnumerator ShowBoss()
    {
        float startTime = Time.realtimeSinceStartup;
        while ((Time.realtimeSinceStartup - startTime) / 3f < 1)
        {
            bosses[currentBossIndex].color = Color.Lerp(Color.clear, Color.white, (Time.realtimeSinceStartup - startTime) / 3f);
            yield return null;
        }
        if (currentBossIndex < bosses.Length - 1)
        {
            yield return new WaitForSecondsRealtime(timeBetweenBosses);
            currentBossIndex += 1;
            StartCoroutine(ShowBoss());
        }
    }

    /// <summary>
    /// Start values are captured on entry. Over timeToShowHeroes the heroes slide and fade in, the
    /// earth rises by moveEarthUp and scales to earthHeroesScale, and the sky rises by half that;
    /// the sky scale uses delta/2, so it only gets halfway.
    /// </summary>
    IEnumerator ShowHeroes()
    {
        float startTime = Time.realtimeSinceStartup;
        RectTransform heroRect = heroes.GetComponent<RectTransform>();
        Vector2 heroStartPos = heroRect.anchoredPosition;
        Vector2 earthPosStart = earthRect.anchoredPosition;
        Vector2 earthPosTarget = new Vector2(earthPosStart.x, earthPosStart.y + moveEarthUp);
        Vector2 skyPosStart = skyRect.anchoredPosition;
        Vector2 skyPosTarget = new Vector2(skyPosStart.x, skyPosStart.y + (moveEarthUp / 2));

        while ((Time.realtimeSinceStartup - startTime) / timeToShowHeroes < 1)
        {
            var delta = (Time.realtimeSinceStartup - startTime) / timeToShowHeroes;
            heroRect.anchoredPosition = Vector2.Lerp(heroStartPos, targetHeroesPos, delta);
            heroes.alpha = delta;
            earthRect.anchoredPosition = Vector2.Lerp(earthPosStart, earthPosTarget, delta);
            earthRect.localScale = Vector3.Lerp(Vector3.one, earthHeroesScale, delta);
            skyRect.anchoredPosition = Vector2.Lerp(skyPosStart, skyPosTarget, delta);
            skyRect.localScale = Vector3.Lerp(Vector3.one, earthHeroesScale, delta/2f);
            yield return null;
        }
        // Both delays count from the end of the hero animation: the comet after 1.5 s, the fade to
        // black after 4 s.
        WaitToAction(1.5f, () =>
        {
            StartCoroutine(MoveComet());
        });
        WaitToAction(4, () =>
        {
            // Fades to black over 2 s without clearing, shows the logo behind the black, resets
            // sounds, fades back in and ends the intro after timeOnLogo.
            UIFade.Instance.FadeOut(Color.black, () =>
            {
                logo.alpha = 1;
                SoundManager.Instance.ResetAllSounds(1f);
                UIFade.Instance.FadeIn(() => {
                    WaitToAction(timeOnLogo, () =>
                     {
                         Finish();
                     });
                }); 
            }, time: 2f,clearOnEnd:false);
        });
    }

    /// <summary>
    /// Moves the comet 2000 units left and 2000 down over timeMoveComet. Color.Lerp clamps t, so
    /// with delta - 0.2 the color holds for the first 20% of the time and is only 80% of the way to
    /// clear when the loop ends.
    /// </summary>
    IEnumerator MoveComet()
    {
        float startTime = Time.realtimeSinceStartup;
        Vector2 cometPosStart = cometRect.anchoredPosition;
        Vector2 cometPosTarget = new Vector2(cometPosStart.x - 2000, cometPosStart.y - 2000);
        Color startColor = comet.color;

        while ((Time.realtimeSinceStartup - startTime) / timeMoveComet < 1)
        {
            var delta = (Time.realtimeSinceStartup - startTime) / timeMoveComet;
            cometRect.anchoredPosition = Vector2.Lerp(cometPosStart, cometPosTarget, delta);
            comet.color = Color.Lerp(startColor, Color.clear, delta -0.2f);
            yield return null;
        }
    }

    /// <summary>
    /// StopAllCoroutines also cancels every pending WaitToAction, including the logo timer, so no
    /// later stage calls Finish again.
    /// </summary>
    public void Finish()
    {
        Unsubscribe();
        StopAllCoroutines();
        UIFade.Instance.XFade(() => {
            SoundManager.Instance.UnmuteMusic();
        }, 0.45f);
    }

    private void Destroy()
    {
        Unsubscribe();
    }

    private void Unsubscribe()
    {
        UIDescriptionInputPanel.instance.HideDescriptions(new DesciptionKey[] { chooseEscape });
        GlobalInputManager.InterfaceActions.OnSpace -= HardStop;
        GlobalInputManager.InterfaceActions.OldOnBack -= HardStop;
    }

    public void HardStop()
    {
        if (isStop) return;
        isStop = true;
        GlobalInputManager.InterfaceActions.OnSpace -= HardStop;
        GlobalInputManager.InterfaceActions.OldOnBack -= HardStop;

        // Passes 0.1f here, where the normal logo path passes 1f.
        SoundManager.Instance.ResetAllSounds(.1f);
        Finish();
    }

    private void Update()
    {
        // GetMouseButton is true on every frame the button is held, so this can fire many times;
        // isStop absorbs the repeats.
        if (isShow && Input.GetMouseButton(0))
        {
            HardStop();
        }
    }
}
