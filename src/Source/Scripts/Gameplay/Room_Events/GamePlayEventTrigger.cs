using UnityEngine;

namespace GamePlayEvents
{
    /// <summary>
    /// A room object that runs gameplay events (UseRoomObjectEventTrigger: when the player uses it)
    /// </summary>
    public class GamePlayEventTrigger : MonoBehaviour
    {
        [Tooltip("Запускаемые события")]
        public GamePlayEvent[] gamePlayEvents = new GamePlayEvent[0];

        /// <summary>
        /// Runs the events; sender (this trigger by default) gets their answers (IAnswerCallback)
        /// </summary>
        public void RunEvent(object sender = null)
        {
            if (sender == null)
            {
                sender = this;
            }

            foreach (var gamePlayEvent in gamePlayEvents)
            {
                if (gamePlayEvent != null)
                {
                    gamePlayEvent.Run(sender);
                }
            }
        }
    }
}
