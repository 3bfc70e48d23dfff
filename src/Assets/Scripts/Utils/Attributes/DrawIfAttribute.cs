using System;
using UnityEngine;

// The field is drawn in the inspector only while the named field of the object has the given value
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class DrawIfAttribute : PropertyAttribute
{
    public readonly string comparedPropertyName;
    public readonly object comparedValue;

    public DrawIfAttribute(string comparedPropertyName, object comparedValue)
    {
        this.comparedPropertyName = comparedPropertyName;
        this.comparedValue = comparedValue;
    }
}
