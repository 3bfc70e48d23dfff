using System;
using UnityEngine;

/// <summary>
/// One event (step) of a quest line in the QuestDatabase. The profile keeps the names of the active and completed
/// events (QuestSaveData) and a copy of the tracked one (PlayerProfileData.trackedQuest), so copies are compared
/// with IsEqualByFieldsTo.
/// </summary>
[Serializable]
public class QuestEventData
{
	[Tooltip("Имя события (уникально внутри линии квестов)")]
	public string name;
	[Tooltip("Id названия квеста в базе локализации")]
	public int locNameId;
	[Tooltip("Id описания квеста в базе локализации")]
	public int locDescId;
	[Tooltip("Квест основного сюжета (отслеживается сразу после получения)")]
	public bool isMainPlotQuest;
	[Tooltip("Картинка квеста в журнале (если нет - миниатюра зоны)")]
	public Sprite customImage;
	[Tooltip("Зона, в которой выполняется квест (метка на карте мира)")]
	public ZoneConfig customZoneLink;
	[Tooltip("События, запускаемые при завершении квеста")]
	public GamePlayEvents.GamePlayEvent[] completeEvents = new GamePlayEvents.GamePlayEvent[0];

	/// <summary>
	/// True when both describe the same quest event (a copy loaded with the profile is another object)
	/// </summary>
	public bool IsEqualByFieldsTo(QuestEventData other)
	{
		if (other == null)
		{
			return false;
		}

		return name == other.name
			&& locNameId == other.locNameId
			&& locDescId == other.locDescId
			&& isMainPlotQuest == other.isMainPlotQuest;
	}
}
