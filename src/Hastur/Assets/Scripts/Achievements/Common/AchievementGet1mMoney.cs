using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for getting 1mln money.
    /// </summary>
    [System.Serializable]
    public class AchievementGet1mMoney : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "ACCUMULATE_1_000_000_MONEY";
    }
}
