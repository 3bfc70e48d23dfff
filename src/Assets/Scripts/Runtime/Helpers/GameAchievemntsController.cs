/*
 * Static holder for game-achievement data. LoadData fills data from SaveSystem, and SaveData
 * writes it, creating defaults first if nothing was loaded.
 */
using UnityEngine;
using SavePlayerCache = GameAchievements.GameAchievementsData;

public static class GameAchievemntsController
{
    public static SavePlayerCache data;

    public static void LoadData()
    {
        data = SaveSystem.LoadGameAchievements();
    }

    public static void SaveData()
    {
        if (data == null)
        {
            data = SavePlayerCache.GetDefault();
        }

        SaveSystem.SaveGameAchievementsData(data);
    }
}
