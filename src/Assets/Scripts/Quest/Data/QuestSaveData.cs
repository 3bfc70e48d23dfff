/*
 * Saved progress of one quest line as event names split into active and completed lists. The Set
 * methods move a name between the lists so it is never in both through them. Completion can be
 * read in completion order, or in the line's story order through the quest database.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class QuestSaveData
{
	public string line;
	public List<string> activeEvents = new List<string>();
	public List<string> completedEvents = new List<string>();

	/// <summary>
	/// The most recently added completed name, or null when none is completed.
	/// </summary>
	public string LastEventCompleted => completedEvents.Count > 0 ? completedEvents[completedEvents.Count - 1] : null;
	/// <summary>
	/// Walks the line's events from last to first and returns the latest one in story order that is
	/// completed. Example: story A, B, C with completed list C, A gives C. It returns null if the
	/// line is unknown or none of its events is completed.
	/// </summary>
	public QuestEventData LastEventInStoryCompleted
	{
		get
		{
			QuestLine questLine = QuestDatabase.Inst.GetLineSettingsByName(line);
			if (questLine == null)
				return null;

			for (int i = questLine.events.Length - 1; i >= 0; i--)
			{
				if (completedEvents.Find(x => x == questLine.events[i].name) != null)
				{
					return questLine.events[i];
				}
			}

			return null;
		}
	}

	public QuestSaveData(string lineName)
	{
		this.line = lineName;
		this.activeEvents = new List<string>();
		this.completedEvents = new List<string>();
	}

	public bool IsCompleted(string name)
	{
		return completedEvents.Find(x => x == name) != null;
	}

	public bool IsActive(string name)
	{
		return activeEvents.Find(x => x == name) != null;
	}

	/// <summary>
	/// The name always leaves the active list. It returns false without adding a second copy when
	/// the name was already completed.
	/// </summary>
	public bool SetCompleted(string completed)
	{
		if (activeEvents.Contains(completed))
		{
			activeEvents.Remove(completed);
		}

		if(completedEvents.Contains(completed))
		{
			return false;
		}

		completedEvents.Add(completed);
		return true;
	}

	/// <summary>
	/// Reactivating a completed event removes it from the completed list first, and a name already
	/// active is not added twice.
	/// </summary>
	public void SetActive(string name)
	{
		if(completedEvents.Contains(name))
		{
			completedEvents.Remove(name);
		}
		if(activeEvents.Contains(name))
		{
			return;
		}
		activeEvents.Add(name);
	}

	public void Remove(string name)
	{
		if(activeEvents.Contains(name))
		{
			activeEvents.Remove(name);
		}
		if(completedEvents.Contains(name))
		{
			completedEvents.Remove(name);
		}
	}
}
