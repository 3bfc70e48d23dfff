/*
 * Holds summon callbacks: InvokeOnSummon runs them, and disabling the object drops them all.
 */
using System;
using UnityEngine;

public class SummonTeleportAnimation : MonoBehaviour
{
    public Action OnSummon;

    public void InvokeOnSummon()
    {
        OnSummon?.Invoke();
    }

    private void OnDisable()
    {
        OnSummon = null;
    }
}
