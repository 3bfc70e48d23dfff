using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A room's small quest (bring an item, pull the levers...): something in the room (a UnityEvent, a trigger) calls
/// ActivateMiniQuest when it is done, and its result (onActivate) happens once. The zone save keeps IsActivate and a
/// restored room activates it again (ZoneManager).
/// </summary>
public class MiniQuestHelper : MonoBehaviour
{
    [Tooltip("Что происходит, когда мини-квест выполнен (и при загрузке сохранённой зоны)")]
    public UnityEvent onActivate;

    public bool IsActivate { get; private set; }

    public void ActivateMiniQuest()
    {
        if (IsActivate)
        {
            return;
        }

        IsActivate = true;
        onActivate?.Invoke();
    }
}
