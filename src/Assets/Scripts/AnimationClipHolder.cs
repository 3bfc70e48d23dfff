using System;

using UnityEngine;

/// <summary>
/// Animation clips of the effects EffectSpawner shows on units, by effect kind (one of them is picked at random).
/// </summary>
[Serializable]
public class AnimationClipHolder
{
	[Header("Негативные")]
	public AnimationClip[] acidEffects = new AnimationClip[0];
	public AnimationClip[] fireEffects = new AnimationClip[0];
	public AnimationClip[] posionEffects = new AnimationClip[0];
	public AnimationClip[] mentalEffects = new AnimationClip[0];
	public AnimationClip[] electricalEffects = new AnimationClip[0];
	public AnimationClip[] iceEffects = new AnimationClip[0];

	[Space(10)]
	public AnimationClip[] debuffEffects = new AnimationClip[0];
	public AnimationClip[] bleedingEffects = new AnimationClip[0];
	public AnimationClip[] stunEffects = new AnimationClip[0];

	[Header("Положительные")]
	public AnimationClip[] healEffects = new AnimationClip[0];
	public AnimationClip[] improvementEffects = new AnimationClip[0];
	public AnimationClip[] invulnerableEffects = new AnimationClip[0];

	[Header("Нейтральные")]
	public AnimationClip[] teleportEffects = new AnimationClip[0];
}
