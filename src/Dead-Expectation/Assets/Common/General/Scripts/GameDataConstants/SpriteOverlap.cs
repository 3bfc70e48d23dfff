/*
 * Serializable sprite overlap option: Yes, No or NoSelf, numbered 0 to 2.
 */
using System;

[Serializable]
public enum SpriteOverlap
{
    Yes,
    No,
    NoSelf
}
