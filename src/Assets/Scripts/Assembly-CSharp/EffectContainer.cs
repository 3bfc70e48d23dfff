/*
 * Serializable record of one effect and how it activates. GetCopy copies the enum fields and asks
 * both factories for their own copies, so a null factory throws NullReferenceException.
 */
using System;

[Serializable]
public class EffectContainer
{
	public EffectActivationType activationType;

	public PassiveEffectType passiveEffectType;
	public PassiveEffectFactory passiveEffectFactory;

	public SpecialEffectType type;
	public EffectFactory effectFactory;

	public EffectContainer GetCopy()
	{
		return new EffectContainer()
		{
			activationType = this.activationType,

			passiveEffectType = this.passiveEffectType,
			passiveEffectFactory = passiveEffectFactory.GetCopy(),

			type = this.type,
			effectFactory = effectFactory.GetCopy()
		};
	}
}
