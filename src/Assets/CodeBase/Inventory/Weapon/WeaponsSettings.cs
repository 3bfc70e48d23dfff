/*
 * Settings asset holding the blank weapon used as the stat base, per subtype-and-rarity name ids,
 * and blueprint sprites and colours, all looked up by WeaponPartTools.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Weapons/WeaponsSettings", fileName = "WeaponsSettings", order = 1)] 
public class WeaponsSettings : ScriptableObject
{
    /// <summary>
    /// Its weaponParams are the starting stats that every assembled weapon merges its parts onto.
    /// </summary>
    public WeaponData weaponBlank;
    /// <summary>
    /// Searched by subtype and rarity together; when several entries match, the first one wins.
    /// </summary>
    public List<WeaponSettingsProps> guns = new List<WeaponSettingsProps>();
    public List<WeaponTypeBPIcons> blueprintTemplateSprites = new List<WeaponTypeBPIcons>();
    public List<RarityBPColor> blueprintTemplateColors = new List<RarityBPColor>();
}

public class WeaponParams
{
    public WeaponParams()
    {
    }
}


[System.Serializable]
public class WeaponSettingsProps
{
    public RangedWeaponSubtype type;
    public RarityType rarity;
    public int nameId;
}

[System.Serializable]
public class WeaponTypeBPIcons
{
    public RangedWeaponSubtype type;
    public Sprite back, ico;
}

[System.Serializable]
public class RarityBPColor
{
    public RarityType rarity;
    public Color color;
}
