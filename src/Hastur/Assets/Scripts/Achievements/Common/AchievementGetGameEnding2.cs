using Achievements;

namespace Achievements
{
    /// <summary>
    /// The achievement for getting the game ending named "Call for help".
    /// </summary>
    [System.Serializable]
    public class AchievementGetGameEnding2 : Achievement
    {
        /// <summary>
        /// Sent to the store platform on unlock and matched by GetById.
        /// </summary>
        public override string Id => "GET_THE_GAME_ENDING_2";
    }
}
