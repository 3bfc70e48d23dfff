/*
 * Serializable line orientation: vertical (0) or horizontal (1).
 */
using System;

[Serializable]
public enum LineDir
{
    Vertical,
    Horizontal
}
