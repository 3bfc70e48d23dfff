/// <summary>
/// Contract for equippable items: their effects, effect count, skin names and effect description.
/// </summary>
public interface IEquippable
{
    EffectContainer[] GetAllEffects();
    int GetEffectsCount();
    string[] SpineSkins { get; }
    string EffectsDescription { get; }
}
