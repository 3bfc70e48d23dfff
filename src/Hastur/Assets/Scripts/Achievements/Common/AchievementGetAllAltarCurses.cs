using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for getting all kinds of altar curses in one go.
    /// </summary>
    [System.Serializable]
    public class AchievementGetAllAltarCurses : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "GET_ALL_KINDS_OF_ALTAR_CURSES_IN_ONE_GO";
    }
}
