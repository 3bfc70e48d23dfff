/*
 * Serializable font style variants: regular, shadowed, and three outlined kinds.
 */
using System;

[Serializable]
public enum FontVariant
{
    Regular,
    Shadowed,
    Outlined,
    OutlinedLoading,
    OutlinedMenu
}
