using System;

/// <summary>
/// The stat change a running special effect asks of its unit this frame (ISpecialEffect.GetSimpleEffectContainer):
/// EffectsManager adds value to the stat once when activationType is OnBegin (heal, damage), else holds it as the
/// stat's modifier while the effect lasts. A shield may lower value first (isDamped).
/// </summary>
[Serializable]
public class SimpleEffectContainer
{
    /// <summary>
    /// EffectsManager uses (int)stat as an index into its modifier array of
    /// UnitStatHelper.StatCount entries, and it skips a value of zero.
    /// </summary>
    public UnitStat stat;
    public float value;
    public EffectActivationType activationType;
    public bool isDamped;
}
