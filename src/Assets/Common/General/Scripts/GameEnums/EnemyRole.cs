/*
 * Serializable enemy roles, from common enemies to bosses, children, NPCs and traps.
 */
using System;

[Serializable]
public enum EnemyRole
{
    Common,
    MiniBoss,
    BigBoss,
    Child,
    NPC,
    Trap
}
