/// <summary>
/// Makes the global effect to put on a unit from a template in data (zone effect settings, traumas, altars):
/// the kind its name asks for (Parasite - a ParasiteEffect), with the template's settings and copies of its factories.
/// </summary>
public static class GlobalEffectsFactory
{
    public static GlobalEffectsContainer GetGlobalEffect(GlobalEffectsContainer template)
    {
        if (template == null)
        {
            return null;
        }
        GlobalEffectsContainer effect = template.name == GlobalEffectName.Parasite
            ? new ParasiteEffect()
            : new GlobalEffectsContainer();
        effect.name = template.name;
        effect.duration = template.RemainingTime;
        effect.effectAnimType = template.effectAnimType;
        effect.canBeCancelled = template.canBeCancelled;
        int count = template.effects != null ? template.effects.Length : 0;
        effect.effects = new EffectFactory[count];
        for (int i = 0; i < count; i++)
        {
            effect.effects[i] = template.effects[i] != null ? template.effects[i].GetCopy() : null;
        }
        return effect;
    }
}
