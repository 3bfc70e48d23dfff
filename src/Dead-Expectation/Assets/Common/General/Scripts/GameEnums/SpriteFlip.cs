/*
 * Serializable sprite flip option: Yes, X only, Y only, or No.
 */
using System;

[Serializable]
public enum SpriteFlip
{
    Yes,
    XOnly,
    YOnly,
    No
}
