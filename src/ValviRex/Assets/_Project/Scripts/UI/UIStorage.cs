using System;
using System.Collections;
using System.Collections.Generic;
using Effects;
using InventorySystem;
using LocationManager;
using Localization;
using Sounds;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class UIStorage : UIScreenTemplate
{
	/// <summary>
	/// Static. It is raised from Close after the save.
	/// </summary>
	public static Action OnCloseWindow;

	public UIScreenDescriptionInpuKey closeDescription;

	public UIScreenDescriptionInpuKey dropToStorageDescription;

	public UIScreenDescriptionInpuKey dropToInventoryDescription;

	public UISlotManager inventorySlotManager;

	public UISlotManager storageSlotManager;

	public RectTransform contentRT;

	public RectTransform rootRT;

	public RectTransform selectedItemDescriptionRT;

	public Image selectedItemBg;

	public Image selectedItemIcon;

	public UIText selectedItemName;

	public UIResourcesPanel resources;

	public GameObject storagePanel;

	public GameObject resourcesPanel;

	public GameObject inventoryPanel;

	public GameObject[] additionalButtons;

	private PlayerInventorySystem _inventorySystem;

	private UIScreenInputAction _dropToStorageAction;

	private UIScreenInputAction _droptoInventoryAction;

	private StorageInventory _storageSystem;

	private Slot _currentActiveSlot;

	private bool slidersAdjusted;

	public override void Init()
	{
		base.Init();
		InitDescriptionKey(closeDescription, dropToStorageDescription, dropToInventoryDescription);
		isControlInput = true;
		_inventorySystem = PlayerManager.instancePlayer.inventory;
		_storageSystem = PlayerInventoryManager.GetCurrentStorageInventory();
		// Both drop actions share Action2. CheckSlotForDrop activates at most one of them, so the
		// key always means a single direction.
		_dropToStorageAction = new UIScreenInputAction(DropToStorage, InterfaceActionKey.Action2);
		_droptoInventoryAction = new UIScreenInputAction(DropToInventory, InterfaceActionKey.Action2);
		resources.Init();
		// Removing before adding keeps repeated Init calls from subscribing twice. CheckSaveRoom
		// then unsubscribes itself, so it runs once per subscription.
		GamePlayStateManager.OnGamePlayIsInitialize -= CheckSaveRoom;
		GamePlayStateManager.OnGamePlayIsInitialize += CheckSaveRoom;
		InitInputActions(new UIScreenInputAction(Close, InterfaceActionKey.Back), _dropToStorageAction, _droptoInventoryAction);
	}

	protected override void OnShow(UIScreenArgs screenArgs = null)
	{
		// Fetched again on every show because the current storage and player inventory can change
		// between opens.
		_inventorySystem = PlayerManager.instancePlayer.inventory;
		_storageSystem = PlayerInventoryManager.GetCurrentStorageInventory();
		inventorySlotManager.InitSlots(null, _inventorySystem.Bag.slots.ToArray(), clearOld: true);
		storageSlotManager.InitSlots(null, _storageSystem.slots.ToArray(), clearOld: true);
		_dropToStorageAction.isActive = false;
		_droptoInventoryAction.isActive = false;
		// Remove-then-add keeps repeated shows from subscribing twice.
		_storageSystem.OnAddNewSlot -= AddSlotToStorage;
		_storageSystem.OnAddNewSlot += AddSlotToStorage;
		GamePlayStateManager.Inst.SetPause(true);
		GamePlayStateManager.Inst.DisableInput();
		GlobalInputManager.SetActiveCursor(CursorType.UI);
		AddButtonsToNavigation();
		HandleFirstSelected();
		UISlotItem.OnSelectFrame -= SelectSlot;
		UISlotItem.OnSelectFrame += SelectSlot;
		StopAllCoroutines();
		// The sliders are set to 1 only once, 0.1 s of real time after the first show. The
		// realtime wait still elapses while the game is paused.
		if (!slidersAdjusted)
		{
			StartCoroutine(AdjustSliders());
			slidersAdjusted = true;
		}
		// The storage TV frame is shown only when the recycle frame is not already active.
		if (!UIRecycleFrame.Inst.isActive)
		{
			UIStorageTV.Inst.SetScreen(contentRT);
			UIStorageTVFrame.Inst.SetActiveFrame(true);
		}
		EnableInput();
		UISoundsManager.Instance.PlayUISound(UISoundClipType.UIScreen);
	}

	private IEnumerator AdjustSliders()
	{
		yield return new WaitForSecondsRealtime(0.1f);
		inventoryPanel.GetComponentInChildren<Slider>().value = 1f;
		resourcesPanel.GetComponentInChildren<Slider>(includeInactive: true).value = 1f;
		storagePanel.GetComponentInChildren<Slider>(includeInactive: true).value = 1f;
	}

	public void Close()
	{
		DisableInput();
		// Storage and inventory are written into the profile before SaveGame, so the save contains
		// both.
		PlayerInventoryManager.SaveCurrentStateStorageToUserProfile();
		PlayerInventoryManager.SetCurrentPlayerInventoryToUserProfile();
		DebugHelper.Cyan("Saving game with new storage content only");
		Game.SaveGame();
		if (OnCloseWindow != null)
		{
			OnCloseWindow();
		}
		if (UIStorageTVFrame.Inst.isActive)
		{
			UIStorageTVFrame.Inst.PlayOff(null);
		}
		GameplayUIManager.Inst.Show(UIScreenName.Battle);
	}

	protected override void OnHide(bool isHideView = true)
	{
		if (isHideView)
		{
			UIStorageTV.Inst.DisableScreen(rootRT, contentRT);
		}
		UISlotItem.OnSelectFrame -= SelectSlot;
	}

	private void AddButtonsToNavigation()
	{
		// The new list starts from the current navigation buttons and then adds the slots of both
		// managers, the extra buttons and every resource view.
		List<GameObject> list = new List<GameObject>(navigation.buttons);
		list.AddRange(inventorySlotManager.navigation.buttons);
		list.AddRange(storageSlotManager.navigation.buttons);
		list.AddRange(additionalButtons);

		UIStorageResource[] pool = resources.pool;
		foreach (UIStorageResource uIStorageResource in pool)
		{
			list.Add(uIStorageResource.gameObject);
		}
		navigation.buttons = list;
	}

	private void HandleFirstSelected()
	{
		UISlotItem uISlotItem = null;
		if (navigation.currentSelectable != null)
		{
			uISlotItem = navigation.currentSelectable.gameObject.GetComponent<UISlotItem>();
		}
		if (uISlotItem != null)
		{
			_currentActiveSlot = uISlotItem.slot;
			SelectSlot(_currentActiveSlot);
		}
	}

	private void SelectSlot(Slot slot)
	{
		_currentActiveSlot = slot;
		if (!(slot == null))
		{
			CheckSlotForDrop(slot);
			FillItemInfo(slot);
		}
	}

	private void CheckSlotForDrop(Slot slot)
	{
		// 0 means no move, 1 means the item can go to the inventory, 2 means it can go to storage.
		// Empty or closed slots stay at 0.
		int num = 0;
		if (slot.IsBusy && slot.isOpen)
		{
			// A slot already in the player's inventory can only go to storage. A storage slot can
			// go to the inventory if its item can be equipped or fits in the bag.
			if (_inventorySystem.ContainSlot(slot))
			{
				num = 2;
			}
			else if (_inventorySystem.Equip.CanEquip(slot))
			{
				num = 1;
			}
			else if (InventoryUtility.IsCanAddItem(slot.Item, _inventorySystem.Bag, false, null) != null)
			{
				num = 1;
			}
		}
				_droptoInventoryAction.isActive = num == 1;
		_dropToStorageAction.isActive = num == 2;
		dropToInventoryDescription.SetStateAndApplyView(_droptoInventoryAction.isActive);
		dropToStorageDescription.SetStateAndApplyView(_dropToStorageAction.isActive);
	}

	private void FillItemInfo(Slot slot)
	{
		SlotItem slotItem = slot?.Item;
		// Everything is cleared first, so a null or empty slot leaves the panel blank.
		selectedItemName.text = string.Empty;
		selectedItemBg.enabled = false;
		selectedItemIcon.enabled = false;
		if (slotItem != null)
		{
			selectedItemName.text = slotItem.Name;
			selectedItemBg.enabled = true;
			selectedItemIcon.enabled = true;
			selectedItemIcon.sprite = slotItem.data.icon;
		}
	}

	private void DropToInventory()
	{
		if (_currentActiveSlot == null)
		{
			return;
		}
		// The source slot is emptied only when the add succeeds. Reselecting afterwards refreshes
		// the drop actions and the item info either way.
		if (InventoryUtility.TryAddItem(_currentActiveSlot.Item, _inventorySystem.Bag))
		{
			_currentActiveSlot.RemoveItemInSlot();
		}
		navigation.currentSelectable.OnSelect(null);
	}

	private void DropToStorage()
	{
		if (_currentActiveSlot == null)
		{
			return;
		}
		if (InventoryUtility.TryAddItem(_currentActiveSlot.Item, _storageSystem))
		{
			_currentActiveSlot.RemoveItemInSlot();
		}
		navigation.currentSelectable.OnSelect(null);
		// Storage size is rechecked after each move into storage.
		_storageSystem.CheckSizeStorage();
	}

	/// <summary>
	/// Each slot that storage adds at runtime gets a view and a navigation entry.
	/// </summary>
	private void AddSlotToStorage(Slot slot)
	{
		UISlotItem uISlotItem = storageSlotManager.AddViewSlot(slot);
		navigation.AddButton(uISlotItem.gameObject);
	}

	private void OnDestroy()
	{
		_storageSystem.OnAddNewSlot -= AddSlotToStorage;
	}

	private void CheckSaveRoom()
	{
		GamePlayStateManager.OnGamePlayIsInitialize -= CheckSaveRoom;
		// Only in the safe zone are the player's items moved into storage resources, once gameplay
		// has initialized.
		if (ZoneManager.Instance.ZoneConfig.path == ZonesManager.SafeZone.path)
		{
			PlayerInventoryManager.GetCurrentPlayerInventory(false).PickItemsToStorageResources();
		}
	}

	public void SetResourcesPanelActive(bool active)
	{
		// The resources panel and the storage panel are never shown together.
		resourcesPanel.SetActive(active);
		storagePanel.SetActive(!active);
	}
}
