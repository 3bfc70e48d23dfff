/*
 * Serializable container of audio clip arrays per effect kind, edited inside whichever component
 * holds it, with Header and Space attributes splitting the arrays into three inspector groups.
 * Each field is an array, so several clips can be assigned to one effect.
 */
using System;

using UnityEngine;

[Serializable]
public class EffectSoundHolder
{
    [Header("Негативные")]
    public AudioClip[] acidEffects;
    public AudioClip[] fireEffects;
    public AudioClip[] poisonEffects;
    public AudioClip[] mentalEffects;
    public AudioClip[] electricalEffects;
    public AudioClip[] iceEffects;
    public AudioClip[] freezeEffects;

    [Space(10)]
    public AudioClip[] debuffEffects;
    public AudioClip[] bleedingEffects;
    public AudioClip[] stunEffects;

    [Header("Положительные")]
    public AudioClip[] healEffects;
    public AudioClip[] improvementEffects;
    public AudioClip[] invulnerableEffects;
    public AudioClip[] invisibilityEffects;

    [Header("Нейтральные")]
    public AudioClip[] teleportEffects;
}
