/*
 * Builds and stores saved inventories. InventoryData holds equipped and bag item lists and gives
 * each playable character a starting equip set. ItemInventoryData is one saved item slot.
 * ItemInventoryStateData keeps an item's remaining armor, oxygen and ammo values, can be seeded
 * from an equippable item's passive stat effects, and can be read back per stat.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

[Serializable]
public class InventoryData
{
    public ItemInventoryData[] equip = new ItemInventoryData[0];
    public ItemInventoryData[] bag = new ItemInventoryData[0];

    /// <summary>
    /// The bag always starts empty; only equip depends on the character.
    /// </summary>
    public static InventoryData GetDefault(CharacterType character = CharacterType.MummyPrologue)
    {
        InventoryData data = new InventoryData();

        data.bag = new ItemInventoryData[0];

        ItemInventoryData[] items;

        switch (character)
        {
            case CharacterType.Detective:
                // The weapon comes from the id constructor and so keeps index 0; the grenade stack
                // is built field by field to sit at index 2 with amount 5.
                items = new ItemInventoryData[]
                {
                    new ItemInventoryData("Detective Shotgun Base"),
                    new ItemInventoryData()
                    {
                        itemId = "Grenade"
                        , amount = 5,
                        index = 2,
                        isOpen = true
                    }
                };
                break;
            case CharacterType.Professor:
                items = new ItemInventoryData[]
                {
                    new ItemInventoryData("Modulator Base")
                };
                break;
            case CharacterType.Witch:
                items = new ItemInventoryData[]
                {
                    new ItemInventoryData("Hatred Base"),
                    new ItemInventoryData()
                    {
                        itemId = "Bone",
                        amount = 20,
                        index = 2,
                        isOpen = true
                    }
                };
                break;
            case CharacterType.Veteran:
                items = new ItemInventoryData[]
                {
                    new ItemInventoryData("Sniper Rifle Base"),
                    new ItemInventoryData()
                    {
                        itemId = "VeteranTrap",
                        amount = 20,
                        index = 2,
                        isOpen = true
                    }
                };
                break;
            case CharacterType.Medium:
                items = new ItemInventoryData[]
                {
                    new ItemInventoryData("Medium Revolver Base")
                };
                break;
            case CharacterType.Alienist:
                items = new ItemInventoryData[]
                {
                    new ItemInventoryData("Convertor Base")
                };
                break;
            // MummyPrologue, which is also the default argument, lands here along with any other
            // unlisted type, so it starts with an empty equip array rather than null.
            default:
                items = new ItemInventoryData[0];
                break;
        }
        
        data.equip = items;

        return data;
    }
}

[Serializable]
public class ItemInventoryData
{
    public int index;
    public string itemId;
    public int amount;
    public bool isOpen;
    /// <summary>
    /// Each slot gets its own state instance, so slots never share armor or oxygen values unless
    /// one is assigned over another.
    /// </summary>
    public ItemInventoryStateData state = new ItemInventoryStateData();
    public bool isComposite;
    public string recipeId;
    public string[] childItems;

    public ItemInventoryData()
    {
    }

    /// <summary>
    /// Shorthand for a single open item: amount 1, isOpen true, index left at 0, no recipe or child
    /// items.
    /// </summary>
    public ItemInventoryData(string id)
    {
        this.itemId = id;
        this.amount = 1;
        this.isOpen = true;
    }
}

[Serializable]
public class ItemInventoryStateData
{
    public float armorResidual;
    public float armorLimit;
    public float oxygenResidual;
    public float oxygenLimit;
    public int ammoResidual;

    /// <summary>
    /// Copies the five values field by field into a new instance, so changing the copy leaves the
    /// source untouched.
    /// </summary>
    public ItemInventoryStateData GetCopy()
    {
        ItemInventoryStateData copy = new ItemInventoryStateData();
        copy.armorResidual = armorResidual;
        copy.armorLimit = armorLimit;
        copy.oxygenResidual = oxygenResidual;
        copy.oxygenLimit = oxygenLimit;
        copy.ammoResidual = ammoResidual;
        return copy;
    }
    
    public ItemInventoryStateData()
    {
    }

	/// <summary>
	/// Seeds the state from an item only when it implements IEquippable; any other item leaves
	/// every value at zero.
	/// </summary>
	public ItemInventoryStateData(ItemData item)
	{
        if (item is IEquippable equippable)
        {
            EffectContainer[] effectArray = equippable.GetAllEffects();
            // The loop is bounded by GetEffectsCount rather than the array length, so only the
            // first effectLength entries are read.
            int effectLength = equippable.GetEffectsCount();

            for (int i = 0; i < effectLength; i++)
            {
                EffectContainer effect = effectArray[i];

                if (effect.activationType == EffectActivationType.Passive)
                {
                    // Only passive effects whose factory produces a PassiveModifyStat are used;
                    // other passive effects yield null through the as cast and are skipped.
                    var passiveEffect = effect.passiveEffectFactory.GetEffect() as PassiveModifyStat;

                    if (passiveEffect != null)
                    {
                        // When several effects target the same stat, the later one overwrites the
                        // earlier value instead of adding to it.
                        SetDefaultValueForPassiveEffect(passiveEffect.stat, passiveEffect.value);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Covers only the four armor and oxygen stats; any other stat, ammo included, returns -1 as a
	/// not-tracked marker.
	/// </summary>
	public float GetPassiveEffectState(UnitStat type)
    {
        switch (type)
        {
            case UnitStat.Armor:
                return armorResidual;
            case UnitStat.ArmorLimit:
                return armorLimit;
            case UnitStat.Oxygen:
                return oxygenResidual;
            case UnitStat.OxygenLimit:
                return oxygenLimit;
        }

        return -1f;
    }

    /// <summary>
    /// Stats other than the four armor and oxygen ones are ignored, leaving the state unchanged.
    /// </summary>
    public void SetDefaultValueForPassiveEffect(UnitStat stat, float value)
    {
        switch (stat)
        {
            case UnitStat.Armor:
                armorResidual = value;
                break;
            case UnitStat.ArmorLimit:
                armorLimit = value;
                break;
            case UnitStat.Oxygen:
                oxygenResidual = value;
                break;
            case UnitStat.OxygenLimit:
                oxygenLimit = value;
                break;
        }
    }
}
