/*
 * UnityEvent with three float arguments, one for each HSV component.
 */
using UnityEngine;

public class HSVChangedEvent : UnityEngine.Events.UnityEvent<float, float, float>
{}
