using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Colour and text of the floating text shown over a unit when an effect is put on it or it is immune to one
/// (EffectsManager.ShowUITextOnNewEffect / ShowImmunityMessage). The colour is the effect's own (also the tint of the
/// unit while the effect lasts, FXEventSystem). A text id of 0 means no text: the localisation table of these sources
/// holds no effect names, so every id here is 0 until it does.
/// </summary>
public static class VFXTextHelper
{
    private class VFXTextColor : IVFXTextColor
    {
        public VFXTextColor(Color color, int idText = 0, int idTextDecl = 0)
        {
            TextColor = color;
            IdText = idText;
            IdTextDecl = idTextDecl;
        }

        public Color TextColor { get; }
        public int IdText { get; }
        public int IdTextDecl { get; }
    }

    private static readonly VFXTextColor Neutral = new VFXTextColor(Color.white);
    private static readonly VFXTextColor StatUp = new VFXTextColor(new Color(0.35f, 0.9f, 0.35f));
    private static readonly VFXTextColor StatDown = new VFXTextColor(new Color(0.9f, 0.3f, 0.3f));
    private static readonly VFXTextColor Curse = new VFXTextColor(new Color(0.6f, 0.3f, 0.85f));
    private static readonly VFXTextColor Trauma = new VFXTextColor(new Color(0.8f, 0.2f, 0.2f));

    private static readonly Dictionary<EffectVisualType, VFXTextColor> byEffect = new Dictionary<EffectVisualType, VFXTextColor>
    {
        { EffectVisualType.Acid, new VFXTextColor(new Color(0.75f, 0.9f, 0.2f)) },
        { EffectVisualType.Fire, new VFXTextColor(new Color(1f, 0.55f, 0.15f)) },
        { EffectVisualType.Poison, new VFXTextColor(new Color(0.3f, 0.8f, 0.25f)) },
        { EffectVisualType.Mental, new VFXTextColor(new Color(0.7f, 0.35f, 0.9f)) },
        { EffectVisualType.Electrical, new VFXTextColor(new Color(0.4f, 0.85f, 1f)) },
        { EffectVisualType.Ice, new VFXTextColor(new Color(0.6f, 0.85f, 1f)) },
        { EffectVisualType.Bleeding, new VFXTextColor(new Color(0.85f, 0.1f, 0.1f)) },
        { EffectVisualType.Debuff, new VFXTextColor(new Color(0.55f, 0.45f, 0.6f)) },
        { EffectVisualType.Stun, new VFXTextColor(new Color(1f, 0.9f, 0.3f)) },
        { EffectVisualType.Freeze, new VFXTextColor(new Color(0.5f, 0.75f, 1f)) },
        { EffectVisualType.Heal, new VFXTextColor(new Color(0.35f, 0.9f, 0.35f)) },
        { EffectVisualType.Improvement, new VFXTextColor(new Color(1f, 0.8f, 0.3f)) },
        { EffectVisualType.Invulnerability, new VFXTextColor(new Color(1f, 0.95f, 0.7f)) },
        { EffectVisualType.Invisibility, new VFXTextColor(new Color(0.7f, 0.7f, 0.75f)) },
        { EffectVisualType.Teleport, new VFXTextColor(new Color(0.55f, 0.45f, 1f)) },
        { EffectVisualType.Global, Curse }
    };

    public static IVFXTextColor GetVFXColorTextContainer(EffectVisualType type)
    {
        return byEffect.TryGetValue(type, out VFXTextColor container) ? container : Neutral;
    }

    public static IVFXTextColor GetVFXColorTextContainer(UnitStat stat, bool isPositive)
    {
        return isPositive ? StatUp : StatDown;
    }

    public static IVFXTextColor GetVFXColorTextContainer(GlobalEffectName name)
    {
        switch (name)
        {
            case GlobalEffectName.BrokenLeg:
            case GlobalEffectName.BrokenArm:
            case GlobalEffectName.InnerBleeding:
            case GlobalEffectName.Parasite:
                return Trauma;
            case GlobalEffectName.Common:
                return Neutral;
            default:
                return Curse;
        }
    }
}
