/*
 * Serializable per-character save record of inventory, skin and main stat values, with default
 * factories built from the InventoryData and PlayerSkinData defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;

[Serializable]
public class CharacterSaveData
{
    public CharacterType character;
    public InventoryData inventory;
    public PlayerSkinData skin;
    /// <summary>
    /// Neither factory sets this, so new records keep a zero vector.
    /// </summary>
    public Vector3 mainStatsValues = Vector3.zero;

    public static CharacterSaveData GetDefault(CharacterType character)
    {
        var playerAll = new CharacterSaveData
        {
            character = character,
            inventory = InventoryData.GetDefault(character),
            skin = PlayerSkinData.GetDefault(character)
        };

        return playerAll;
    }

    /// <summary>
    /// The default list holds exactly one entry, for MummyPrologue; no other character is added
    /// here.
    /// </summary>
    public static List<CharacterSaveData> GetDefault()
    {
        var characters = new List<CharacterSaveData>();

        var character = new CharacterSaveData
        {
            character = CharacterType.MummyPrologue,
            inventory = InventoryData.GetDefault(CharacterType.MummyPrologue),
            skin = PlayerSkinData.GetDefault(CharacterType.MummyPrologue)
        };
        characters.Add(character);


        return characters;
    }
}
