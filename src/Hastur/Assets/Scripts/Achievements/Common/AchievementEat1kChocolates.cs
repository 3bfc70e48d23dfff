using Achievements;
using UnityEngine;

namespace Achievements
{
    /// <summary>
    /// The achievement for eating 1000 chocolates.
    /// </summary>
    [System.Serializable]
    public class AchievementEat1kChocolates : Achievement
    {
        private const int TargetCount = 1000;
        /// <summary>
        /// Keeps counting past 1000 and is saved on every increment.
        /// </summary>
        [SerializeField] private int consumedBarsCount;
        public override string Id => "EAT_1000_CHOCOLATES";

        /// <summary>
        /// Stores that KitKatBar was consumed. 
        /// </summary>
        public void IncreaseConsumedBarsCounter()
        {
            consumedBarsCount += 1;
            SaveSystem.SaveAchievements(AchievementsController.achievements);
        }

        /// <summary>
        /// Unlock the achievement if 1000 chocolate bars were eaten. 
        /// </summary>
        public void UnlockIfTargetCountReached()
        {
            if (consumedBarsCount < TargetCount) return;
            Unlock();
        }
        
        public override void Unlock()
        {
            // Raised before base.Unlock saves, so any unlock leaves the stored count at 1000 or
            // more.
            if (consumedBarsCount < TargetCount) consumedBarsCount = TargetCount;
            base.Unlock();
        }
    }
}
