/*
 * Serializable description of a character's outfit as a list of named clothing parts, each tagged
 * with a ClothesType, plus a hands skin. GetDefault picks a fixed starting outfit per playable
 * character.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

[Serializable]
public class PlayerSkinData
{
    public SkinData[] skinItems;

    public HandsSkin hands;

    public PlayerSkinData(SkinData[] items, HandsSkin hands)
    {
        skinItems = items;
        this.hands = hands;
    }

    /// <summary>
    /// The default argument MummyPrologue has no case of its own and falls to the default branch,
    /// getting no clothing parts.
    /// </summary>
    public static PlayerSkinData GetDefault(CharacterType character = CharacterType.MummyPrologue)
    {
        SkinData[] items = null;
        
        switch (character)
        {
            // Three of the five parts are typed Legs: the leg piece and both shoe pieces.
            case CharacterType.Detective: items = new SkinData[5]
            {
                new SkinData("Head", ClothesType.Head),
                new SkinData("Body_Defold", ClothesType.Body),
                new SkinData("Leg_Defold", ClothesType.Legs),
                new SkinData("Shoes_Up_Left", ClothesType.Legs),
                new SkinData("Shoes_Up_Right", ClothesType.Legs)
            }; 
                break;
            // Two parts share the Body type, the base body and the bathrobe.
            case CharacterType.Professor: items = new SkinData[5]
            {
                new SkinData("Head", ClothesType.Head),
                new SkinData("Body_Defold", ClothesType.Body),
                new SkinData("Leg_Defold", ClothesType.Legs),
                new SkinData("Bollons", ClothesType.Backpack),
                new SkinData("Bathrobe", ClothesType.Body)  
            }; 
                break;
            case CharacterType.Witch: items = new SkinData[3]
            {
                new SkinData("Head_Default", ClothesType.Head),
                new SkinData("Body_Default", ClothesType.Body),
                new SkinData("Leg_Default", ClothesType.Legs)
            }; 
                break;
            case CharacterType.Veteran: items = new SkinData[3]
            {
                new SkinData("Leg_1", ClothesType.Legs),
                new SkinData("Body_1", ClothesType.Body),
                new SkinData("Head", ClothesType.Head),
            };
                break;
            case CharacterType.Alienist: items = new SkinData[3]
            {
                new SkinData("Hat_Default", ClothesType.Head),
                new SkinData("Body_Default", ClothesType.Body),
                new SkinData("Leg_Default", ClothesType.Legs)
            };
                break;
            // Medium is the only character here with four parts, adding an umbrella typed as
            // Backpack.
            case CharacterType.Medium: items = new SkinData[4]
            {
                new SkinData("Head_Default", ClothesType.Head),
                new SkinData("Dress_Default", ClothesType.Body),
                new SkinData("Leg_Default", ClothesType.Legs),
                new SkinData("Umbrell_Default", ClothesType.Backpack)
            }; 
                break;
            // Unlisted characters get an empty array, so skinItems is never null from this
            // factory.
            default: items = new SkinData[0];
                break;
        }

        // Every character, whatever its outfit, gets Soldier hands.
        return new PlayerSkinData(items, HandsSkin.Soldier);
    }
}

[Serializable]
public class SkinData
{
    public string name;
    public ClothesType type;

    public SkinData(string name, ClothesType type)
    {
        this.name = name;
        this.type = type;
    }
}
