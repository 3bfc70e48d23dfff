/*
 * Serializable reload mode: Single or Full, numbered 0 and 1.
 */
using System;

[Serializable]
public enum ReloadType
{
    Single,
    Full
}
