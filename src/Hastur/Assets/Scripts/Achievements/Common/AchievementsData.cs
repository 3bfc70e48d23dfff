using Achievements;
using UnityEngine;

namespace Achievements
{
    /// <summary>
    /// Data structure for saving achievements. 
    /// </summary>
    [System.Serializable]
    public class AchievementsData
    {
        /// <summary>
        /// Get Crazy.
        /// </summary>
        public AchievementGetCrazy getCrazy;

        /// <summary>
        /// Defeat Ubbo Sathla.
        /// </summary>
        public AchievementDefeatUbboSathla defeatUbboSathla;

        /// <summary>
        /// Defeat Atlach-Nacha.
        /// </summary>
        public AchievementDefeatAtlachNacha defeatAtlachNacha;

        /// <summary>
        /// Defeat the Artist.
        /// </summary>
        public AchievementDefeatArtist defeatArtist;

        /// <summary>
        /// Get the game ending named "Being born".
        /// </summary>
        public AchievementGetGameEnding1 getGameEnding1;

        /// <summary>
        /// Get the game ending named "Call for help".
        /// </summary>
        public AchievementGetGameEnding2 getGameEnding2;

        /// <summary>
        /// Get the game ending named "Prayer".
        /// </summary>
        public AchievementGetGameEnding3 getGameEnding3;

        /// <summary>
        /// Get the game ending named "The game is set for a long time".
        /// </summary>
        public AchievementGetGameEnding4 getGameEnding4;

        /// <summary>
        /// Complete the Detective's personal mission.
        /// </summary>
        public AchievementMissionDetective missionDetective;

        /// <summary>
        /// Complete the Professor's personal mission.
        /// </summary>
        public AchievementMissionProfessor missionProfessor;

        /// <summary>
        /// Complete the Witch's personal mission.
        /// </summary>
        public AchievementMissionWitch missionWitch;

        /// <summary>
        /// Complete the Veteran's personal mission.
        /// </summary>
        public AchievementMissionVeteran missionVeteran;

        /// <summary>
        /// Complete the Medium's personal mission.
        /// </summary>
        public AchievementMissionMedium missionMedium;

        /// <summary>
        /// Complete the Alienist's personal mission.
        /// </summary>
        public AchievementMissionAlienist missionAlienist;

        /// <summary>
        /// Craft your first item at a workbench.
        /// </summary>
        public AchievementCraftFirstItem craftFirstItem;

        /// <summary>
        /// Accumulate 1,000,000 money.
        /// </summary>
        public AchievementGet1mMoney get1MMoney;

        /// <summary>
        /// Accumulate 1,000,000 info.
        /// </summary>
        public AchievementGet1mInfo get1MInfo;

        /// <summary>
        /// Craft an enchanted item.
        /// </summary>
        public AchievementCraftEnchantedItem craftEnchantedItem;

        /// <summary>
        /// Craft a Level 3 weapon.
        /// </summary>
        public AchievementCraftLevel3Weapon craftLevel3Weapon;

        /// <summary>
        /// Drive every character crazy at least once.
        /// </summary>
        public AchievementDriveCrazyEveryCharacter driveCrazyEveryCharacter;

        /// <summary>
        /// Complete the game without using any altars.
        /// </summary>
        public AchievementUseNoAltars useNoAltars;

        /// <summary>
        /// Get all kinds of altar curses in one go.
        /// </summary>
        public AchievementGetAllAltarCurses getAllAltarCurses;

        /// <summary>
        /// Find every blueprint.
        /// </summary>
        public AchievementFindAllBlueprints findAllBlueprints;

        /// <summary>
        /// Find every minievent.
        /// </summary>
        public AchievementFindAllMinievents findAllMinievents;

        /// <summary>
        /// Craft all enchanted clothing items for at least one character.
        /// </summary>
        public AchievementCraftAllEnchantedClothing craftAllEnchantedClothing;

        /// <summary>
        /// Find every object that belonged to the Artist.
        /// </summary>
        public AchievementFindAllArtistObjects findAllArtistObjects;

        /// <summary>
        /// Help every cat you find.
        /// </summary>
        public AchievementHelpAllCats helpAllCats;

        /// <summary>
        /// Eat 1000 chocolates.
        /// </summary>
        public AchievementEat1kChocolates eat1KChocolates;

        /// <summary>
        /// Creates default achievements data.
        /// </summary>
        /// <returns>Default achievements data.</returns>
        public static AchievementsData GetDefault()
        {
            // Every achievement starts locked with no recorded progress. The blueprint, clothing
            // and minievent constructors call Resources.Load, so this must run on Unity's main
            // thread with those assets present. A list that fails to load only logs an error and
            // leaves that achievement with fewer entries, or none. The progress arrays all use the
            // same id and flag pair layout, with odd slots starting as "". Every field assigned
            // here must also appear in the array built by AchievementsController.Initialize,
            // otherwise GetById cannot return it.
            AchievementsData data = new AchievementsData()
            {
                getCrazy = new AchievementGetCrazy(),
                defeatUbboSathla = new AchievementDefeatUbboSathla(),
                defeatAtlachNacha = new AchievementDefeatAtlachNacha(),
                defeatArtist = new AchievementDefeatArtist(),

                getGameEnding1 = new AchievementGetGameEnding1(),
                getGameEnding2 = new AchievementGetGameEnding2(),
                getGameEnding3 = new AchievementGetGameEnding3(),
                getGameEnding4 = new AchievementGetGameEnding4(),

                missionDetective = new AchievementMissionDetective(),
                missionProfessor = new AchievementMissionProfessor(),
                missionWitch = new AchievementMissionWitch(),
                missionVeteran = new AchievementMissionVeteran(),
                missionMedium = new AchievementMissionMedium(),
                missionAlienist = new AchievementMissionAlienist(),

                craftFirstItem = new AchievementCraftFirstItem(),
                get1MMoney = new AchievementGet1mMoney(),
                get1MInfo = new AchievementGet1mInfo(),
                craftEnchantedItem = new AchievementCraftEnchantedItem(),
                craftLevel3Weapon = new AchievementCraftLevel3Weapon(),

                useNoAltars = new AchievementUseNoAltars(),
                getAllAltarCurses = new AchievementGetAllAltarCurses(),

                findAllBlueprints = new AchievementFindAllBlueprints(),
                findAllMinievents = new AchievementFindAllMinievents(),
                eat1KChocolates = new AchievementEat1kChocolates(),

                craftAllEnchantedClothing = new AchievementCraftAllEnchantedClothing(),
                findAllArtistObjects = new AchievementFindAllArtistObjects(),

                helpAllCats = new AchievementHelpAllCats(),
                driveCrazyEveryCharacter = new AchievementDriveCrazyEveryCharacter(),
            };

            // Returns a fresh instance on each call. Nothing is saved until
            // SaveSystem.SaveAchievements is called.
            return data;
        }
    }
}
