using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for completing the Witch's personal mission.
    /// </summary>
    [System.Serializable]
    public class AchievementMissionWitch : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "COMPLETE_THE_WITCH_PERSONAL_MISSION";
    }
}
