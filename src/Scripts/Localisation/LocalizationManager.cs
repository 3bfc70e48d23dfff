/*
 * Loads the localisation asset, indexes its texts by language and keeps one language active for
 * GetText lookups. Initialize must run before any lookup, since texts and currentTexts stay null
 * until then. The active language comes from an explicit argument or from the stored settings,
 * with a config override or the system language filling an empty setting. ChangeLanguage records
 * the choice in settings, saves the game when it differs from the stored one, and raises
 * OnChangeLanguage for listeners such as UIFont.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Localization
{
	public static class LocalizationManager
	{
		private static LocalizationTexts currentTexts;
		private static Dictionary<GameLanguage, LocalizationTexts> texts;

		private const string databasePatch = "Localization/LocalizationDatabaseBase";

		public static GameLanguage currentLanguage { get; private set; }

		/// <summary>
		/// Starts with an empty handler, so raising the event needs no null check.
		/// </summary>
		public static event System.Action OnChangeLanguage = () => { };
		/// <summary>
		/// Set only on the explicit-language path, and keeps the requested language even when
		/// English replaced it.
		/// </summary>
		private static GameLanguage usingLanguage;

		/// <summary>
		/// Initializes the localization manager.
		/// </summary>
		public static void Initialize(GameLanguage useLanguage = GameLanguage.None)
		{
			var database = Resources.Load<LocalizationDatabaseBase>(databasePatch);
			database.Initialize();

			// A repeated language keeps its first entry and logs the duplicate.
			texts = new Dictionary<GameLanguage, LocalizationTexts>();
			if (database == null)
			{
				Debug.LogError("Fail load LocalizationDatabaseBase");
				return;
			}
			foreach (var item in database.texts)
			{
				if (!texts.ContainsKey(item.language))
				{
					texts.Add(item.language, item);
				}
				else
				{
					Debug.LogError(item.language + " is already added to the database");
				}
			}
			// An explicit language is applied directly: settings are neither changed nor saved,
			// and OnChangeLanguage is not raised.
			if (useLanguage != GameLanguage.None)
			{
				usingLanguage = useLanguage;
				if (!texts.ContainsKey(useLanguage))
				{
					Debug.LogError("language not found");
					useLanguage = GameLanguage.English;
				}
				currentLanguage = useLanguage;
				currentTexts = texts[useLanguage];
			}
			else
			{
				// An empty stored language is filled from the config override when one is set, and
				// otherwise from the user's system language.
				if (GlobalSettingsController.settings.language == GameLanguage.None)
				{
					if (Config.systemLanguageOverride == GameLanguage.None)
					{
						GlobalSettingsController.settings.language = GameLanguages.GetLanguagesUserSystem;
					}
					else
					{
						GlobalSettingsController.settings.language = Config.systemLanguageOverride;
					}
				}
				// Settings already hold this language, so ChangeLanguage saves only if it had to
				// fall back. Example: a stored language that is missing from the asset becomes
				// English, which differs from the setting and triggers a save.
				ChangeLanguage(GlobalSettingsController.settings.language);
			}
		}

		/// <summary>
		/// Changes the language at the desired language.
		/// </summary>
		public static void ChangeLanguage(GameLanguage language)
		{
			// Any language missing from the asset falls back to English, which must be present or
			// the dictionary lookup throws.
			if (!texts.ContainsKey(language))
			{
				Debug.LogError("language not found");
				language = GameLanguage.English;
			}
			currentLanguage = language;
			currentTexts = texts[language];

			// The comparison runs before settings are updated, so a save happens only when the
			// language actually changes.
			if (language != GlobalSettingsController.settings.language)
			{
				DebugHelper.Cyan("Saving game with changed language setting only");
				Game.SaveGame();
			}

			GlobalSettingsController.settings.language = language;
			OnChangeLanguage();
		}

		/// <summary>
		/// Returns the string of the entered id. If not found, get error id 0
		/// </summary>
		public static string GetText(int id)
		{
			// Delegates to the active language: id 0 gives an empty string, and a missing id is
			// logged and also gives an empty string.
			return currentTexts.GetText(id);
		}

		/// <summary>
		/// found tells a missing id apart from a phrase whose text is empty.
		/// </summary>
		public static string GetText(int id, out bool found)
		{
			return currentTexts.GetText(id, out found);
		}

		/// <summary>
		/// В случае, если перевода на текущий язык по какой то причине нет (если человек испортит файл, например),
		/// можно использовать этот метод для обращения к английскому тексту, являющемуся оригиналом и всегда присутствующим в базе.
		/// </summary>
		public static string GetEnglishText(int id)
		{
			return texts[GameLanguage.English].GetText(id);
		}

		/// <summary>
		/// An unlisted character type gives an empty string without a lookup.
		/// </summary>
		public static string GetLocalizedCharacterType(CharacterType c)
		{
			switch (c)
			{
				case CharacterType.Detective:
					return GetText(10001);
				case CharacterType.Professor:
					return GetText(10002);
				case CharacterType.Witch:
					return GetText(10003);
				case CharacterType.Veteran:
					return GetText(10004);
				case CharacterType.Medium:
					return GetText(10005);
				case CharacterType.Alienist:
					return GetText(10006);
				default:
					return string.Empty;
			}
		}

		public static string GetLocalizedCharacterName(CharacterType c)
		{
			switch (c)
			{
				case CharacterType.Detective:
					return GetText(1200);
				case CharacterType.Professor:
					return GetText(1201);
				case CharacterType.Witch:
					return GetText(1202);
				case CharacterType.Veteran:
					return GetText(1203);
				case CharacterType.Alienist:
					return GetText(1204);
				case CharacterType.Medium:
					return GetText(1205);
				default:
					return string.Empty;
			}
		}

		public static string GetLocalizedStatName(UnitStat stat)
		{
			switch (stat)
			{
				case UnitStat.Health: return GetText(882);
				case UnitStat.HealthLimit: return GetText(883);
				case UnitStat.HealthRegeneration: return GetText(884);
				case UnitStat.Energy: return GetText(885);
				case UnitStat.EnergyLimit: return GetText(886);
				case UnitStat.EnergyRegeneration: return GetText(887);
				case UnitStat.Mind: return GetText(888);
				case UnitStat.MindLimit: return GetText(889);
				case UnitStat.Armor: return GetText(890);
				case UnitStat.ArmorLimit: return GetText(891);
				case UnitStat.MovementSpeed: return GetText(892);
				case UnitStat.MovementSpeedCoefficient: return GetText(893);
				case UnitStat.MeleeAtkDamage: return GetText(894);
				case UnitStat.MeleeAtkSpeed: return GetText(895);
				case UnitStat.MeleeAtkRange: return GetText(896);
				case UnitStat.RangedAtkDamage: return GetText(897);
				case UnitStat.RangedAtkSpeed: return GetText(898);
				case UnitStat.RangedAtkRange: return GetText(899);
				case UnitStat.RangedReloadSpeed: return GetText(900);
				case UnitStat.ProjectileSpeed: return GetText(901);
				case UnitStat.AOEDamage: return GetText(902);
				case UnitStat.Sight: return GetText(903);
				case UnitStat.PhysicalResist: return GetText(904);
				case UnitStat.AcidResist: return GetText(905);
				case UnitStat.FireResist: return GetText(906);
				case UnitStat.PoisonResist: return GetText(907);
				case UnitStat.MentalResist: return GetText(908);
				case UnitStat.ElectricalResist: return GetText(909);
				case UnitStat.FrostResist: return GetText(910);
				case UnitStat.AnoxiaResist: return GetText(911);
				case UnitStat.BioResist: return GetText(912);
				case UnitStat.RadiationResist: return GetText(913);
				case UnitStat.MindRegeneration: return GetText(914);
				case UnitStat.DodgeSpeed: return GetText(915);
				case UnitStat.DodgeDistance: return GetText(916);
				case UnitStat.DodgeCooldownTime: return GetText(917);
				case UnitStat.Oxygen: return GetText(918);
				case UnitStat.OxygenLimit: return GetText(919);
				case UnitStat.TimeToLive: return GetText(920);
				case UnitStat.SlowdownCoefficient: return GetText(921);

				case UnitStat.PhysicalDamage: return GetText(1160);
				case UnitStat.AcidDamage: return GetText(1161);
				case UnitStat.FireDamage: return GetText(1162);
				case UnitStat.ElectricDamage: return GetText(1163);
				case UnitStat.PoisonDamage: return GetText(1164);
				case UnitStat.MentalDamage: return GetText(1165);
				case UnitStat.IceDamage: return GetText(1166);

				case UnitStat.RangedMagazineSize: return GetText(1167);
				case UnitStat.RangedAccuracy: return GetText(1168);

				case UnitStat.MoneyAndIntelligenceDropBonus: return GetText(1169);
				// A stat without a mapped id gives an empty string.
				default: return "";
			}
		}

		public static string GetLocalizedCredits()
		{
			var builder = new StringBuilder();
			// Ids 90001 to 90089 inclusive give 89 lines in order; a missing id yields an empty
			// line.
			for (int i = 90001; i <= 90089; i++)
			{
				builder.AppendLine(GetText(i));
			}
			return builder.ToString();
		}
	}
}
