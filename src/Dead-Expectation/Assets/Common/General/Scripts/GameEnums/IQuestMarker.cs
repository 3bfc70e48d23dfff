/*
 * Read-only quest marker data: line and quest names, transform, parent room and quest property.
 */
using UnityEngine;

public interface IQuestMarker
{
    string LineName { get; }
    string QuestName { get; }
    Transform Transform { get; }
    Room ParentRoom { get; }
    QuestProperty QuestProp { get; }
}
