/*
 * Serializable bag of sprite fields, one icon per effect, filled in the inspector of whichever
 * component embeds it. The class holds no logic, and blank lines group the damage-type, status,
 * positive, injury, other and curse icons.
 */
using System;

using UnityEngine;

[Serializable]
public class UIEffectIconHolder
{
    /// <summary>
    /// Unity stores serialized values by field name, so renaming a field here loses the sprite
    /// assigned to it in the inspector.
    /// </summary>
    public Sprite acidEffectIcon;
    public Sprite fireEffectIcon;
    public Sprite poisonEffectIcon;
    public Sprite mentalEffectIcon;
    public Sprite electricalEffectIcon;
    public Sprite iceEffectIcon;

    public Sprite bleedingIcon;
    public Sprite stunIcon;
    public Sprite debuffEffectIcon;

    public Sprite healEffectIcon;
    public Sprite improvementEffectIcon;
    public Sprite invulnerabilityEffectIcon;
    public Sprite invisibilityEffectIcon;

    public Sprite BrokenLegEffectIcon;
    public Sprite BrokenArmEffectIcon;
    public Sprite InnerBleedingEffectIcon;
    public Sprite ParasiteEffectIcon;

    public Sprite MadnessEffectIcon;
    public Sprite SmokeEffectIcon;

    public Sprite AtlachNachaCurseIcon;
    public Sprite DagonCurseIcon;
    public Sprite CthulhuCurseIcon;
    public Sprite NodensCurseIcon;
    public Sprite NyarlahothepCurseIcon;
    public Sprite UbboSatthlaCurseIcon;
    public Sprite ShubNigghurathCurseIcon;
    public Sprite AzathothCurseIcon;
}
