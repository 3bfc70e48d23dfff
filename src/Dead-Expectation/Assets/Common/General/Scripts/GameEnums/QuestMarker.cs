using UnityEngine;

/// <summary>
/// Quest object of a room (a lever, a chest...) that the on-screen quest arrow (UIBattleQuestMarkers) points at
/// while its quest is tracked.
/// </summary>
public class QuestMarker : MonoBehaviour, IQuestMarker
{
    [Tooltip("К какому квесту относится")]
    public QuestProperty quest;

    public string LineName => quest.questLine;
    public string QuestName => quest.questName;
    public Transform Transform => transform;
    public Room ParentRoom => GetComponentInParent<Room>();
    public QuestProperty QuestProp => quest;
}
