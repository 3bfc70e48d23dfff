/*
 * Serializable UnityEvent that carries a Color, so listeners can be assigned in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorChangedEvent : UnityEngine.Events.UnityEvent<Color>
{}
