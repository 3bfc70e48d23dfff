/*
 * Serializable role of an enemy inside a group: ordinary member or leader.
 */
using System;

[Serializable]
public enum EnemyRoleInGroup
{
    Common,
    Leader
}
