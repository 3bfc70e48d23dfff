/*
 * Contract supplying a text colour and two integer text identifiers for VFX.
 */
using UnityEngine;

public interface IVFXTextColor
{
    Color TextColor { get; }
    int IdText { get; }
    int IdTextDecl { get; }
}
