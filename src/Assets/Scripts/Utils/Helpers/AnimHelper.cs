using UnityEngine;

// Easing of a ratio t in 0..1
public static class AnimHelper
{
    public static float EaseInSine(float t)
    {
        return 1f - Mathf.Cos(t * Mathf.PI / 2f);
    }

    public static float EaseOutSine(float t)
    {
        return Mathf.Sin(t * Mathf.PI / 2f);
    }

    public static float EaseInOutSine(float t)
    {
        return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
    }

    // From start to end along a parabola that rises height (on the screen) above the straight line at the middle
    public static Vector3 ParabolicLerp(Vector3 start, Vector3 end, float height, float t)
    {
        Vector3 p = Vector3.LerpUnclamped(start, end, t);
        p.y += 4f * height * t * (1f - t);
        return p;
    }
}
