/*
 * Stores the phrases of one language in serializable form. Lookups use a dictionary once
 * Initialize has run and a linear scan of phrases before that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Localization
{
	[Serializable]
	public class LocalizationTexts
	{
		public GameLanguage language;
		public List<LocalizationPhrase> phrases;
		public Dictionary<int, string> dPhrases;
		/// <summary>
		/// Not serialized, so it is false after the asset loads until Initialize is called; Unity
		/// does not serialize the dictionary either.
		/// </summary>
		private bool isInit;

		public LocalizationTexts(GameLanguage language, List<LocalizationPhrase> phrases)
		{
			this.language = language;
			this.phrases = phrases;
		}
		public void Initialize()
		{
			isInit = true;
			dPhrases = new Dictionary<int, string>();
			foreach (var text in phrases)
			{
				// A repeated id keeps its first text and logs the duplicate.
				if (dPhrases.ContainsKey(text.id))
				{
					Debug.LogError(text.id + " уже есть в словаре");
					continue;
				}
				dPhrases.Add(text.id, text.text);
			}
		}
		public string GetText(int textId)
		{
			// Id 0 returns an empty string without logging; the overload with found has no such
			// case and logs id 0 as missing.
			if (textId == 0)
			{
				return string.Empty;
			}
			if (isInit)
			{
				if (dPhrases.ContainsKey(textId))
				{
					return dPhrases[textId];
				}
				else
				{
					Debug.Log("ERROR : localization id not found - " + textId);
				}
			}
			else
			{
				// Before Initialize, the first phrase with the id is returned, which matches the
				// first-wins rule of the dictionary.
				foreach (var phrase in phrases)
				{
					if (phrase.id == textId)
					{
						return phrase.text;
					}
				}
				Debug.Log("ERROR : localization id not found - " + textId);
			}
			return string.Empty;
		}
		public string GetText(int textId, out bool found)
		{
			found = false;
			if (isInit)
			{
				if (dPhrases.ContainsKey(textId))
				{
					found = true;
					return dPhrases[textId];
				}
				else
				{
					Debug.Log("ERROR : localization id not found - " + textId);
				}
			}
			else
			{
				foreach (var phrase in phrases)
				{
					if (phrase.id == textId)
					{
						found = true;
						return phrase.text;
					}
				}
				Debug.Log("ERROR : localization id not found - " + textId);
			}
			return string.Empty;
		}
	}

	[Serializable]
	public class LocalizationPhrase
	{
		public int id;
		[TextArea]
		public string text;

		public LocalizationPhrase(int id, string text)
		{
			this.id = id;
			this.text = text;
		}
	}
}
