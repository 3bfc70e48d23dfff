/*
 * Passive effect kinds, mostly immunities, and a contract for effects that report their kind,
 * execute on a target Unit and expose a description.
 */
using UnityEngine;

public enum PassiveEffectType{
    /// <summary>
    /// Zero, so an unset passive effect type reads as None.
    /// </summary>
    None,
    ModifyStat,
    TrapsImmune,
    ShopDiscount,
    BleedingImmune,
    StunImmune,
    FreezeImmune,
    BrokenLegImmune,
    BrokenArmImmune,
    InnerBleedingImmune,
    FireImmune,
    PoisonImmune,
    AzathothCurseImmune,
    AtlachNachaCurseImmune,
    DagonCurseImmune,
    CthulhuCurseImmune,
    NodensCurseImmune,
    NyarlahothepCurseImmune,
    UbboSatthlaCurseImmune,
    ShubNigghurathCurseImmune,   
    TrapsHighlight,
    AcidImmune,
    ElectricityImmune,
    ParasiteImmune
}

public interface IPassiveEffect
{
    PassiveEffectType GetPassiveEffectType();

    void ExecuteEffect(Unit target);
    string Description {
        get;
    }
}
