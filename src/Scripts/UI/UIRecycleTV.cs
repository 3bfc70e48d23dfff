/*
 * Stores itself as the static instance before the base Awake runs.
 */
using UnityEngine;

public class UIRecycleTV : TVCommonTemplate
{
    public static UIRecycleTV Inst;

    protected override void Awake()
    {
        Inst = this;
        base.Awake();
    }
}
