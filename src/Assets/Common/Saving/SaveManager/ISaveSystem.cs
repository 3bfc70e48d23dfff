/*
 * Contract for loading and saving text data for global settings, achievements, player profiles and
 * game achievements, with profile calls taking a profile name and SaveCurrentPlayerProfileHash
 * also taking one. GameAchievementKeys holds two constant key strings for game achievement
 * entries.
 */
using UnityEngine;

public interface ISaveSystem
{
    string LoadGlobalSettingsTextData();
    string LoadAchievementsTextData();
    string LoadPlayerProfileTextData(string profileName);
    string LoadPlayerCurrentProfileTextData();
    string LoadOverridePlayerProfileTextData();
    string LoadGameAchievementsData();
    void SaveGlobalSettingsTextData(string data);
    void SaveAchievementsTextData(string data);
    void SavePlayerProfileTextData(string profileName, string data);
    void SaveGameAchievementsData(string data);
    void SaveCurrentPlayerProfileHash(string profileName);
}

public static class GameAchievementKeys {
    public const string isFirstEnterSaveRoom = "isFirstEnterSaveRoom";
    public const string legenderyPortalState = "legenderyPortalState";
}
