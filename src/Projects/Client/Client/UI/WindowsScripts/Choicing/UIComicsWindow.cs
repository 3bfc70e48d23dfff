/*
 * Shows a comic page by page over paused gameplay, with optional answer choices. DisplayPage
 * clears the content and places inscriptions either at once or through one timed coroutine. It
 * then lists the answers whose conditions hold, and may start a second coroutine that turns to the
 * next page. While either coroutine runs, confirm and answer browsing are ignored. Page turns,
 * answers and skipping are handed to ComicsController. OnShow pauses the game and blurs the
 * camera; Close stops the coroutines, removes the blur and normally returns to the battle screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIComicsWindow : UIScreenTemplate
{
    public RectTransform content;
    public RectTransform root;
    public UIScreenDescriptionInpuKey use, close, skip;
    public Button[] nextButtons;

    public static Action OnCloseWindow;

    ///<summary> Цвет выделенного ответа</summary> 
    [Tooltip("Цвет выделенного ответа")]
    public Color selAnswClr;
    ///<summary> Цвет невыделенного ответа</summary> 
    [Tooltip("Цвет невыделенного ответа")]
    public Color disAnswClr;

    private string comicsId;
    private bool canSkip;
    private ComicsContentInteractor _comicsInteractor;
    /// <summary>
    /// Handles of the delayed-inscription and auto-advance coroutines; null means not running,
    /// which IsInCoroutine relies on.
    /// </summary>
    private Coroutine _inscriptionCoroutine, _pageCoroutine;

    public float Height => content.rect.height;

    /// <summary>
    /// Gates NextScreen, NextAnswer and PrevAnswer so input cannot act on a page whose content is
    /// still appearing or about to change.
    /// </summary>
    public bool IsInCoroutine => _inscriptionCoroutine != null || _pageCoroutine != null;

    /// <summary>
    /// Runs Init lazily when the content component has not been found yet, so DisplayPage works
    /// even if the screen was never initialised.
    /// </summary>
    public ComicsContentInteractor ContentObject
    {
        get
        {
            if (_comicsInteractor == null)
                Init();
            return _comicsInteractor;
        }
    }

    public static UIComicsWindow instance;
    /// <summary>
    /// Falls back to a scene search when the static field is unset, and caches what it finds.
    /// </summary>
    public static UIComicsWindow inst
    {
        get
        {
            if (instance == null)
                instance = GameObjectHelper.FindAny<UIComicsWindow>();
            return instance;
        }
    }

    public override void Init()
    {
        base.Init();
        isControlInput = true;
        // Back skips the comic, Action1 confirms an answer or turns the page, and MoveDown and
        // MoveUp move the answer selection.
        InitInputActions(new UIScreenInputAction(Skip, InterfaceActionKey.Back),
            new UIScreenInputAction(NextScreen, InterfaceActionKey.Action1),
			new UIScreenInputAction(NextAnswer, InterfaceActionKey.MoveDown),
			new UIScreenInputAction(PrevAnswer, InterfaceActionKey.MoveUp));

		_comicsInteractor = GetComponentInChildren<ComicsContentInteractor>(true);
    }

    public ComicsContentInteractor DisplayPage(string comicsID, ComicsPageData page)
    {
        comicsId = comicsID;
        // Stops the previous page's coroutines before anything is placed, so they cannot add
        // inscriptions or turn the page later.
        StopCoroutines();

        ContentObject.Show(true);
        ContentObject.ShowAnswers(page.requiresAnswer);
        ContentObject.Reset();
        ContentObject.SetPageSprite(page.sprite);

        var delayedInscriptions = new List<ComicsInscriptionData>();
        foreach (var inscription in page.inscriptions)
        {
            // Delayed inscriptions are only delayed when a gameplay state manager exists;
            // otherwise they appear at once with the rest.
            if (inscription.isDelayed && GamePlayStateManager.Inst)
            {
                delayedInscriptions.Add(inscription);
            }
            else
            {
                ContentObject.PlaceInscription(inscription);
            }
        }
        if (delayedInscriptions.Count > 0)
            _inscriptionCoroutine = StartCoroutine(PlaceInscriptionsDelayed(delayedInscriptions, page));

        if (page.requiresAnswer)
        {
            // Outside play mode every answer is placed; in play mode only those whose conditions
            // are met. The number passed is the answer's position plus one. So with three answers
            // where the second fails, the placed answers get 1 and 3.
            bool isRuntime = Application.isPlaying;
            for (int i = 0; i < page.answers.Count; i++)
            {
                ComicsAnswerData element = page.answers[i];
                if (!isRuntime)
                {
                    ContentObject.PlaceAnswer(page.answers[i], i + 1);
                }
                else if (element.AreConditionsMet())
                {
                    ContentObject.PlaceAnswer(page.answers[i], i + 1);
                }
            }
        }
        // The confirm hint is shown only for pages the player turns by hand.
        SetActiveDescriptionKey(!page.autoReadEnabled);
        if (page.autoReadEnabled && Application.isPlaying)
        {
            _pageCoroutine = StartCoroutine(DisplayPageDelayed(page.autoReadDelay));
        }

        return ContentObject;
    }

    /// <summary>
    /// When preventsBattleScreen is true the window still clears its effects but does not show the
    /// battle screen.
    /// </summary>
    public void Close(bool preventsBattleScreen = false)
    {
        // Listeners are told before the blur is removed and the coroutines stop.
        OnCloseWindow?.Invoke();

        if (CameraManager.Instance != null)
            CameraManager.Instance.SetActiveBlur(false);
        StopCoroutines();
        if (preventsBattleScreen)
            return;
        if (GameplayUIManager.Inst)
            GameplayUIManager.Inst.Show(UIScreenName.Battle);
    }

    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        var gm = GamePlayStateManager.Inst;
        if (gm)
        {
            gm.SetPause(true);
            gm.DisableInput();
            GlobalInputManager.SetActiveCursor(CursorType.UI);
        }

        if (CameraManager.Instance != null)
            CameraManager.Instance.SetActiveBlur(true);

        List<UIScreenDescriptionInpuKey> descriptions = new List<UIScreenDescriptionInpuKey>
        {
            use
        };
        canSkip = false;
        if (screenArgs != null)
        {
            // Skipping stays off unless the arguments are ComicsScreenArgs with canSkipComics set,
            // and only then is the skip hint added.
            if (screenArgs is ComicsScreenArgs && (screenArgs as ComicsScreenArgs).canSkipComics)
            {
                canSkip = true;
                descriptions.Add(skip);
            }
        }

        // Removing before adding keeps a single number-key subscription across repeated shows;
        // OnHide removes it.
        GlobalInputManager.InterfaceActions.OnNumberKey -= InputKeyNumber;
        GlobalInputManager.InterfaceActions.OnNumberKey += InputKeyNumber;

		InitDescriptionKey(descriptions.ToArray());


		// Needs ComicsController to have a current comic; manual input is disabled on auto-read
		// pages.
		EnableInput(!ComicsController.Instance.CurrentComics.PageData.autoReadEnabled);
	}

	protected override void OnHide(bool isHideView = true)
	{
		GlobalInputManager.InterfaceActions.OnNumberKey -= InputKeyNumber;
	}

	public void UseAnswerWithMouseClick(int answerIdx)
    {
        ComicsController.Instance.SelectAnswer(comicsId, answerIdx);
    }

    private void InitButtons()
    {
        List<GameObject> buttons = new List<GameObject>();
        foreach (var button in nextButtons)
        {
            buttons.Add(button.gameObject);
        }
        navigation.buttons = buttons;
    }

    public void NextScreen()
    {
        if (IsInCoroutine) return;
        // With no answers listed the page is turned; otherwise the highlighted answer is
        // submitted.
        if (ContentObject.NumAnswers == 0)
        {
            ComicsController.Instance.NextPage(comicsId);
        }
        else
        {
            ComicsController.Instance.SelectAnswer(comicsId, ContentObject.SelectedAnswerIdx);
        }
    }

    void NextAnswer()
    {
        if (IsInCoroutine == true) return;

        // Листать ответы
        ContentObject.SelectNextAnswer(1);
    }
    void PrevAnswer()
    {
        if (IsInCoroutine == true) return;
        // Листать ответы
        ContentObject.SelectNextAnswer(-1);
    }

    private void Skip()
    {
        // In the editor skipping always works; in a build it works only when the screen arguments
        // allowed it.
        if (!Application.isEditor && !canSkip) return;
        StopCoroutines();
        ComicsController.Instance.SkipComics(comicsId);
    }

    /// <summary>
    /// Number keys pick an answer directly and are not blocked while coroutines run.
    /// </summary>
    public void InputKeyNumber(int keyIdx)
    {
        ContentObject.SelectAnswer(keyIdx);
    }

    private void SetNextButtonActive(bool active)
    {
        foreach (var button in nextButtons)
        {
            button.gameObject.SetActive(active);
        }
    }

    private IEnumerator PlaceInscriptionDelayed(ComicsInscriptionData inscriptionData, ComicsPageData pageData)
    {
        yield return new WaitForSecondsRealtime(inscriptionData.appearingDelay);
        _inscriptionCoroutine = null;
        if (ComicsController.Instance.CurrentComics?.PageData == pageData)
        {
            ContentObject.PlaceInscription(inscriptionData);
        }
    }

    private IEnumerator PlaceInscriptionsDelayed(List<ComicsInscriptionData> inscriptions, ComicsPageData pageData)
    {
        float elapsed = 0f;
        // Inscriptions are sorted by delay, and each wait covers only the gap since the previous
        // one. Example: delays 2, 0.5 and 1 become 0.5, 1, 2, with waits of 0.5, 0.5 and 1
        // seconds.
        foreach (var inscriptionData in inscriptions.OrderBy(i => i.appearingDelay))
        {
            // Real-time waits keep running while the game is paused for the comic.
            yield return new WaitForSecondsRealtime(inscriptionData.appearingDelay - elapsed);
            elapsed = inscriptionData.appearingDelay;
            // An inscription is placed only if the controller still shows this page.
            if (ComicsController.Instance.CurrentComics?.PageData == pageData)
            {
                ContentObject.PlaceInscription(inscriptionData);
            }
        }
        // Cleared only after the last inscription, so input stays blocked until every delayed
        // inscription is placed.
        _inscriptionCoroutine = null;
    }

    private IEnumerator DisplayPageDelayed(float time)
    {
        yield return new WaitForSecondsRealtime(time);
        // Cleared before NextPage, so IsInCoroutine reads false during that call and
        // StopCoroutines no longer holds a handle to this finishing coroutine.
        _pageCoroutine = null;
        if (ComicsController.Instance)
        {
            ComicsController.Instance.NextPage(comicsId);
        }
    }

    /// <summary>
    /// Stops whichever coroutines are running and clears both handles, which lifts the input block.
    /// </summary>
    private void StopCoroutines()
    {
        if (_inscriptionCoroutine != null)
            StopCoroutine(_inscriptionCoroutine);
        if (_pageCoroutine != null)
            StopCoroutine(_pageCoroutine);

        _inscriptionCoroutine = null;
        _pageCoroutine = null;
    }
}
