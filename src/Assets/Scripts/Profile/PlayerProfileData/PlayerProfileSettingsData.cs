/*
 * Serializable profile settings. The default uses the name Unnamed_Player with MummyPrologue
 * selected, leaving isCharacterSelected false and difficulty at the enum's default value.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

[Serializable]
public class PlayerProfileSettingsData
{
    public const string DefaultName = "Unnamed_Player";
    
    public string profileName;
    public CharacterType characterSelected;
    public bool isCharacterSelected;
    public GameDifficultyType gameDifficultyType;

    public static PlayerProfileSettingsData GetDefaultUserProfileData()
    {
        var characterType = CharacterType.MummyPrologue;

        var data = new PlayerProfileSettingsData
        {
            profileName = DefaultName,
            characterSelected = characterType
        };

        return data;
    }
}
