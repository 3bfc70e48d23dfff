using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for defeating the Ubbo Sathla.
    /// </summary>
    [System.Serializable]
    public class AchievementDefeatUbboSathla : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "DEFEAT_UBBO_SATHLA";
    }
}
