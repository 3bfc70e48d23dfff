using System;
using UnityEngine;

/// <summary>
/// Pushes the unit away along vector (set by the weapon, bullet or volume that hit it, with useVector) by value units
/// scaled by distanceCoef (weaker farther from the blow), spread over duration seconds (0 - at once).
/// </summary>
[Serializable]
public class Push : SpecialEffect
{
    [NonSerialized] public Vector3 vector;
    [NonSerialized] public bool useVector;
    [NonSerialized] public float distanceCoef = 1f;

    [NonSerialized] private float pushed;

    public Push()
    {
        type = SpecialEffectType.Push;
        visualType = EffectVisualType.Push;
    }

    private float Distance => Mathf.Abs(value) * Mathf.Clamp01(distanceCoef);

    protected override void OnBegin()
    {
        pushed = 0;
        if (duration <= 0)
        {
            Move(Distance);
        }
    }

    protected override void OnTick()
    {
        if (duration <= 0)
        {
            return;
        }
        float step = Mathf.Min(Distance * Time.deltaTime / duration, Distance - pushed);
        Move(step);
    }

    protected override void OnEnd()
    {
    }

    private void Move(float step)
    {
        if (!useVector || step <= 0 || target == null)
        {
            return;
        }
        Vector3 direction = new Vector3(vector.x, vector.y, 0).normalized;
        target.transform.position += direction * step;
        pushed += step;
    }
}
