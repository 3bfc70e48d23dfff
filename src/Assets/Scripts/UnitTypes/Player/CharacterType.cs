using System;

/// <summary>
/// Playable investigators. Flags: items keep a mask of the characters that may use them (charactersMask).
/// </summary>
[Serializable]
[Flags]
public enum CharacterType
{
    Detective = 1,
    Professor = 2,
    Witch = 4,
    Veteran = 8,
    Medium = 16,
    Alienist = 32,
    MummyPrologue = 64
}

/// <summary>
/// Character picked for test scenes (ZoneManager.testCharacter); same values as CharacterType.
/// </summary>
[Serializable]
public enum CharacterTypeTest
{
    Detective = CharacterType.Detective,
    Professor = CharacterType.Professor,
    Witch = CharacterType.Witch,
    Veteran = CharacterType.Veteran,
    Medium = CharacterType.Medium,
    Alienist = CharacterType.Alienist,
    MummyPrologue = CharacterType.MummyPrologue
}
