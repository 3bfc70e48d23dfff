using System;
using UnityEngine;

// A bool field drawn in the inspector as a button that calls the named method of the object
[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute
{
    public readonly string MethodName;
    public float ButtonWidth = 120f;

    public InspectorButtonAttribute(string methodName)
    {
        MethodName = methodName;
    }
}
