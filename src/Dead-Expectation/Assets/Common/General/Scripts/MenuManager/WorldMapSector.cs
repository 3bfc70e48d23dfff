/*
 * Serializable world map sectors: town (0) and docks (1).
 */
using System;

[Serializable]
public enum WorldMapSector
{
    Town,
    Docks
}
