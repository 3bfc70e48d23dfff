/*
 * Gun bench TV that registers itself in the static Inst before the base Awake runs.
 */
using Fabric;
using UnityEngine;
using UnityEngine.UI;

public class UIGunBenchTV : TVCommonTemplate
{
    public static UIGunBenchTV Inst;

    protected override void Awake()
    {
        Inst = this;
        base.Awake();
    }
}
