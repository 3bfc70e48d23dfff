using UnityEngine;

namespace GamePlayEvents
{
    /// <summary>
    /// Shows a comics (a dialogue with pages and answers); the object that runs the event gets the answers' callbacks
    /// (IAnswerCallback).
    /// </summary>
    [CreateAssetMenu(fileName = "ComicsEvent", menuName = "GamePlayEvents/Comics Event")]
    public class ComicsEvent : GamePlayEvent
    {
        [Tooltip("Показываемый комикс")]
        public Comics comics;

        protected override bool Execute(object sender)
        {
            if (comics == null)
            {
                Debug.LogError($"ComicsEvent '{name}' has no comics");
                return false;
            }

            if (ComicsController.Instance == null)
            {
                Debug.LogError($"ComicsEvent '{name}': no ComicsController in the scene");
                return false;
            }

            ComicsController.Instance.RunComics(comics, sender);
            return true;
        }
    }
}
