using System;
using UnityEngine;

namespace GamePlayEvents
{
    /// <summary>
    /// A dialog of the dialog window (UIDialogWindow): title, message (its parts split by '®' are shown one after
    /// another), portraits and the answers to choose from.
    /// </summary>
    [Serializable]
    public class DialogProperty
    {
        [Tooltip("Id заголовка")]
        public int labelId;
        [Tooltip("Id текста сообщения (части разделяются символом ®)")]
        public int messageId;
        [Tooltip("Портрет справа")]
        public Sprite right;
        [Tooltip("Фон")]
        public Sprite back;
        [Tooltip("Ответы")]
        public DialogAnswer[] answers = new DialogAnswer[0];
    }

    /// <summary>
    /// One answer of a dialog: shown when its inventory condition holds; choosing it runs its events and sends its
    /// callback message to the object that started the dialog.
    /// </summary>
    [Serializable]
    public class DialogAnswer
    {
        [Tooltip("Id текста ответа")]
        public int answerId;
        [Tooltip("Условие показа ответа: деньги, интеллект, предметы у игрока")]
        public DialogInventoryData inventroyCondition = new DialogInventoryData();
        [Tooltip("Сообщение объекту, начавшему диалог (IAnswerCallback)")]
        public string callback;
        [Tooltip("События, запускаемые ответом")]
        public GamePlayEvent[] events = new GamePlayEvent[0];
    }

    /// <summary>
    /// What the player must have for a dialog answer to be offered
    /// </summary>
    [Serializable]
    public class DialogInventoryData
    {
        public int money;
        public int intelligence;
        [Tooltip("Нужный предмет (нет - без предмета)")]
        public ItemData item;
        [Tooltip("Количество нужного предмета")]
        public int count = 1;
    }
}
