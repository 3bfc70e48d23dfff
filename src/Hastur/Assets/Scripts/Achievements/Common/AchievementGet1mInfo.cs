using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for getting 1mln info.
    /// </summary>
    [System.Serializable]
    public class AchievementGet1mInfo : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "ACCUMULATE_1_000_000_INFO";
    }
}
