using System;

/// <summary>
/// Which animations EffectSpawner shows on a unit for an effect: the initial one, the looping one held while
/// the effect lasts, or both.
/// </summary>
[Serializable]
public enum EffectAnimType
{
    InitOnly,
    LoopOnly,
    InitAndLoop
}
