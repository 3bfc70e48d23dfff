using System;
using UnityEngine;

/// <summary>
/// A reference to one quest event of the QuestDatabase, set in the inspector (room items, gameplay events, test
/// settings): the line and the event by name. lineIndex is the line's place in the editor's list, 0 meaning no quest.
/// </summary>
[Serializable]
public class QuestProperty
{
    [Tooltip("Номер линии квестов в списке редактора (0 - квест не задан)")]
    public int lineIndex;
    [Tooltip("Номер события в линии квестов")]
    public int questIndex;
    [Tooltip("Имя линии квестов")]
    public string questLine;
    [Tooltip("Имя события квеста")]
    public string questName;

    public string DebugName => questLine + "/" + questName;
}
