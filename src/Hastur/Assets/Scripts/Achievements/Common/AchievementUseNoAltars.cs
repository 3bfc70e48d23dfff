using Achievements;
using UnityEngine;

namespace Achievements
{
    /// <summary>
    /// The achievement for completing the game without using any altars.
    /// </summary>
    [System.Serializable]
    public class AchievementUseNoAltars : Achievement
    {
        /// <summary>
        /// Set by any altar use. Only ResetAltarUsageMark or Unlock clears it.
        /// </summary>
        [SerializeField] private bool altarIsUsed;
        public override string Id => "COMPLETE_THE_GAME_WITHOUT_USING_ANY_ALTARS";

        /// <summary>
        /// Stores that an altar was used at least once this session.
        /// </summary>
        public void MarkAltarUsage()
        {
            altarIsUsed = true;
            SaveSystem.SaveAchievements(AchievementsController.achievements);
        }

        /// <summary>
        /// Unmarkes that the player used any altars.
        /// Should be called once the game is exited or command New Game is entered.
        /// </summary>
        public void ResetAltarUsageMark()
        {
            altarIsUsed = false;
            SaveSystem.SaveAchievements(AchievementsController.achievements);
        }

        /// <summary>
        /// Unlocks the achievement if no altars were used this game.
        /// To be called after the final credits
        /// </summary>
        public void UnlockIfNoAltarsUsed()
        {
            // Any altar use since the last reset blocks the unlock.
            if (altarIsUsed) return;
            Unlock();
        }
        
        public override void Unlock()
        {
            // Cleared before base.Unlock so that its save stores the cleared mark.
            altarIsUsed = false;
            base.Unlock();
        }
    }
}
