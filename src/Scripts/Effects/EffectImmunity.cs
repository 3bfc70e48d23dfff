using System;

/// <summary>
/// Effects and damage kinds a unit is immune to (Unit.effectImmunity; EffectsManager maps damage types and effect
/// visual types onto these flags).
/// </summary>
[Serializable]
[Flags]
public enum EffectImmunity
{
    None = 0,
    Acid = 1,
    Fire = 2,
    Poison = 4,
    Mental = 8,
    Electrical = 16,
    Ice = 32,
    Biohazard = 64,
    Anoxia = 128,
    Radiation = 256,
    Bleeding = 512,
    Debuff = 1024,
    Stun = 2048,
    Freeze = 4096
}
