using System;
using System.Collections.Generic;
using GamePlayEvents;
using UnityEngine;

/// <summary>
/// A comics (also used for dialogues): pages with inscriptions and answers, shown by ComicsController in the
/// comics window. Pages are found by key (a page with no key has its number as key); Cursor is the key of the
/// current page.
/// </summary>
[CreateAssetMenu(fileName = "Comics", menuName = "Comics/Comics")]
public class Comics : ScriptableObject
{
	[Tooltip("Идентификатор комикса (просмотренные комиксы запоминаются в профиле)")]
	public string comicsID;
	[Tooltip("Комикс можно пропустить")]
	public bool canSkip = true;
	[Tooltip("После закрытия не показывать экран боя")]
	public bool preventsBattleScreen;
	[Tooltip("Музыка на время комикса")]
	public AudioClip backgroundMusic;
	[Tooltip("Страницы")]
	public List<ComicsPageData> pages = new List<ComicsPageData>();
	[Tooltip("События при закрытии комикса")]
	public List<GamePlayEvent> onCloseEvents = new List<GamePlayEvent>();

	/// <summary> The object that started the comics (gets the answers' callbacks) </summary>
	[NonSerialized]
	public object starterObject;

	[NonSerialized]
	private string cursor;

	public string Cursor
	{
		get => cursor;
		set
		{
			cursor = value;
			LinkPages();
		}
	}

	/// <summary> The current page (null when the cursor is on no page) </summary>
	public ComicsPageData PageData => GetPage(cursor);

	public ComicsPageData GetPage(string key)
	{
		int index = IndexOfPage(key);
		return index < 0 ? null : pages[index];
	}

	/// <summary> Moves the cursor to the page after the current one; null (cursor kept) when there is none </summary>
	public ComicsPageData MoveToNextPage()
	{
		int index = IndexOfPage(cursor);
		if (index < 0)
		{
			return null;
		}

		string nextKey = NextPageKey(index);
		if (nextKey == null || IndexOfPage(nextKey) < 0)
		{
			return null;
		}

		Cursor = nextKey;
		return PageData;
	}

	private string PageKey(int index)
	{
		string key = pages[index].key;
		return string.IsNullOrEmpty(key) ? index.ToString() : key;
	}

	private int IndexOfPage(string key)
	{
		if (string.IsNullOrEmpty(key) || pages == null)
		{
			return -1;
		}

		for (int i = 0; i < pages.Count; i++)
		{
			if (pages[i] != null && PageKey(i) == key)
			{
				return i;
			}
		}

		// a page with its own key can still be reached by its number
		if (int.TryParse(key, out int number) && number >= 0 && number < pages.Count && pages[number] != null)
		{
			return number;
		}

		return -1;
	}

	/// <summary> The page that follows a page: its nextPageKey, else the next one in the list unless it is the last </summary>
	private string NextPageKey(int index)
	{
		ComicsPageData page = pages[index];
		if (!string.IsNullOrEmpty(page.nextPageKey))
		{
			return page.nextPageKey;
		}

		if (page.isLastPage || index + 1 >= pages.Count)
		{
			return null;
		}

		return PageKey(index + 1);
	}

	private void LinkPages()
	{
		if (pages == null)
		{
			return;
		}

		for (int i = 0; i < pages.Count; i++)
		{
			if (pages[i] == null)
			{
				continue;
			}

			string nextKey = NextPageKey(i);
			pages[i].NextPageExists = nextKey != null && IndexOfPage(nextKey) >= 0;
		}
	}
}
