using System;
using System.Collections.Generic;
using GamePlayEvents;
using UnityEngine;

/// <summary>
/// One page of a comics: a picture with inscriptions, and answers when the page asks for a choice. Going on from the
/// page runs its gameEvents and calls the comics' subscribers of its callback.
/// </summary>
[Serializable]
public class ComicsPageData
{
	[Tooltip("Ключ страницы (пусто - номер страницы)")]
	public string key;
	[Tooltip("Ключ следующей страницы (пусто - следующая по порядку)")]
	public string nextPageKey;
	[Tooltip("Последняя страница ветки: дальше комикс закрывается")]
	public bool isLastPage;

	[Tooltip("Картинка страницы")]
	public Sprite sprite;
	[Tooltip("Надписи")]
	public List<ComicsInscriptionData> inscriptions = new List<ComicsInscriptionData>();

	[Tooltip("Страница требует выбора ответа")]
	public bool requiresAnswer;
	[Tooltip("Ответы")]
	public List<ComicsAnswerData> answers = new List<ComicsAnswerData>();

	[Tooltip("Перелистывать страницу автоматически")]
	public bool autoReadEnabled;
	[Tooltip("Время до автоматического перелистывания, с")]
	public float autoReadDelay = 3f;

	[Tooltip("Переход со страницы через затемнение")]
	public bool fadingON;
	[Tooltip("Время затемнения, с")]
	public float fadingTime = 0.5f;

	[Tooltip("События при уходе со страницы")]
	public List<GamePlayEvent> gameEvents = new List<GamePlayEvent>();
	[Tooltip("Имя обратного вызова для подписчиков комикса")]
	[SerializeField] private string callback;
	[Tooltip("Прервать комикс после этой страницы (его можно продолжить позже)")]
	public bool breakComics;

	/// <summary> The subscribers' callback name of the page (null: none) </summary>
	public string Callback => string.IsNullOrEmpty(callback) ? null : callback;

	/// <summary> Whether a page follows this one (set by its comics) </summary>
	public bool NextPageExists { get; internal set; }

	public void ExecuteAllEvents()
	{
		if (gameEvents == null)
		{
			return;
		}

		foreach (var gameEvent in gameEvents)
		{
			if (gameEvent != null)
			{
				gameEvent.Run();
			}
		}
	}
}
