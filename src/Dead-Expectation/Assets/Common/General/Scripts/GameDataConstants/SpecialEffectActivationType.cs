/*
 * Serializable effect activation kind: instant or passive.
 */
using System;

[Serializable]
public enum SpecialEffectActivationType
{
    Instant,
    Passive
}
