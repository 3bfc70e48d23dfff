using System;
using UnityEngine;

// A [Flags] enum field drawn in the inspector as a mask of checkboxes
[AttributeUsage(AttributeTargets.Field)]
public class EnumMaskAttribute : PropertyAttribute
{
}
