using System;

/// <summary>
/// When an effect of an item (EffectContainer) or a running effect's stat change (SimpleEffectContainer) takes effect.
/// </summary>
[Serializable]
public enum EffectActivationType
{
	// the item is used (belt, inventory): EffectsManager.ResolveOnUseEffects
	OnUse,
	// put on the unit hit by the wearer of the item: EffectsManager.GetAllOnHitEffects
	OnHit,
	// the item is picked up: EffectsManager.ResolveOnPickUpEffects
	OnPickUp,
	// a passive effect while the item is equipped: EffectsManager.AddPassiveEffects / GetPassiveEffects
	InEquip,
	// a passive effect of the item itself (its state, its description)
	Passive,
	// a stat change added once to the stat's value (not a modifier held while the effect lasts)
	OnBegin
}
