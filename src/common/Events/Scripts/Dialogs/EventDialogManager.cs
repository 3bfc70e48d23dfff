using UnityEngine;

namespace GamePlayEvents
{
    /// <summary>
    /// Runs the dialogs of the dialog window: StartDialog shows the window (the gameplay UI element DialogElementName)
    /// for a dialog, the window reads currentDialog and gives the chosen answer back to UseAnswer.
    /// </summary>
    public static class EventDialogManager
    {
        public const string DialogElementName = "Dialog";
        private const string BattleElementName = "Battle";

        public static DialogProperty currentDialog { get; private set; }

        private static object dialogStarter;

        public static void StartDialog(DialogProperty dialog, object sender = null)
        {
            if (dialog == null)
            {
                Debug.LogError("EventDialogManager: dialog is null");
                return;
            }

            if (GameplayUIManager.Inst == null)
            {
                Debug.LogError("EventDialogManager: no gameplay UI to show the dialog");
                return;
            }

            currentDialog = dialog;
            dialogStarter = sender;
            GameplayUIManager.Inst.ShowUIElement(DialogElementName);
        }

        /// <summary>
        /// Closes the dialog, then runs the answer's events and sends its callback to the dialog's starter
        /// </summary>
        public static void UseAnswer(DialogAnswer answer)
        {
            object starter = dialogStarter;

            currentDialog = null;
            dialogStarter = null;

            if (GameplayUIManager.Inst != null)
            {
                GameplayUIManager.Inst.ShowUIElement(BattleElementName);
            }

            if (answer == null)
            {
                return;
            }

            if (answer.events != null)
            {
                foreach (var gamePlayEvent in answer.events)
                {
                    if (gamePlayEvent != null)
                    {
                        gamePlayEvent.Run(starter);
                    }
                }
            }

            if (!string.IsNullOrEmpty(answer.callback))
            {
                (starter as IAnswerCallback)?.Call(answer.callback);
            }
        }
    }
}
