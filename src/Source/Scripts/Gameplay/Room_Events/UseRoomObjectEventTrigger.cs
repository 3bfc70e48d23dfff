/*
 * An interactive room object the player can use to fire a gameplay event, optionally only once the
 * room is cleared or all quest objects are collected. Use checks those gates and shows a message
 * by text id when one fails. Otherwise it marks the object used unless reusable, clears the
 * RoomItem quest flag, invokes OnUse and then RunEvent. A message of "Open" through Call takes a
 * separate path that plays the open animation and marks the object used without firing the event.
 * isActivate exposes isUsed to the interaction system.
 */
using UnityEngine;

namespace GamePlayEvents
{
    public class UseRoomObjectEventTrigger : GamePlayEventTrigger, IInteractiveItem, IAnswerCallback
    {
        [Tooltip("Можно использовать повторно")]
        public bool isReusable;
        public InputKeyHighlighterActivator keyHint;
        public SpriteOutline outline;
        public UnityEngine.Events.UnityEvent OnUse;

        [Tooltip("Можно использовать, только если в комнате нет врагов")]
        public bool checkEnemies;

        [Tooltip("Можно использовать, только если все квестовоые предметы на уровне собраны")]
        public bool checkQuestItems;

        private Animator anim;

        [HideInInspector]
        public bool isUsed;

        private void Awake()
        {
            anim = GetComponent<Animator>();
        }

        private Room room;

        private const string AnimOpen = "Open";


        public void Activate()
        {
            isUsed = true;
        }

        public void ShowInputHint(bool isShow)
        {
            if (keyHint == null)
                return;
            keyHint.SetActive(isShow);
        }

        public void ShowOutline(bool isShow)
        {
            if (outline == null)
                return;
            outline.SetActive(isShow);
        }

        public void Use(UnitPlayer player)
        {
            if (!CheckEnemies())
            {
                GameUIMessages.TryDisplayTextInQueue(1192, Color.white);
                return;
            }

            if (!CheckQuestItems())
            {
                GameUIMessages.TryDisplayTextInQueue(1191, Color.white);
                return;
            }

            // A reusable object keeps isUsed false so it can be used again.
            isUsed = isReusable ? false : true;

            SetRoomItemField(false);

            OnUse?.Invoke();

            // RunEvent comes from GamePlayEventTrigger and runs after the OnUse listeners.
            RunEvent(this);
        }

        public Vector3 position
        {
            get { return transform.position; }
        }

        public bool isActivate
        {
            get { return isUsed; }
        }

        public void DisplayFindSomethingMessage()
        {
            GameUIMessages.TryDisplayTextInQueue(1191, Color.white);
        }

        public void Call(string message)
        {
            // Only the exact string "Open" is handled; other messages are ignored.
            if (message == AnimOpen)
                Open();
        }

        public void Open()
        {
            if (null != anim)
                anim.SetBool(AnimOpen, true);

            isUsed = true;

            SetRoomItemField(false);

            if (outline != null)
                outline.SetActive(false);
        }

        /// <summary>
        /// Does nothing when the object has no RoomItem component.
        /// </summary>
        private void SetRoomItemField(bool val)
        {
            var item = GetComponent<RoomItem>();
            if (item == null)
                return;
            item.ToggleQuestObject(val);
        }

        private bool CheckEnemies()
        {
            // The check passes when the gate is off or no parent Room exists.
            if (!checkEnemies || SelfRoom == null)
                return true;

            return SelfRoom.IsComplete;
        }

        private bool CheckQuestItems()
        {
            if (!checkQuestItems)
                return true;

            var room = ZoneManager.Instance;
            // The check passes when there is no ZoneManager instance.
            if (room == null)
                return true;

            return !room.IsQuestObjectsRemaining;
        }

        private Room SelfRoom
        {
            get
            {
                // The parent search runs on first access and again whenever the cached Room
                // compares equal to null.
                if (room == null)
                    room = GetComponentInParent<Room>();
                return room;
            }
        }
    }
}
