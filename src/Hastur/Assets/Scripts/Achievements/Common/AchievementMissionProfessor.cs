using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for completing the Professor's personal mission.
    /// </summary>
    [System.Serializable]
    public class AchievementMissionProfessor : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "COMPLETE_THE_PROFESSORS_PERSONAL_MISSION";
    }
}
