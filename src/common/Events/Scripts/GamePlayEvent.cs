using UnityEngine;

namespace GamePlayEvents
{
    /// <summary>
    /// A gameplay event asset run by rooms (on enter), units (on death), chests, items, crafting, quests and comics.
    /// It runs only when its quest conditions hold and, unless rerunnable, once per profile; when it takes place it
    /// switches the quests of questChanges. Subclasses do their own action in Execute.
    /// </summary>
    [CreateAssetMenu(fileName = "GamePlayEvent", menuName = "GamePlayEvents/Quest Change Event")]
    public class GamePlayEvent : ScriptableObject
    {
        [Tooltip("Событие можно запускать повторно")]
        public bool isRerunnable = true;
        [Tooltip("Состояния квестов, при которых событие выполняется")]
        public QuestDepending[] questDependings = new QuestDepending[0];
        [Tooltip("Квесты, которые переключает событие")]
        public QuestChangeSettings[] questChanges = new QuestChangeSettings[0];

        /// <summary>
        /// Runs the event. sender is the object that runs it (a unit, chest, trigger, comics starter...); events that
        /// answer back use it (IAnswerCallback, ISuccessfulQuestEvent...).
        /// </summary>
        public void Run(object sender = null)
        {
            if (!CanRun())
            {
                return;
            }

            if (!Execute(sender))
            {
                return;
            }

            MarkAsRun();
            ChangeQuests();
        }

        public bool CanRun()
        {
            if (!isRerunnable && WasRunOnce)
            {
                return false;
            }

            return AreQuestDependingsMet(questDependings);
        }

        /// <summary>
        /// The event's own action; false when it did not take place (its quest changes are not applied then)
        /// </summary>
        protected virtual bool Execute(object sender)
        {
            return true;
        }

        private bool WasRunOnce
        {
            get
            {
                var profile = PlayerProfileController.Profile;
                return profile != null && profile.notRerunnableButOnceRunEvents != null
                    && profile.notRerunnableButOnceRunEvents.Contains(this);
            }
        }

        private void MarkAsRun()
        {
            var profile = PlayerProfileController.Profile;
            if (isRerunnable || profile == null)
            {
                return;
            }

            if (profile.notRerunnableButOnceRunEvents == null)
            {
                profile.notRerunnableButOnceRunEvents = new System.Collections.Generic.List<GamePlayEvent>();
            }

            if (!profile.notRerunnableButOnceRunEvents.Contains(this))
            {
                profile.notRerunnableButOnceRunEvents.Add(this);
            }
        }

        private void ChangeQuests()
        {
            if (questChanges == null)
            {
                return;
            }

            foreach (var change in questChanges)
            {
                if (!IsQuestSet(change.quest))
                {
                    continue;
                }

                if (PlayerProfileController.Profile == null)
                {
                    Debug.LogWarning($"GamePlayEvent '{name}': no profile, quest {change.quest.DebugName} is not changed");
                    continue;
                }

                // the QuestProperty overloads also switch the quest marks of the zone's map
                bool inZone = ZoneManager.Instance != null;
                QuestProperty quest = change.quest;

                switch (change.questState)
                {
                    case QuestStatus.Active:
                        if (inZone)
                            PlayerProfileController.AddActiveEvent(quest, false);
                        else
                            PlayerProfileController.AddActiveEvent(quest.questLine, quest.questName, false);
                        break;
                    case QuestStatus.Completed:
                        if (inZone)
                            PlayerProfileController.AddCompletedEvent(quest, change.ignoreActiveStateRequirement);
                        else
                            PlayerProfileController.AddCompletedEvent(quest.questLine, quest.questName, change.ignoreActiveStateRequirement);
                        break;
                    default:
                        if (inZone)
                            PlayerProfileController.RemoveEvent(quest);
                        else
                            PlayerProfileController.RemoveEvent(quest.questLine, quest.questName);
                        break;
                }
            }
        }

        /// <summary>
        /// True when every quest condition holds (no conditions: true)
        /// </summary>
        public static bool AreQuestDependingsMet(QuestDepending[] dependings)
        {
            if (dependings == null)
            {
                return true;
            }

            foreach (var depending in dependings)
            {
                if (!IsQuestDependingMet(depending))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsQuestDependingMet(QuestDepending depending)
        {
            if (!IsQuestSet(depending.quest))
            {
                return true;
            }

            if (PlayerProfileController.Profile == null)
            {
                return false;
            }

            QuestProperty quest = depending.quest;
            bool active = PlayerProfileController.IsEventActive(quest);
            bool completed = PlayerProfileController.IsEventCompleted(quest);

            switch (depending.requestedState)
            {
                case QuestStatus.Active:
                    return active;
                case QuestStatus.Completed:
                    return completed;
                case QuestStatus.Incompleted:
                    return !completed;
                default:
                    return !active && !completed;
            }
        }

        private static bool IsQuestSet(QuestProperty quest)
        {
            return quest != null && quest.lineIndex > 0;
        }
    }
}
