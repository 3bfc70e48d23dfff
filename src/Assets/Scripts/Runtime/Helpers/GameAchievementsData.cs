using System;
using System.Collections.Generic;

namespace GameAchievements
{
	/// <summary>
	/// Gameplay marks kept across profiles (GameAchievements.conf): named string values such as
	/// GameAchievementKeys.isFirstEnterSaveRoom or legenderyPortalState, read by music and events.
	/// </summary>
	[Serializable]
	public class GameAchievementsData
	{
		[Serializable]
		public class StringValue
		{
			public string key;
			public string value;
		}

		public List<StringValue> values = new List<StringValue>();

		public static GameAchievementsData GetDefault()
		{
			return new GameAchievementsData();
		}

		/// <summary> The value stored under the key, or an empty string </summary>
		public string GetStringValue(string key)
		{
			StringValue entry = Find(key);
			// An absent key and a stored empty string read the same.
			return entry != null ? entry.value : string.Empty;
		}

		public void SetStringValue(string key, string value)
		{
			StringValue entry = Find(key);
			if (entry == null)
			{
				entry = new StringValue { key = key };
				values.Add(entry);
			}
			entry.value = value;
		}

		private StringValue Find(string key)
		{
			// The list is recreated if it is null, so lookups and adds never fail on it.
			if (values == null)
				values = new List<StringValue>();

			// Keys are compared with ==: exact and case-sensitive.
			return values.Find(v => v.key == key);
		}
	}
}
