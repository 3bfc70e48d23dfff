using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for crafting first item at a workbench.
    /// </summary>
    [System.Serializable]
    public class AchievementCraftFirstItem : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "CRAFT_YOUR_FIRST_ITEM_AT_A_WORKBENCH";
    }
}
