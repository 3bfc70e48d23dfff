using System;
using UnityEngine;

/// <summary>
/// A quest line of the QuestDatabase: its events in story order.
/// </summary>
[Serializable]
public class QuestLine
{
	[Tooltip("Имя линии квестов (ключ в профиле игрока)")]
	public string name;
	[Tooltip("События линии в порядке сюжета")]
	public QuestEventData[] events = new QuestEventData[0];

	public QuestEventData GetEvent(string eventName)
	{
		if (events == null)
		{
			return null;
		}

		for (int i = 0; i < events.Length; i++)
		{
			if (events[i] != null && events[i].name == eventName)
			{
				return events[i];
			}
		}

		return null;
	}
}
