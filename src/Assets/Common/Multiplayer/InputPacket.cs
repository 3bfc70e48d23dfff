/*
 * One input snapshot: movement vector plus attack and melee button flags.
 */
using UnityEngine;

public struct InputPacket
{
    public Vector2 move;
    public bool attack;
    public bool melee;
}
