using UnityEngine;

namespace GamePlayEvents
{
    /// <summary>
    /// Opens the dialog window with a dialog; the object that runs the event gets the chosen answer's callback
    /// (IAnswerCallback).
    /// </summary>
    [CreateAssetMenu(fileName = "DialogEvent", menuName = "GamePlayEvents/Dialog Event")]
    public class DialogEvent : GamePlayEvent
    {
        public DialogProperty dialog = new DialogProperty();

        protected override bool Execute(object sender)
        {
            if (GameplayUIManager.Inst == null)
            {
                return false;
            }

            EventDialogManager.StartDialog(dialog, sender);
            return true;
        }
    }
}
