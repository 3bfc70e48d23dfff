/*
 * Converts save data between objects and JSON with JsonUtility and passes the text to the
 * ISaveSystem in saveSystem, which must be assigned before any call. Every loader falls back to
 * the type's GetDefault when the text is empty or parsing throws. A missing, blank or corrupt file
 * therefore gives a default object instead of an error. Player profiles are stored and selected by
 * profileSettings.profileName.
 */
using Achievements;
using GameAchievements;
using UnityEngine;

public static class SaveSystem
{
    public static ISaveSystem saveSystem;
    /// <summary>
    /// PlayerPrefs key holding the app version seen at the last compatibility check.
    /// </summary>
    const string lastVersionKey = "lastLaunchedAppVersion";

    public static GlobalSettingsData LoadGlobalSettings()
    {
        string textData = saveSystem.LoadGlobalSettingsTextData();

        if (string.IsNullOrEmpty(textData))
        {
            return GlobalSettingsData.GetDefault();
        }

        GlobalSettingsData data;

        try
        {
            // Only a parse exception falls back to defaults. Valid JSON that lacks some fields
            // still loads, and those fields keep their initial values.
            data = JsonUtility.FromJson<GlobalSettingsData>(textData);
        }
        catch
        {
            return GlobalSettingsData.GetDefault();
        }

        return data;
    }

    public static AchievementsData LoadAchievements()
    {
        string textData = saveSystem.LoadAchievementsTextData();

        if (string.IsNullOrEmpty(textData))
        {
            return AchievementsData.GetDefault();
        }

        AchievementsData data;

        try
        {
            data = JsonUtility.FromJson<AchievementsData>(textData);
        }
        catch
        {
            return AchievementsData.GetDefault();
        }

        return data;
    }

    public static PlayerProfileData LoadUserProfile(string profileName)
    {
        // A null or empty name returns defaults without touching storage.
        if (string.IsNullOrEmpty(profileName))
        {
            return PlayerProfileData.GetDefault();
        }

        string textData = saveSystem.LoadPlayerProfileTextData(profileName);

        if (string.IsNullOrEmpty(textData))
        {
            return PlayerProfileData.GetDefault();
        }

        PlayerProfileData data;

        try
        {
            data = JsonUtility.FromJson<PlayerProfileData>(textData);
        }
        catch
        {
            return PlayerProfileData.GetDefault();
        }

        return data;
    }

    public static PlayerProfileData LoadUserCurrentProfile()
    {
        // Reads the profile named by the hash that SaveCurrentPlayerProfileHash stored.
        string textData = saveSystem.LoadPlayerCurrentProfileTextData();
        if (string.IsNullOrEmpty(textData))
        {
            // When no current profile exists, the override file is tried only if
            // Config.useSaveOverride is set; otherwise defaults are returned.
            if (Config.useSaveOverride)
            {
                textData = saveSystem.LoadOverridePlayerProfileTextData();
                if (string.IsNullOrEmpty(textData))
                {
                    return PlayerProfileData.GetDefault();
                }
            }
            else
            {
                return PlayerProfileData.GetDefault();
            }
        }

        PlayerProfileData data;

        try
        {
            data = JsonUtility.FromJson<PlayerProfileData>(textData);
        }
        catch
        {
            return PlayerProfileData.GetDefault();
        }

        return data;
    }

    public static GameAchievementsData LoadGameAchievements()
    {
        string textData = saveSystem.LoadGameAchievementsData();

        if (string.IsNullOrEmpty(textData))
        {
            return GameAchievementsData.GetDefault();
        }

        GameAchievementsData data;

        try
        {
            data = JsonUtility.FromJson<GameAchievementsData>(textData);
        }
        catch
        {
            return GameAchievementsData.GetDefault();
        }

        return data;
    }

    /// <summary>
    /// Returns true only when the stored version equals Application.version. Otherwise it records
    /// the current version and returns false, so after an update the first call gives false and the
    /// next gives true.
    /// </summary>
    private static bool IsSavesCompatible()
    {
        if (PlayerPrefs.HasKey(lastVersionKey)
            && PlayerPrefs.GetString(lastVersionKey) == Application.version)
        {
            return true;
        }
        else
        {
            PlayerPrefs.SetString(lastVersionKey, Application.version);
            return false;
        }
    }

    public static void SaveGlobalSettings(GlobalSettingsData globalSettingsData)
    {
        string textData = JsonUtility.ToJson(globalSettingsData);

        saveSystem.SaveGlobalSettingsTextData(textData);
    }

    public static void SaveAchievements(AchievementsData achievementsData)
    {
        string textData = JsonUtility.ToJson(achievementsData);

        saveSystem.SaveAchievementsTextData(textData);
    }

    public static void SavePlayerProfileData(PlayerProfileData playerProfileData)
    {
        string textData = JsonUtility.ToJson(playerProfileData);

        // The file name comes from profileSettings.profileName, so renaming a profile writes to a
        // different file.
        saveSystem.SavePlayerProfileTextData(playerProfileData.profileSettings.profileName, textData);
    }

    public static void SaveGameAchievementsData(GameAchievementsData gameAchievementsData)
    {
        string textData = JsonUtility.ToJson(gameAchievementsData);

        saveSystem.SaveGameAchievementsData(textData);
    }

    /// <summary>
    /// Call this with the same profile as SavePlayerProfileData so that LoadUserCurrentProfile
    /// finds its file.
    /// </summary>
    public static void SaveCurrentPlayerProfileHash(PlayerProfileData playerProfileData)
    {
        saveSystem.SaveCurrentPlayerProfileHash(playerProfileData.profileSettings.profileName);
    }
}
