using System;
using UnityEngine;

// Limits of the slider of a RangedFloat / RangedInt field in the inspector
[AttributeUsage(AttributeTargets.Field)]
public class MinMaxRangeAttribute : PropertyAttribute
{
    public readonly float Min;
    public readonly float Max;

    public MinMaxRangeAttribute(float min, float max)
    {
        Min = min;
        Max = max;
    }
}

// A range of floats; random is a value in it
[Serializable]
public struct RangedFloat
{
    public float minValue;
    public float maxValue;

    public RangedFloat(float minValue, float maxValue)
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
    }

    public float random => UnityEngine.Random.Range(minValue, maxValue);
}

// A range of ints, both ends included
[Serializable]
public struct RangedInt
{
    public int minValue;
    public int maxValue;

    public RangedInt(int minValue, int maxValue)
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
    }
}
