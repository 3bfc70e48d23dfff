using System;
using UnityEngine;

/// <summary>
/// Icons of the three spells of a character on the battle HUD, per spell state (ready, cooling down, blocked).
/// </summary>
[Serializable]
public class CharacterSpellsIcons
{
    public Sprite skill0_default;
    public Sprite skill0_cooldown;
    public Sprite skill0_blocked;

    public Sprite skill1_default;
    public Sprite skill1_cooldown;
    public Sprite skill1_blocked;

    public Sprite skill2_default;
    public Sprite skill2_cooldown;
    public Sprite skill2_blocked;
}
