using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for defeating the Atlach-Nacha.
    /// </summary>
    [System.Serializable]
    public class AchievementDefeatAtlachNacha : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "DEFEAT_ATLACH_NACHA";
    }
}
