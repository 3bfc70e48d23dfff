/*
 * Serializable interface action keys, Action1 through MoveDown, numbered 0 to 7.
 */
using System;

[Serializable]
public enum InterfaceActionKey
{
    Action1,
    Action2,
    Addition,
    Back,
    Inventory,
    Quests,
    MoveUp,
    MoveDown
}
