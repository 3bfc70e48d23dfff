/*
 * Serializable min and max pairs, one for floats and one for ints.
 */
using System;

[Serializable]
public struct MinMaxHelperF 
{
    public float min;
    public float max;
}

[Serializable]
public struct MinMaxHelperI
{
    public int min;
    public int max;
}
