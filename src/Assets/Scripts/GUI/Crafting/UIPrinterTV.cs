/*
 * Gives static access to the TV screen, set before base Awake runs.
 */
using Localization;
using Photon.Pun;
using UnityEngine;

public class UIPrinterTV : TVCommonTemplate
{
    public static UIPrinterTV Inst;

    protected override void Awake()
    {
        Inst = this;
        base.Awake();
    }
}
