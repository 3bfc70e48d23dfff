/*
 * Holds the timing data for one intro subtitle.
 */
using UnityEngine;
using System;

[Serializable]
public class SubtitlesProperty
{
    public int textId;
    [Range(0, 100)] public float subtitleTTL;
    [Range(0, 100)] public float pauseAfter;
}
