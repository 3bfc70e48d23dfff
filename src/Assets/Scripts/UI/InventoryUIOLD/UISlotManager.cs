/*
 * Screen base that builds UISlotItem cells for arrays of Slots. Anchor slots go one per fixed
 * anchor, common slots are appended under gridRoot, and the resulting cells become the screen's
 * navigation group. Cells come from an inactive entry of the inspector pool when one exists,
 * otherwise from instantiating slotPrefab. SlotDrop moves part or all of the stack in
 * currentSlotActive into the world and, for stacks above one, asks for a count first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InventorySystem;
using UnityEngine;
using UnityEngine.UI;

public class UISlotManager : UIScreenTemplate
{
    public UISlotItem slotPrefab;

    public RectTransform[] anchors;
    public RectTransform gridRoot;

    private List<UISlotItem> activeSlots;
    public UISlotItem[] pool;

    protected Slot currentSlotActive;


    public void InitSlots(Slot[] anchorsSlot, Slot[] commonSlots = null, bool clearOld = false)
    {
        // Pooled cells are deactivated for reuse and instantiated ones destroyed. Without
        // clearOld, earlier cells stay active but are no longer tracked.
        if (clearOld && activeSlots != null)
            foreach (var activeSlot in activeSlots)
                if (pool.Contains(activeSlot)) activeSlot.gameObject.SetActive(false);
                else Destroy(activeSlot.gameObject);

        activeSlots = new List<UISlotItem>();

        if (anchorsSlot != null && anchorsSlot.Length > 0) FillAnchorSlot(anchorsSlot);

        if (commonSlots != null && commonSlots.Length > 0) FillCommonSlot(commonSlots);

        var selectables = new List<Selectable>(activeSlots.Count);
        foreach (var slotItem in activeSlots) selectables.Add(slotItem);
        // Navigation order follows activeSlots: anchor cells first, then common cells.
        navigation.InitSelectGroup(selectables.ToArray());
    }

    private void FillAnchorSlot(Slot[] slots)
    {
        // Counts must match exactly; otherwise an error is logged and no anchor cells are created.
        if (slots.Length != anchors.Length)
        {
            Debug.LogError("ERROR : anchor amount not equal amount slots, anchor " + anchors.Length + " slots" +
                           slots.Length);
            return;
        }

        for (var i = 0; i < anchors.Length; i++)
        {
            var go = GetSlotItem();
            go.transform.SetParent(anchors[i]);
            // Zero anchored position puts the cell at its anchor point inside the anchor rect.
            go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            go.gameObject.SetActive(true);
            go.Init(slots[i]);
            activeSlots.Add(go);
        }
    }

    private void FillCommonSlot(Slot[] slots, bool boldFrame = false)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            AddViewSlot(slots[i], boldFrame);
        }
    }

    private UISlotItem GetSlotItem()
    {
        // Instantiated cells are never added to pool, so the pool is only reused while it has
        // inactive entries.
        foreach (var slot in pool)
            if (!slot.gameObject.activeSelf)
                return slot;

        var go = Instantiate(slotPrefab, transform);
        return go.GetComponent<UISlotItem>();
    }


    public UISlotItem AddViewSlot(Slot slot, bool boldFrame = false)
    {
        var go = GetSlotItem();
        go.transform.SetParent(gridRoot);
        go.gameObject.SetActive(true);
        go.Init(slot, boldFrame);
        activeSlots.Add(go);

        return go;
    }


    public void SlotDrop()
    {
        // Does nothing with no selection, an empty slot, or a locked slot.
        if (currentSlotActive == null || !currentSlotActive.IsBusy || !currentSlotActive.isOpen) return;

        if (currentSlotActive.Item.amount <= 1)
            SlotDrop(currentSlotActive, 1);
        else
        {
            var args = new UISetCountItemArgs
            {
                slot = currentSlotActive,
                Callback = SlotDrop
            };

            // The count screen calls back into SlotDrop(slot, amount) with the chosen amount.
            UISetCountItemScreen.ShowSeterCountItem(false, args);
        }
    }

    private void SlotDrop(Slot slot, int amount = 1)
    {
        // The inventory screen is shown again before the amount check, so even a zero amount
        // reopens it.
        if (!IsActive()) UIScreenManager.Instance.Show(UIScreenName.Inventory);

        if (amount == 0) return;

        // The clone carries the requested amount into the world while the slot keeps its own item
        // until it is updated below.
        var newItemData = slot.Item.GetClone();
        newItemData.amount = amount;
        var id = ItemDroperHelper.DropSlotItem(newItemData, //Выбрасываем данные
            ZoneManager.Instance.actualLocation, //В текущую локацию
            PlayerManager.instancePlayer.transform.position); //На текущей позиции в мире

        // In multiplayer the item data, the position where the helper dropped it and the returned
        // id are broadcast.
        if (ZoneManager.IsMultiplayer)
            PUN2Controller.playerEvents.RaisePlayerDropsItemEvent(newItemData.data,
                ItemDroperHelper.lastDroppedPosition, id);

        //SET NEW SLOT MODEL
        var nowAmount = slot.Item.amount - newItemData.amount;
        // A stack of 5 dropping 2 keeps 3; dropping all 5 empties the slot.
        if (nowAmount <= 0)
            slot.SetItem(null);
        else
            slot.SetItemAmount(nowAmount);

        SelectSlot(slot);
    }

    public void FilterSlots(Predicate<UISlotItem> predicate)
    {
        // Empty slots are never hidden by a filter; only busy cells are toggled by the predicate.
        foreach (var item in activeSlots)
            if (item.slot.IsBusy)
                item.gameObject.SetActive(predicate(item));
    }

    public virtual void SelectSlot(Slot slot)
    {
    }
}
