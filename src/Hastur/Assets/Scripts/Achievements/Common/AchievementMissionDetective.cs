using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for completing the Detective's personal mission.
    /// </summary>
    [System.Serializable]
    public class AchievementMissionDetective : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "COMPLETE_THE_DETECTIVES_PERSONAL_MISSION";
    }
}
