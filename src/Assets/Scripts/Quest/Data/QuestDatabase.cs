using UnityEngine;

/// <summary>
/// Every quest line of the game with its events. One asset in Resources (ResourcePath), loaded on first use.
/// </summary>
[CreateAssetMenu(fileName = "QuestDatabase", menuName = "Quests/Quest Database")]
public class QuestDatabase : ScriptableObject
{
	public const string ResourcePath = "Quests/QuestDatabase";

	private static QuestDatabase inst;

	public static QuestDatabase Inst
	{
		get
		{
			if (inst == null)
			{
				inst = Resources.Load<QuestDatabase>(ResourcePath);
				if (inst == null)
				{
					Debug.LogError("QuestDatabase: no asset at Resources/" + ResourcePath);
				}
			}
			return inst;
		}
	}

	[Tooltip("Линии квестов")]
	public QuestLine[] questLines = new QuestLine[0];

	public string[] GetAllQuestLinesNames()
	{
		string[] names = new string[questLines.Length];
		for (int i = 0; i < questLines.Length; i++)
		{
			names[i] = questLines[i] != null ? questLines[i].name : null;
		}
		return names;
	}

	public QuestLine GetLineSettingsByName(string lineName)
	{
		foreach (var line in questLines)
		{
			if (line != null && line.name == lineName)
			{
				return line;
			}
		}
		return null;
	}

	public QuestEventData GetQuestDataByName(string lineName, string eventName)
	{
		QuestLine line = GetLineSettingsByName(lineName);
		return line != null ? line.GetEvent(eventName) : null;
	}

	/// <summary>
	/// The first line that holds an event of that name
	/// </summary>
	public QuestLine GetQuestLineByEventName(string eventName)
	{
		foreach (var line in questLines)
		{
			if (line != null && line.GetEvent(eventName) != null)
			{
				return line;
			}
		}
		return null;
	}

	/// <summary>
	/// Runs the gameplay events of a quest event that has just been completed
	/// </summary>
	public void RunCompleteEvents(string lineName, string eventName)
	{
		QuestEventData questEvent = GetQuestDataByName(lineName, eventName);
		if (questEvent == null)
		{
			Debug.LogWarning($"QuestDatabase: no quest event '{eventName}' in line '{lineName}'");
			return;
		}

		if (questEvent.completeEvents == null)
		{
			return;
		}

		foreach (var gamePlayEvent in questEvent.completeEvents)
		{
			if (gamePlayEvent != null)
			{
				gamePlayEvent.Run(this);
			}
		}
	}
}
