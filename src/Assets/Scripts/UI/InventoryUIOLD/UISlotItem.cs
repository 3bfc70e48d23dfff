/*
 * Inventory cell that mirrors one Slot's item icon, stack amount, lock state and bound-key label,
 * and serves as the popup source through ICanShowPopup. Init subscribes to the slot's change
 * event, a static selection event shared by all cells and, for slots with an input key, to device
 * and rebinding events; OnDestroy removes these. Selecting or hovering shows the description
 * popup, with hover skipping the wait, and deselecting or leaving hides it. Dragging a filled cell
 * shows a floating icon. On release the cell swaps with the first cell under the pointer, hands
 * the slot to the player inventory's drop when nothing is under it, or otherwise refreshes itself
 * to bring back the icon hidden during the drag.
 */
using System.Collections.Generic;
using System.Linq;
using InControl;
using InventorySystem;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISlotItem : Selectable, IDragHandler, IEndDragHandler, IPointerClickHandler, ICanShowPopup
{
    public Image ico;
    public Image selectFrame;
    public Image icoSlotType;
    public Image thinFrame;
    public Image boldFrame;
    public Image lockIco;
    public Image back;

    public Image amountBackground;
    public UIText amountView;
    public UIText keyNameView;

    public Sprite[] typSlotImage;

    public RectTransform rTransform;

    public Color normalColor;

    /// <summary>
    /// Static and shared by every cell: invoking it with a slot lights only the cell bound to that
    /// slot and clears all the others, and null clears every frame.
    /// </summary>
    public static event System.Action<Slot> OnSelectFrame;

    private Vector2 offset;
    private Vector2 startPointerDownPos;
    private GameObject dragObject;
    private bool isDrag;

    private Vector3[] corners = new Vector3[4];
    private PlayerAction inputAction;
    private InputDeviceType currentDevice;

    public Slot slot { get; private set; }

    private bool IsBold
    {
        set
        {
            thinFrame.enabled = !value;
            boldFrame.enabled = value;
        }
    }

    private Transform MainCanvas => GetComponentInParent<Canvas>().transform;

    private UIInventoryPlayer playerInventory => GetComponentInParent<UIInventoryPlayer>();

    public Selectable Selectable => this;
    public GameObject GameObject => gameObject;
    public Transform ParentTransform => MainCanvas;
    /// <summary>
    /// Null for an empty slot, which makes the popup use the slot's own name and description with
    /// the empty-slot layout.
    /// </summary>
    public ItemData Data => slot.Item?.data;

    public Vector3[] WorldCorners
    {
        get
        {
            // The same array is refilled on each read, so a caller holding it sees values from the
            // latest read.
            rTransform.GetWorldCorners(corners);
            return corners;
        }
    }

    public string HeaderText
    {
        get
        {
            // A busy slot shows the item's name; an empty one shows the slot's own name id.
            if (slot.IsBusy) return LocalizationManager.GetText(slot.Item.data.nameId);

            return LocalizationManager.GetText(slot.nameId);
        }
    }

    public string DescriptionText
    {
        get
        {
            if (slot.IsBusy) return slot.Item.Description;

            return LocalizationManager.GetText(slot.descriptionId);
        }
    }

    public void Init(Slot slot, bool boldFrame = false)
    {
        this.slot = slot;
        // Removing before adding keeps a reused cell from subscribing twice when Init runs again
        // for the same slot.
        slot.OnChange -= OnUpdateSlot;
        slot.OnChange += OnUpdateSlot;

        OnSelectFrame -= OnSelectSlot;
        OnSelectFrame += OnSelectSlot;

        if (slot.hasInputKey)
        {
            inputAction = GlobalInputManager.PlayerActions.GetPlayerAction(slot.inputKey);
            GlobalInputManager.OnChangeInputDevice += ChangeDevice;
            GlobalInputManager.OnRebindingSuccessful += RebindAction;
            UpdateInputTextView();
        }


        OnUpdateSlot(slot);
        selectFrame.enabled = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (slot != null) slot.OnChange -= OnUpdateSlot;
        OnSelectFrame -= OnSelectSlot;
        GlobalInputManager.OnChangeInputDevice -= ChangeDevice;
        GlobalInputManager.OnRebindingSuccessful -= RebindAction;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        selectFrame.enabled = false;
    }

    public void OnUpdateSlot(Slot item)
    {
        // A destroyed Unity object compares equal to null, so a handler still registered on a
        // destroyed cell returns here.
        if (this == null) return;

        GetItem();

        ico.enabled = slot.IsBusy;
        lockIco.enabled = !slot.isOpen;

        // The amount badge follows the icon here and is hidden again below for stacks of one.
        amountBackground.enabled = amountView.enabled = ico.enabled;
        CheckSlotIco(item.slotType);

        if (!ico.enabled) return;

        ico.sprite = slot.Item.data.icon;

        if (slot.Item.amount > 1)
            amountView.SetText(slot.Item.amount.ToString());
        else
            amountBackground.enabled = amountView.enabled = false;
    }

    public SlotItem GetItem()
    {
        if (slot.Item != null) return slot.Item;

        return null;
    }

    /// <summary>
    /// Darkens the rarity color by half and keeps its alpha: (1, 0.8, 0.2, 1) becomes (0.5, 0.4,
    /// 0.1, 1).
    /// </summary>
    private Color GetBackColor()
    {
        if (!slot.IsBusy) return normalColor;

        var isoldColor = ColorHelper.Rarity2Color(slot.Item.data.rarity);
        var uiBlackoutKoef = 0.5f;
        return new Color(isoldColor.r * uiBlackoutKoef, isoldColor.g * uiBlackoutKoef,
            isoldColor.b * uiBlackoutKoef, isoldColor.a);
    }

    private void OnSelectSlot(Slot slot)
    {
        if (selectFrame != null) selectFrame.enabled = slot != null && this.slot == slot;
    }
    
    public void CheckSlotIco(InventorySlotType slotType)
    {
        // The slot-type placeholder shows only when there is no item icon.
        icoSlotType.enabled = !ico.enabled;

        if (!icoSlotType.enabled || typSlotImage.Length == 0) return;
        icoSlotType.sprite = null;

        // The first matching flag in this order wins, and its sprite index runs from 0 to 6, so
        // the array needs an entry at every index a slot type can reach.
        if (slotType.HasFlag(InventorySlotType.Weapon))
            icoSlotType.sprite = typSlotImage[0];
        else if (slotType.HasFlag(InventorySlotType.Head))
            icoSlotType.sprite = typSlotImage[1];
        else if (slotType.HasFlag(InventorySlotType.Amulet))
            icoSlotType.sprite = typSlotImage[2];
        else if (slotType.HasFlag(InventorySlotType.Body))
            icoSlotType.sprite = typSlotImage[3];
        else if (slotType.HasFlag(InventorySlotType.Legs))
            icoSlotType.sprite = typSlotImage[4];
        else if (slotType.HasFlag(InventorySlotType.Special))
            icoSlotType.sprite = typSlotImage[5];
        else if (slotType.HasFlag(InventorySlotType.Belt))
            icoSlotType.sprite = typSlotImage[6];

        // The placeholder is hidden when no listed flag matched.
        icoSlotType.enabled = icoSlotType.sprite != null;
    }

    private void ChangeDevice(InputDeviceType device)
    {
        currentDevice = device;
        UpdateInputTextView();
    }

    private void RebindAction(PlayerAction action)
    {
        if (action == inputAction) UpdateInputTextView();
    }

    private void UpdateInputTextView()
    {
        if (keyNameView == null) return;

        // currentDevice keeps its default until the first device-change event arrives.
        keyNameView.text = InputActionKeyName.GetKeyName(currentDevice, inputAction);
        keyNameView.gameObject.SetActive(slot.hasInputKey);
    }

    #region Drag and PointerClick

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;

        // Clears the drag flag so a new press is not treated as a drag, and records where the
        // press happened for the grab offset.
        isDrag = false;
        startPointerDownPos = eventData.position;
    }

    private void StartDrag(PointerEventData eventData)
    {
        // Deselecting first hides the popup and clears the selection frame before the drag icon
        // appears.
        OnDeselect(eventData);

        dragObject = UIDragHelper.GetDragItem(ico.sprite).gameObject;
        dragObject.transform.SetParent(MainCanvas);
        dragObject.transform.SetAsLastSibling();
        dragObject.transform.localScale = Vector3.one;
        dragObject.transform.position = transform.position;
        dragObject.SetActive(true);

        // Keeps the grab point under the pointer. A press at (110,205) on a cell at (100,200)
        // gives offset (10,5), so the icon is always drawn at the pointer minus (10,5).
        offset = startPointerDownPos - (Vector2) transform.position;
        ico.enabled = false;
        amountView.enabled = false;
        amountBackground.enabled = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right) return;
        // The drag starts lazily on the first OnDrag and only for a busy slot, so an empty cell
        // never creates a drag icon.
        if (!slot.IsBusy) return; //Пустую ячейку в драг не берем

        if (!isDrag)
        {
            StartDrag(eventData);
            isDrag = true;
        }

        dragObject.transform.position = eventData.position - offset;
        var pos = dragObject.transform.localPosition;
        // After the world position is set, local z is zeroed so the icon lies flat in the canvas
        // plane.
        pos.z = 0;
        dragObject.transform.localPosition = pos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right) return;

        if (!isDrag) return;
        Destroy(dragObject);

        var piks = new List<RaycastResult>(); // Луч и список объектов, в которых найден луч
        EventSystem.current.RaycastAll(eventData, piks); //Проверяем объекты под лучом
        // Releasing over nothing counts as dropping the item out of the inventory.
        if (piks.Count == 0) //Прошли через пустоту
        {
            playerInventory.SelectSlot(slot);
            playerInventory.SlotDrop();
        }
        else
        {
            // Only the first cell under the pointer is tried. A successful swap selects the target
            // and skips the refresh, and a failed swap stops the search.
            foreach (var item in piks.Select(t => t.gameObject.GetComponent<UISlotItem>()))
            {
                if (item == null) continue;

                if (InventoryUtility.TrySwapSlots(slot, item.slot))
                {
                    item.Select();
                    return;
                }

                break;
            }
        }

        //Что-то сломалось
        OnUpdateSlot(slot);
    }

    /// <summary>
    /// Takes the target cell directly instead of raycasting; a null target, a cell without a slot,
    /// or a failed swap refreshes this cell.
    /// </summary>
    public void OnEndDrag(UISlotItem dropTo)
    {
        if (!isDrag) return;
        Destroy(dragObject);

        if (dropTo != null && dropTo.slot != null && InventoryUtility.TrySwapSlots(slot, dropTo.slot)) return;

        //Что-то сломалось
        OnUpdateSlot(slot);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Select();
    }

    #endregion
    

    #region Selectable selected

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        // The broadcast makes every cell update its frame; the popup then appears after the
        // configured wait.
        OnSelectFrame?.Invoke(slot);
        UISlotDescriptionPopupManager.inst.ShowViewportNormal(this);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        OnSelectFrame?.Invoke(null);
        UISlotDescriptionPopupManager.inst.Hide(this);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // Hovering uses the fast path, so the popup starts fading in on the next frame without
        // waiting.
        UISlotDescriptionPopupManager.inst.ShowFast(this);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        UISlotDescriptionPopupManager.inst.Hide(this);
    }

    #endregion
}
