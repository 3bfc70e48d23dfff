/*
 * Serializable condition pairing a quest with the status it must have for an event to run.
 */
using System;
using UnityEngine;

namespace GamePlayEvents
{
    [Serializable]
    public struct QuestDepending
    {
        [Tooltip("Квест, состояние которого будем проверять")]
        public QuestProperty quest;
        [Tooltip("Состояние, которое должно быть соблюдено, чтобы ивент выполнился")]
        public QuestStatus requestedState;
    }
}
