/*
 * Checks the player for a number of one item and, if there are enough, can take them. Execute
 * gathers the bag and quest storage slots once and counts matching items across them. Too few
 * sends the optional message and IFailedQuestEvent and returns false, so Run neither marks the
 * event as run nor applies its quest changes. Otherwise it takes the items if asked and sends
 * ISuccessfulQuestEvent.
 */
using System.Collections.Generic;
using InventorySystem;
using UnityEngine;

namespace GamePlayEvents
{
    /// <summary>
    /// Asks the player for quest items (a key for a locked chest...): with enough of them in the bag or the quest
    /// storage the items are given away and the sender hears ISuccessfulQuestEvent, otherwise IFailedQuestEvent.
    /// </summary>
    [CreateAssetMenu(fileName = "QuestInventoryEvent", menuName = "GamePlayEvents/Quest Inventory Event")]
    public class QuestInventoryEvent : GamePlayEvent
    {
        [Tooltip("Нужный предмет")]
        public ItemData item;
        [Tooltip("Нужное количество")]
        public int count = 1;
        [Tooltip("Забрать предметы у игрока")]
        public bool takeItems = true;
        [Tooltip("Id сообщения, если предметов нет (0 - без сообщения)")]
        public int failMessageId;

        protected override bool Execute(object sender)
        {
            List<Slot> slots = GetPlayerSlots();

            // An unset item always fails, since IsRequestedItem reads item.Id.
            if (item == null || CountItems(slots) < count)
            {
                if (failMessageId > 0)
                {
                    GameUIMessages.TryDisplayTextInQueue(failMessageId, Color.white);
                }
                (sender as IFailedQuestEvent)?.OnFailedQuestEvent();
                // Returning false lets a non-rerunnable event be tried again later.
                return false;
            }

            if (takeItems)
            {
                TakeItems(slots);
            }

            (sender as ISuccessfulQuestEvent)?.OnSuccessfulQuestEvent();
            return true;
        }

        private List<Slot> GetPlayerSlots()
        {
            var slots = new List<Slot>();
            if (PlayerProfileController.Profile == null)
            {
                // With no profile the list is empty, the count is 0 and the check fails unless
                // count is 0 or less.
                return slots;
            }

            PlayerInventorySystem inventory = PlayerInventoryManager.GetCurrentPlayerInventory();
            if (inventory != null)
            {
                slots.AddRange(inventory.Bag.slots);
            }
            // Bag slots come first, so TakeItems empties the bag before the quest storage.
            slots.AddRange(PlayerInventoryManager.GetCurrentQuestStorageInventory().slots);
            return slots;
        }

        private bool IsRequestedItem(Slot slot)
        {
            // Items match by data Id, not by reference.
            return slot.IsBusy && slot.Item.data != null && slot.Item.data.Id == item.Id;
        }

        private int CountItems(List<Slot> slots)
        {
            int amount = 0;
            foreach (var slot in slots)
            {
                if (IsRequestedItem(slot))
                {
                    amount += slot.Item.amount;
                }
            }
            return amount;
        }

        private void TakeItems(List<Slot> slots)
        {
            int left = count;
            foreach (var slot in slots)
            {
                // left stops removal at count. Example: count 3, bag slot with 2, storage slot
                // with 5: two taken from the bag, then one from storage.
                while (left > 0 && IsRequestedItem(slot))
                {
                    slot.RemoveOneItemInSlot();
                    left--;
                }
            }
        }
    }
}
