using System;
using UnityEngine;
using StorePlatfroms;

namespace Achievements
{
    /// <summary>
    /// Base class for achievements.
    /// </summary>
    [Serializable]
    public abstract class Achievement
    {
        /// <summary>
        /// Str id for the store platform
        /// </summary>
        public abstract string Id { get; }

        /// <summary>
        /// Is the achievement unlocked.
        /// </summary>
        [SerializeField]
        protected bool isUnlocked;

        /// <summary>
        /// Is the achievement unlocked.
        /// </summary>
        public virtual bool IsUnlocked => isUnlocked;

        /// <summary>
        /// Unlock the achievement for the player.
        /// </summary>
        public virtual void Unlock()
        {
            // Sets the flag before the save so the stored data records the unlock. Nothing stops
            // repeat calls from reaching the platform and the save again.
            isUnlocked = true;
            StorePlatformManager.UnlockAchievement(Id);
            // Saves the whole set through AchievementsController, so Initialize must have run
            // first.
            SaveSystem.SaveAchievements(AchievementsController.achievements);
        }
    }
}
