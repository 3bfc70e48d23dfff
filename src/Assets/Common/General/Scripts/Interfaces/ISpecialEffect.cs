/*
 * Contract for a special effect applied to a unit, with Begin, Tick and Stop lifecycle calls plus
 * queries for its global name, visuals and animation.
 */
using System;

public interface ISpecialEffect
{
    void Begin(Unit unit, bool isPartOfGlobal = false);
    void Tick();
    void Stop();
    bool IsActive();
    GlobalEffectName GetGlobalEffectName();
    EffectVisualType GetEffectVisualType();
    EffectAnimType GetEffectAnimType();
    SimpleEffectContainer GetSimpleEffectContainer();
    bool CanBeCancelled();
    /// <summary>
    /// Settable callback that receives the effect itself as its argument.
    /// </summary>
    Action<ISpecialEffect> OnEffectStop { get; set; }
    bool isDamped { get; set; }
}
