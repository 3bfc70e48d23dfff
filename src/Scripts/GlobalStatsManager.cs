/*
 * StatCount is computed once: the number of UnitStat names minus one.
 */
using System;
using UnityEngine;

public static class UnitStatHelper
{
    public static int StatCount { get; private set; }
    static UnitStatHelper()
    {
        StatCount = Enum.GetNames(typeof(UnitStat)).Length -1; 
    }
}
