using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for going crazy.
    /// </summary>
    [System.Serializable]
    public class AchievementGetCrazy : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "GET_CRAZY";
    }
}
