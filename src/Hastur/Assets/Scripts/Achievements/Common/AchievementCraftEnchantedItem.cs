using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for crafting an enchanted item.
    /// </summary>
    [System.Serializable]
    public class AchievementCraftEnchantedItem : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "CRAFT_AN_ENCHANTED_ITEM";
    }
}
