using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for crafting level 3 weapon.
    /// </summary>
    [System.Serializable]
    public class AchievementCraftLevel3Weapon : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "CRAFT_A_LEVEL_3_WEAPON";
    }
}
