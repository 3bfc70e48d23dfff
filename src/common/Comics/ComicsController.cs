/*
 * Runs comics dialogues. RunComics registers a comics by ID, makes it current and shows its first
 * page through UIComicsWindow. NextPage and SelectAnswer then advance it, optionally behind a
 * screen fade, until a page ends it, breaks it or the pages run out. Along the way page and answer
 * events run, and named callbacks go to subscribers, which are matched by comics ID and callback
 * name and invoked after a delay by coroutines on this controller. CloseComics shuts the window,
 * resets music and screens, and fires onCloseEvents and OnClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GamePlayEvents;
using UnityEngine;

public class ComicsController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the last controller to wake is the one that every static caller and
	/// subscriber coroutine uses.
	/// </summary>
	private static ComicsController instance;
	public static ComicsController Instance => instance;

	public const string CloseComicsEvtName = "close_dialog";
	public const string BreakComicsEvtName = "break_dialog";
	public const string SkipComicsEvtName = "skip_dialog";

	public Comics CurrentComics => _currentComics;
	public Action OnClose;
	
	
	private const float StandardCallbackDelay = 1f;

	/// <summary>
	/// Holds the comics registered by RunComics, keyed by comicsID. ResumeComics, SkipComics and
	/// page navigation look comics up here.
	/// </summary>
	private Dictionary<string, Comics> comicses = new Dictionary<string, Comics>();
	private ComicsCallbackSubscribers subscribers = new ComicsCallbackSubscribers();
	private Comics _currentComics;

	/// <summary>
	/// False while a fade started by NextPage or SelectAnswer is running; requests that arrive then
	/// are dropped.
	/// </summary>
	private bool _canGoToNextPage = true;

	private class ComicsCallbackSubscribers
	{
		public void Add(string comicsId, string callbackName, Action<string> callback, float delay)
		{
			subscribers.Add(new ComicsCallbackSubscriber
			{
				comicsId = comicsId,
				callbackName = callbackName,
				callback = callback,
				delay = delay
			});
		}

		public void Add(string comicsId, string callbackName, Action callback, float delay)
		{
			subscribers.Add(new ComicsCallbackSubscriber
			{
				comicsId = comicsId,
				callbackName = callbackName,
				simpleCallback = callback,
				delay = delay
			});
		}

		public void Call(string comicsId, string callbackName)
		{
			if (callbackName == null)
				return; // not relevant callback
			foreach (var subscriber in subscribers)
			{
				// A null comicsId or callbackName on a subscriber matches any value, so a
				// subscriber with both null hears every event of every comics.
				if (subscriber.comicsId != null && subscriber.comicsId != comicsId)
					continue; // not relevant comics

				if (subscriber.callbackName != null && subscriber.callbackName != callbackName)
					continue; // not relevant callback

				// A subscriber that holds both kinds of callback gets two coroutines. Each waits
				// the subscriber's delay, one second by default, before invoking.
				if (subscriber.callback != null)
					ComicsController.Instance.StartCoroutine(CallBack(subscriber.callback, callbackName,
						subscriber.delay));
				
				if (subscriber.simpleCallback != null)
					ComicsController.Instance.StartCoroutine(SimpleCallBack(subscriber.simpleCallback,
						subscriber.delay));
			}
		}

		private IEnumerator CallBack(Action<string> callback, string callbackName, float delay)
		{
			yield return new WaitForSeconds(delay);
			callback?.Invoke(callbackName);
		}

		private IEnumerator SimpleCallBack(Action callback, float delay)
		{
			yield return new WaitForSeconds(delay);
			callback?.Invoke();
		}

		private class ComicsCallbackSubscriber
		{
			public string comicsId;
			public string callbackName;
			public Action<string> callback;
			public Action simpleCallback;
			public float delay;
		}

		private List<ComicsCallbackSubscriber> subscribers = new List<ComicsCallbackSubscriber>();
	}


	private void Awake()
	{
		instance = this;
	}
	
	public void AddSubscriber(string comicsId, string callbackName, Action<string> callback, float delay = StandardCallbackDelay)
	{
		subscribers.Add(comicsId, callbackName, callback, delay);
	}

	public void AddSubscriber(Comics comics, string callbackName, Action<string> callback, float delay = StandardCallbackDelay)
	{
		subscribers.Add(comics.comicsID, callbackName, callback, delay);
	}
	
	public void AddSubscriber(string comicsId, string callbackName, Action callback, float delay = StandardCallbackDelay)
	{
		subscribers.Add(comicsId, callbackName, callback, delay);
	}

	public void AddSubscriber(Comics comics, string callbackName, Action callback, float delay = StandardCallbackDelay)
	{
		subscribers.Add(comics.comicsID, callbackName,callback, delay);
	}

	public void RunComics(Comics comics, object sender = null)
	{
		// Only the first object seen for an ID is stored. A later object with the same ID becomes
		// _currentComics, but navigation still reads the stored one.
		if (!comicses.ContainsKey(comics.comicsID))
		{
			comicses.Add(comics.comicsID, comics);
		}
		
		ValidateComics(comics);

		_currentComics = comics;
		// Cursor is reset to "0" before PageData is read, so every run starts from the same cursor
		// value.
		comics.Cursor = "0";
		comics.starterObject = sender;
		var comicsPageData = comics.PageData;
		
		UIScreenManager.Instance.Show(UIScreenName.Dialogues, new ComicsScreenArgs { canSkipComics = comics.canSkip });
		UIComicsWindow.inst.DisplayPage(comics.comicsID, comicsPageData);

		if (comics.backgroundMusic)
		{
			SoundManager.Instance.OverrideMusic(comics.backgroundMusic);
		}
		
		PlayerProfileController.AddComicsViewed(comics.comicsID);
	}

	public void NextPage(string comicsID)
	{
		if (_currentComics == null || _currentComics.PageData == null) 
			return;
		
		if (_currentComics.PageData.fadingON)
		{
			// While a fade is pending, the request is dropped. Without a UIFade the page changes
			// at once; otherwise it changes inside the fade callback, which also reopens the gate.
			if (_canGoToNextPage)
			{
				if (UIFade.Instance == null)
				{
					GoToNextPage(comicsID);
					return;
				}
				_canGoToNextPage = false;
				UIFade.Instance?.XFade(() =>
				{
					GoToNextPage(comicsID);
					_canGoToNextPage = true;
				}, _currentComics.PageData.fadingTime);
			}
		}
		else
		{
			GoToNextPage(comicsID);
		}
	}

	public void SelectAnswer(string comicsID, int answerIdx)
	{
		if (answerIdx < 0)
			return;

		if (_currentComics == null)
		{
			Debug.LogError($"_currentComics is null for '{comicsID}'");
			return;
		}
		
		if (_currentComics.PageData == null)
		{
			Debug.LogError($"_currentComics.PageData is null for '{comicsID}'");
			return;
		}
		
		if (_currentComics.PageData.fadingON)
		{
			if (_canGoToNextPage)
			{
				if (UIFade.Instance == null)
				{
					GoToSelectedAnswer(comicsID, answerIdx);
					return;
				}
				_canGoToNextPage = false;
				UIFade.Instance.XFade(() =>
				{
					GoToSelectedAnswer(comicsID, answerIdx);
					_canGoToNextPage = true;
				}, _currentComics.PageData.fadingTime);
			}
		}
		else
		{
			GoToSelectedAnswer(comicsID, answerIdx);
		}
	}

	public void ResumeComics(string comicsID, string pageKey = null)
	{
		if (!comicses.ContainsKey(comicsID))
		{
			return;
		}

		var comics = comicses[comicsID];

		// An empty key is treated like null, meaning the page at the current cursor. An unknown ID
		// or a missing page shows nothing.
		if (pageKey == "")
			pageKey = null;

		var comicsPageData = pageKey == null ? comics.PageData : comics.GetPage(pageKey);

		if (comicsPageData == null)
			return;
		
		UIScreenManager.Instance.Show(UIScreenName.Dialogues, null);
		UIComicsWindow.inst.DisplayPage(comicsID, comicsPageData);
	}
	
	public void ResumeComics(Comics comics, string pageKey = null)
	{
		ResumeComics(comics.comicsID, pageKey);
	}

	public void SkipComics(string comicsId)
	{
		if (!comicses.ContainsKey(comicsId))
			return;

		var comics = comicses[comicsId];
		
		// In the editor any comics can be skipped; in builds only those with canSkip can.
		// Subscribers get the skip event after the comics has closed.
		if (!Application.isEditor && !comics.canSkip)
		{
			Debug.LogError("Trying to skip comics which is not intended to be skipped");
			return;
		}
		
		CloseComics();
		subscribers.Call(comicsId, SkipComicsEvtName);
	}
	
	private void GoToNextPage(string comicsID)
	{
		if (!comicses.ContainsKey(comicsID))
		{
			CloseComics();
			return;
		}

		var comics = comicses[comicsID];
		var currentPage = comics.PageData;
		
		if (currentPage == null)
		{
			CloseComics();
			return;
		}
		
		// The order matters: the page's game events run first, then its Callback reaches
		// subscribers, and only then is the break or the next page decided.
		if (currentPage.gameEvents != null)
		{
			foreach (var gameEvent in currentPage.gameEvents)
			{
				if (gameEvent == null) continue;
				gameEvent.Run();
			}
		}
			
		subscribers.Call(comicsID, currentPage.Callback);
		
		// A break only happens when another page follows. On the last page the flag is passed over
		// and MoveToNextPage decides what happens.
		if (currentPage.breakComics && currentPage.NextPageExists)
		{
			// Break subscribers are called before CloseComics. On a normal end, CloseComics runs
			// first and the close event follows.
			BreakComicsCall(comicsID);
			CloseComics();
			return;
		}
		
		var newPage = comics.MoveToNextPage();

		if (newPage == null)
		{
			CloseComics();
			CloseComicsCall(comicsID);
			return;
		}
		
		UIComicsWindow.inst.DisplayPage(comicsID, newPage);
	}

	private void GoToSelectedAnswer(string comicsID, int answerIdx)
	{
		if (!comicses.ContainsKey(comicsID))
			return;

		CheckForAnswerChoiceErrors(comicsID, answerIdx);

		var comics = comicses[comicsID];
		var comicsPageData = comics.PageData;
		var sltAnswer = comicsPageData.answers[answerIdx];

		// Page events run before the chosen answer's events, which receive the object that started
		// the comics.
		comicsPageData.ExecuteAllEvents();
		sltAnswer.ExecuteAllEvents(comics.starterObject);

		subscribers.Call(comicsID, sltAnswer.Callback);

		if (!sltAnswer.HasTriggerPage)
		{
			CloseComics();
			CloseComicsCall(comicsID);
			return;
		}

		// The cursor moves to the target page before the break check, so a comics broken here
		// already points at that page.
		comics.Cursor = sltAnswer.triggeredPageKey;

		if (sltAnswer.breakComics)
		{
			BreakComicsCall(comicsID);
			CloseComics();
			return;
		}
		
		var trigerPageData = comics.PageData;

		if (trigerPageData == null)
		{
			Debug.LogError($"Answer-triggered line is null. Comics ID {comicsID}. Page key: {comicsPageData.key}. Answer idx: {answerIdx}");
			CloseComics();
			return;
		}

		UIComicsWindow.inst.DisplayPage(comicsID, trigerPageData);
	}

	private void CheckForAnswerChoiceErrors(string comicsID, int answerIdx)
	{
		var comics = comicses[comicsID];
		var comicsPageData = comics.PageData;

		if (comicsPageData == null)
		{
			Debug.LogError($"Selecting answer on a comics which does not have a current page");
			CloseComics();
			return;
		}

		if (!comics.PageData.requiresAnswer)
		{
			Debug.LogError($"Selecting answer on a page which doesn't require answer. Comics ID {comicsID}. Page key: {comicsPageData.key}");
			CloseComics();
			return;
		}

		if (answerIdx < 0 || answerIdx > comicsPageData.answers.Count - 1)
		{
			Debug.LogError($"No answer with index specified. Comics ID {comicsID}. Page key: {comicsPageData.key}. Answer idx: {answerIdx}");
			CloseComics();
			return;
		}

		if (comicsPageData.answers[answerIdx] == null)
		{
			Debug.LogError($"Answer is null. Comics ID {comicsID}. Page key: {comicsPageData.key}.Answer idx: {answerIdx}");
			CloseComics();
			return;
		}
	}

	private void CloseComicsCall(string comicsId)
	{
		subscribers.Call(comicsId, CloseComicsEvtName);
	}

	private void BreakComicsCall(string comicsId)
	{
		subscribers.Call(comicsId, BreakComicsEvtName);
	}

	private void CloseComics()
	{
		if (_currentComics == null)
			return;

		var closedComics = _currentComics;

		UIComicsWindow.inst.Close(_currentComics.preventsBattleScreen);

		if (_currentComics.backgroundMusic)
		{
			SoundManager.Instance.OverrideMusicReset();
		}

		if (_currentComics.preventsBattleScreen)
		{
			UIScreenManager.Instance.HideAll();
		}
		
		// These events run after the window has closed and music and screens have been reset, but
		// before _currentComics is cleared. They can still read it or start a new comics.
		foreach (GamePlayEvent ev in _currentComics.onCloseEvents)
		{
			ev?.Run();
		}
		
		if (_currentComics == closedComics)
		{
			//if there were no starting of another comics
			_currentComics = null;
		}
		
		// OnClose fires last, after _currentComics has been cleared or replaced.
		OnClose?.Invoke();
	}

	/// <summary>
	/// Only warns about null entries in onCloseEvents. The comics still runs, and CloseComics
	/// passes over null events through the null-conditional call.
	/// </summary>
	private void ValidateComics(Comics comics)
	{
		foreach (var gameEvent in comics.onCloseEvents)
		{
			if (gameEvent == null)
			{
				Debug.LogWarning($"Comics \"{comics.comicsID}\" has missing on close events!");
			}
		}
	}
}
