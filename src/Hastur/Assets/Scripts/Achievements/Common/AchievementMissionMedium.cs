using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for completing the Medium's personal mission.
    /// </summary>
    [System.Serializable]
    public class AchievementMissionMedium : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "COMPLETE_THE_MEDIUMS_PERSONAL_MISSION";
    }
}
