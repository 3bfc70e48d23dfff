/*
 * Serializable switch for character input: enabled (0) or disabled (1).
 */
using System;

[Serializable]
public enum InputCharacterState
{
    Enable,
    Disable
}
