using System;
using UnityEngine;

// An enum field drawn in the inspector as a popup under the given label
[AttributeUsage(AttributeTargets.Field)]
public class EnumPopupAttribute : PropertyAttribute
{
    public readonly string label;

    public EnumPopupAttribute(string label)
    {
        this.label = label;
    }
}
