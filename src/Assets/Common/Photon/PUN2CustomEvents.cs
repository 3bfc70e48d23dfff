/*
 * Photon PUN 2 custom event codes stored as bytes, numbered 0 to 14. Each value is explicit, so
 * numbers stay fixed if members are reordered.
 */
using System;

public enum PUN2CustomEvents : Byte
{
    PlayerInstantiation = 0,
    ObjPicked = 1,
    ChestOpened = 2,
    ObjDestroyed = 3,
    PlayerDropsItem = 4,
    PlayerChangeRoom = 5,
    EnemyChangeState = 6,
    EnemyRequestState = 7,
    VolunteerForEnemyOwner = 8,
    SetClientAsEnemyOwner = 9,
    ConfirmEnemyOwnership = 10,
    SendEnemyDestination = 11,
    ResurrectEnemies = 12,
    KillEnemy = 13,
    Win = 14
}
