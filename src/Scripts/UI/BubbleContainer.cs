using UnityEngine;

/// <summary>
/// A text waiting in UIGameMessages' queue to be shown in a bubble at a point of the world.
/// </summary>
public class BubbleContainer
{
    public string text;
    public Vector3 worldPos;
    public Color textColor = Color.white;
}
