using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for completing the Veteran's personal mission.
    /// </summary>
    [System.Serializable]
    public class AchievementMissionVeteran : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "COMPLETE_THE_VETERANS_PERSONAL_MISSION";
    }
}
