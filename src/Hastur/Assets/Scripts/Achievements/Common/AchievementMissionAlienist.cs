using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for completing the Alienist's personal mission.
    /// </summary>
    [System.Serializable]
    public class AchievementMissionAlienist : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "COMPLETE_ALIENISTS_PERSONAL_MISSION";
    }
}
