/*
 * Serializable quest change: which quest, the status to switch it to, and whether it may complete
 * before being taken.
 */
using System;
using UnityEngine;

namespace GamePlayEvents {
    [Serializable]
    public struct QuestChangeSettings
    {
        public QuestProperty quest;
        [Tooltip("Состояние, на которое квест переключится")]
        public QuestStatus questState;
        [Tooltip("Квест можно будет завершить, даже если он еще не взят")]
        public bool ignoreActiveStateRequirement;
    }
}
