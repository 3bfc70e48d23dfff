/*
 * Unit animation states, and a separate enum of unit kinds from player to pet.
 */
using System;

[Serializable]
public enum UnitAnimationType
{
    Idle,
    Move,
    Attack,
    Hit,
    Rage,
    Death
}

public enum UnitType
{
    Player,
    Enemy,
    Item,
    NPC,
    Pet
}
