/*
 * Loads the saved achievement data once and keeps it in a static property that every achievement's
 * save calls write back, then lets other code look achievements up by their store id. Initialize
 * must run before GetById or any achievement method that saves, since both read the static state
 * it sets; until then the array is null and achievements has no value.
 */
namespace Achievements
{
    /// <summary>
    /// Provides operations related to achievements. 
    /// </summary>
    public static class AchievementsController
    {
        /// <summary>
        /// All the achievements.
        /// </summary>
        private static Achievement[] allAchievements;

        /// <summary>
        /// Achievements we have.
        /// </summary>
        public static AchievementsData achievements { get; private set; }

        /// <summary>
        /// Initializes the controller.
        /// </summary>
        public static void Initialize()
        {
            achievements = SaveSystem.LoadAchievements();
            // Lists the 28 achievement objects held by the loaded data so GetById can search them;
            // the order here is only the search order.
            allAchievements = new Achievement[]
            {
                achievements.getCrazy,
                achievements.defeatUbboSathla,
                achievements.defeatAtlachNacha,
                achievements.defeatArtist,

                achievements.getGameEnding1,
                achievements.getGameEnding2,
                achievements.getGameEnding3,
                achievements.getGameEnding4,

                achievements.missionDetective,
                achievements.missionProfessor,
                achievements.missionWitch,
                achievements.missionVeteran,
                achievements.missionMedium,
                achievements.missionAlienist,

                achievements.craftFirstItem,
                achievements.get1MMoney,
                achievements.get1MInfo,
                achievements.craftEnchantedItem,
                achievements.craftLevel3Weapon,

                achievements.useNoAltars,
                achievements.getAllAltarCurses,
                achievements.eat1KChocolates,

                achievements.findAllBlueprints,
                achievements.findAllMinievents,
                achievements.craftAllEnchantedClothing,
                achievements.findAllArtistObjects,

                achievements.helpAllCats,
                achievements.driveCrazyEveryCharacter,
            };
            
            // Writes the loaded data straight back through the save system.
            SaveSystem.SaveAchievements(achievements);
        }

        /// <summary>
        /// Searching for an achievement by id.
        /// </summary>
        /// <param name="id">Achievement's id.</param>
        /// <returns>Achievement.</returns>
        public static Achievement GetById(string id)
        {
            // Linear search; the first achievement whose Id equals the string exactly, case
            // included, is returned, and an id that matches none gives null.
            foreach (Achievement item in allAchievements)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
