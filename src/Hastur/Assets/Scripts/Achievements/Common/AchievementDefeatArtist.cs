using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for defeating the Artist.
    /// </summary>
    [System.Serializable]
    public class AchievementDefeatArtist : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "DEFEAT_THE_ARTIST";
    }
}
