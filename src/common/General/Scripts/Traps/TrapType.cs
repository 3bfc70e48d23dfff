/*
 * Serializable trap behaviour: single use, cyclic, or passive.
 */
using System;

[Serializable]
public enum TrapType
{
    SingleUse,
    Cyclic,
    Passive
}
