/*
 * Gathers in one table the localisation text ids used by interface code, plus helpers that map
 * game enums and input action names to ids. Callers pass these ids to LocalizationManager.GetText
 * to get the text in the current language.
 */
namespace Localization
{
	public static class LocalizationInterfaceText
	{
		public const int moneyPickup = 59;
		public const int infoPickup = 1136;
		public const int inventoryFull = 63;
		public const int noMoney = 80;
		public const int fundsSpent = 81;
		public const int receivedFunds = 82;
		public const int chapter = 96;
		public const int dieInZone = 100;
		public const int fullHealth = 115;
		public const int noSafeRooms = 116;
		public const int specialSlotEmpty = 118;
		public const int mindDeath = 148;
		public const int storageSlotName = 218;
		public const int storageSlotDescription = 219;
		public const int prolog = 222;
		public const int choose = 339;
		public const int failLoadZone = 358;
		public const int threeDots = 30039;
		public const int checkPoint = 430;
		public const int back = 7;
		public const int nothingHappened = 465;
		public const int questSlotName = 471;
		public const int questSlotDescription = 472;
		public const int sorting = 473;
		public const int findedRooms = 480;
		public const int findedSecretRooms = 481;
		public const int findedMiniQuest = 482;
		public const int continueDetailsInfo = 500;
		public const int notFindItem = 503;
		public const int canFindInfoIntStory = 504;
		public const int canFindInfoIntLocation = 505;
		public const int cantFindInfo = 506;

		public const int exitGameRequest = 479;
		public const int saveSettingRequest = 215;

		public const int errorInputMaping = 535;

		/// <summary>
		/// Any unlisted reason falls back to the same id as Wounds.
		/// </summary>
		public static int GetDeathReasonTextId(DeathReasons reasonDeath)
		{
			switch (reasonDeath)
			{
				case DeathReasons.Wounds: return 101;
				case DeathReasons.Ice: return 102;
				case DeathReasons.Fire: return 103;
				case DeathReasons.Mental: return 104;
				case DeathReasons.Poison: return 105;
				case DeathReasons.Acid: return 106;
				case DeathReasons.Electrical: return 107;
				case DeathReasons.Parasite: return 428;
				default:
					return 101;
			}
		}

		/// <summary>
		/// Получение ID для текста действия входного управления при отсутствии сочетания Action-Key
		/// </summary>
		public static int GetLocIdActionInputName(string actionName, string keyName)
		{
			// Matches the exact action name string. Any unlisted name is logged together with its
			// key name and returns id 1.
			switch (actionName)
			{
				case "LeftMove": return 302;
				case "UpMove": return 303;
				case "RightMove": return 304;
				case "DownMove": return 305;
				case "LeftShoot": return 306;
				case "UpShoot": return 307;
				case "RightShoot": return 308;
				case "DownShoot": return 309;
				case "Reload": return 310;
				case "Use": return 311;
				case "SwapWeapon": return 312;
				case "Ability1": return 313;
				case "Ability2": return 314;
				case "Ability3": return 315;
				case "Belt1": return 316;
				case "Belt2": return 317;
				case "Belt3": return 318;
				case "Belt4": return 319;
				case "Inventory": return 320;
				case "Escape": return 321;
				case "Help": return 322;
				case "Map": return 323;
				case "ZoomIn": return 324;
				case "ZoomOut": return 325;
				case "Legend": return 444;
				case "HighlightPickable": return 730;
				case "WorldMap": return 1218;
				case "Quests": return 1219;
				case "Dodge": return 1272;
			}
			DebugHelper.Red($"Id not found for action: {actionName}. Corresponding key name is: {keyName}");
			return 1;
		}

		public static int GetNotEnoughEnergy()
		{
			return 328;
		}
		public static int GetCanNotUse()
		{
			return 1222;
		}
		/// <summary>
		/// Every value other than Easy or Normal maps to 410.
		/// </summary>
		public static int GetDifficultyType(GameDifficultyType type)
		{
			if (type == GameDifficultyType.Easy)
			{
				return 408;
			}
			if (type == GameDifficultyType.Normal)
			{
				return 409;
			}
			return 410;
		}
	}
}
