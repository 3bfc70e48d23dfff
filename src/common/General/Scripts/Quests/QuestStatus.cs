/*
 * Serializable quest status; Inactive is zero, so it is the default.
 */
using System;

[Serializable]

public enum QuestStatus
{
    Inactive,
    Active,
    Completed,
    Incompleted
}
