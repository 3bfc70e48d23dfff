/*
 * An asset holding one phrase list per language, with an inspector test tool and a static debug
 * lookup. Initialize builds the id dictionary of each list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Localization
{
	public class LocalizationDatabaseBase : ScriptableObject
	{
		[SerializeField]
		private GameLanguage language;
		[SerializeField]
		[TextArea]
		private string textResult;
		[SerializeField]
		[InspectorButton("GetTestText")]
		private bool testText;

		[SerializeField]
		private int id = 1;

		public List<LocalizationTexts> texts;

		private static LocalizationDatabaseBase locBase;

		/// <summary>
		/// Inspector button action: writes the phrase for id in language into textResult, or a
		/// not-found message. Only the first list for that language is searched.
		/// </summary>
		public void GetTestText()
		{
			foreach (var phrase in texts)
			{
				if (phrase.language == language)
				{
					foreach (var text in phrase.phrases)
					{
						if (text.id == id)
						{
							textResult = text.text;
							return;
						}
					}
					textResult = "id Текста не найден";
					return;
				}
			}
			textResult = "Язык не найден";

		}

		/// <summary>
		/// Использовать только для отладки
		/// загружает базу локализации из ресурсов каждый раз
		/// </summary>
		public static string GetDebugLocalizationText(int id, GameLanguage language)
		{
			// The loaded asset is cached in locBase after the first successful load.
			if (locBase == null)
			{
				locBase = Resources.Load<LocalizationDatabaseBase>("Localization/LocalizationDatabaseBase");
			}
			if (locBase == null || locBase.texts == null)
			{
				return "Ошибка в базе локализации";
			}
			foreach (var phrase in locBase.texts)
			{
				if (phrase.language == language)
				{
					foreach (var text in phrase.phrases)
					{
						if (text.id == id)
						{
							return text.text;
						}
					}
					return "id Текста не найден";
				}
			}
			return "Язык не найден";
		}
		public void SetLanguagesTexts(params LocalizationTexts[] languagesTexts)
		{
			// Replaces all existing lists; their dictionaries are not built until Initialize is
			// called.
			texts = new List<LocalizationTexts>();
			texts.AddRange(languagesTexts);
		}

		public void Initialize()
		{
			foreach (var text in texts)
			{
				text.Initialize();
			}
		}
	}
}
