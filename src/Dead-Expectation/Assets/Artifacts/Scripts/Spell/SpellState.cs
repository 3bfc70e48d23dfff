/*
 * Serializable spell state: default, cooldown, or blocked.
 */
using System;

[Serializable]
public enum SpellState
{
    Default,
    Cooldown,
    Blocked
}
