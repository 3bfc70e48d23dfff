/*
 * Runs the crafting screen. On show it binds the player's bag and the current storage to two slot
 * views, pauses gameplay, builds one recipe button per saved blueprint, and adds the recipe
 * buttons, filter tabs and cost slots to the screen's navigation list. Recipe availability comes
 * from HasItem, which adds up a cost item's amount across the storage resource pool, the storage
 * container and the player's bag. Crafting starts from Run or CraftAll and plays a fade-and-fill
 * animation in a coroutine. Only when that animation ends does RunSelectedRecipe remove the costs
 * and add the results, once per item. Closing unsubscribes the static events, hides the frame and
 * returns to the battle screen.
 */
using Achievements;
using AsusAuraEffects;
using DarkTonic.MasterAudio;
using GamePlayEvents;
using InventorySystem;
using InventorySystem.Recipes;
using System.Collections;
using System.Collections.Generic;
using AudioPackage;
using Localization;
using Sounds;
using UnityEngine;
using UnityEngine.UI;

public class UICraftingWindow : UIScreenTemplate
{
	/// <summary>
	/// Raised from Close after input is disabled and the static event handlers are removed.
	/// </summary>
	public static System.Action OnCloseWindow;
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one reached.
	/// </summary>
	public static UICraftingWindow inst;

	public UIScreenDescriptionInpuKey close;

	public CraftRecipeTemplate recipeTemplate;
	public CostItemTemplate[] costsPool;

	public RectTransform content;
	public RectTransform root;
	public RectTransform rectStorage;
	public RectTransform rectRecipies;

	public RectTransform filtRecipiesRoot;

	public UISlotManager inventoryView;
	public UISlotManager storageView;

	public UIButton buttonCraftAll;
	public UIButton buttonCraft;
	public UIButton buttonQuit;

	public UIText filterHeader;

	public Image bigIco;


	[Tooltip("Время в секундах, в течение которого будет затухать весь интерфейс")]
	public float UIFadeInDuration = 0.25f;
	[Tooltip("Время в секундах, в течение которого будет идти заполнение силуэта цветом")]
	public float CraftingItemColorFillingDuration = 0.50f;
	[Tooltip("Время в секундах задержки перед проявлением интерфейса обратно")]
	public float AfterCraftDelayDuration = 0.50f;
	[Tooltip("Время в секундах, в течение которого будет проявляться весь интерфейс")]
	public float UIFadeOutDuration = 0.25f;
	[Header("Настройки для анимации крафта")]
	[Space(10)]
	[Tooltip("Ссылка на канвас, содержащий все, кроме фона и силуэта предмета поверх")]
	public CanvasGroup contentCanvas;
	[Tooltip("Ссылка на изображение-силуэт предмета")]
	public Image itemShapeImg;
	[Tooltip("Ссылка на изображение, которое будет заполняться цветом предмета")]
	public Image itemShapeFillerImg;

	/// <summary>
	/// Localization id of the message shown when Run or CraftAll finds ingredients missing.
	/// </summary>
	private const int noItemsTextID = 118;
	/// <summary>
	/// Localization id of the prefix for the completion message; the recipe's name follows it.
	/// </summary>
	private const int doneTextID = 557;

	/// <summary>
	/// Keyed by the saved blueprint name. SelectRecipe looks ids up here, and InitRecipesList
	/// rebuilds the map on every show.
	/// </summary>
	private Dictionary<string, CraftRecipeTemplate> _name2recipe = new Dictionary<string, CraftRecipeTemplate>();

	/// <summary>
	/// Button objects are kept so that ClearAll can destroy them and InitButtons can add them to
	/// navigation.
	/// </summary>
	private List<GameObject> _templates = new List<GameObject>();

	private PlayerInventorySystem _inventory;
	private CraftRecipeTemplate _selectedRecipe;
	private StorageInventory _storage;
	private CanvasGroup _inventoryCanvas;
	private CanvasGroup _storageCanvas;
	private Slot _currentSlotActive;
	/// <summary>
	/// Shared by the three timed phases of CraftingCoroutine; each phase resets both values before
	/// it starts.
	/// </summary>
	private float _lastCapturedTime;
	private float _currentTime;

	public UIRecipiesFilterItem[] filterButtons;

	private void Awake()
	{
		inst = this;
	}

	public override void Init()
	{
		base.Init();
		isControlInput = true;

		InitInputActions(new UIScreenInputAction[] { new UIScreenInputAction(Close, InterfaceActionKey.Back) });
		InitDescriptionKey(new UIScreenDescriptionInpuKey[] { close });
	}

	/// <summary>
	/// The bag and the storage are captured before InitRecipesList because HasItemsForRecipe reads
	/// _inventory and _storage. Each handler is removed before it is added, so repeated shows never
	/// register it twice.
	/// </summary>
	protected override void OnShow(UIScreenArgs screenArgs = null)
	{
		_inventory = PlayerManager.instancePlayer.inventory;
		inventoryView.InitSlots(null, _inventory.Bag.slots.ToArray(), true);

		_storage = PlayerInventoryManager.GetCurrentStorageInventory();
		storageView.InitSlots(null, _storage.slots.ToArray(), true);

		_inventoryCanvas = inventoryView.GetComponent<CanvasGroup>();
		_storageCanvas = storageView.GetComponent<CanvasGroup>();

		GamePlayStateManager.Inst.SetPause(true);
		GamePlayStateManager.Inst.DisableInput();
		GlobalInputManager.SetActiveCursor(CursorType.UI);
		
		// InitButtons must follow InitRecipesList, because it copies the freshly created
		// _templates into navigation.
		InitRecipesList();
		InitButtons();
		UISlotItem.OnSelectFrame -= SelectSlot;
		UISlotItem.OnSelectFrame += SelectSlot;
		HandleFirstSelected();
		rectStorage.gameObject.SetActive(true);

		UIRecipiesFilterItem.OnFilterSelected -= SelectFilter;
		UIRecipiesFilterItem.OnFilterSelected += SelectFilter;
		UIPrinterTV.Inst.SetScreen(content);
		UIPrinterFrame.Inst.SetActiveFrame(true);
		EnableInput();
		
		UISoundsManager.Instance.PlayUISound(Sounds.UISoundClipType.UIScreen);
	}

	/// <summary>
	/// Reverses OnShow. Input is disabled first so that no action reaches the window while it
	/// clears.
	/// </summary>
	public void Close()
	{
		DisableInput();
		rectStorage.gameObject.SetActive(false);
		ClearWindow();
		UISlotItem.OnSelectFrame -= SelectSlot;
		UIRecipiesFilterItem.OnFilterSelected -= SelectFilter;
		OnCloseWindow?.Invoke();
		UIPrinterFrame.Inst.PlayOff(null);
		GameplayUIManager.Inst.Show(UIScreenName.Battle);
		PlayerInventoryManager.GetCurrentPlayerInventory().PickItemsToStorageResources();
	}

	/// <summary>
	/// Called by each recipe button when it is selected. The previous recipe is dimmed back to
	/// match its craftability before _selectedRecipe changes, because HasItemsForSelectedRecipe
	/// reads that field; the new recipe is always bright. An id missing from _name2recipe throws
	/// KeyNotFoundException.
	/// </summary>
	public void SelectRecipe(string id)
	{
		if(_selectedRecipe != null)
		{
			_selectedRecipe.SetBright(HasItemsForSelectedRecipe());
		}
		_selectedRecipe = _name2recipe[id];
		_selectedRecipe.SetBright(true);

		var itemData = _selectedRecipe.Task.resultItems[0].item;
		bigIco.gameObject.SetActive(true);
		bigIco.sprite = itemData.icon;
		bigIco.enabled = true;

		FillCostItemsPanel(_selectedRecipe.Task);

		UpdateCraftAllButtonText();
	}

	/// <summary>
	/// Crafts one item. Nothing is consumed until the animation coroutine finishes.
	/// </summary>
	public void Run()
	{
		if (_selectedRecipe == null)
		{
			return;
		}

		if(!HasItemsForSelectedRecipe())
		{
			GameUIMessages.DisplayText(LocalizationManager.GetText(noItemsTextID),Color.red);
			return;
		}

		AsusAuraController.Instance.HorizontalWaveUp(Color.yellow);
		StartCoroutine(CraftingCoroutine(1));
	}

	/// <summary>
	/// Makes the same checks as Run, but the count is fixed from the current stock before the
	/// animation starts.
	/// </summary>
	public void CraftAll()
	{
		if (_selectedRecipe == null)
		{
			return;
		}

		if(!HasItemsForSelectedRecipe())
		{
			GameUIMessages.DisplayText(LocalizationManager.GetText(noItemsTextID),Color.red);
			return;
		}

		AsusAuraController.Instance.HorizontalWaveUp(Color.yellow);
		StartCoroutine(CraftingCoroutine(CountMaxItemsToCraft()));
	}

	/// <summary>
	/// Strips an earlier " (N)" suffix before appending the new count. Example: in "Craft all (3)"
	/// the "(" is at index 10, so Substring(0, 9) gives "Craft all", and with 5 craftable the text
	/// becomes "Craft all (5)". A "(" at index 0 is left in place.
	/// </summary>
	private void UpdateCraftAllButtonText()
	{
		TMPro.TMP_Text text = buttonCraftAll.GetComponentInChildren<UIText>();
		string str = text.text;
		int index = str.IndexOf("(");
		if (index > 0)
		{
			str = str.Substring(0, index - 1);
		}
		text.text = $"{str} ({CountMaxItemsToCraft().ToString()})";
	}

	/// <summary>
	/// Each cost item allows available divided by needed crafts (integer division), and the
	/// smallest of these limits the total. Example: needing 2 wood and 3 iron while holding 7 wood
	/// and 6 iron gives 3 and 2, so the result is 2. A cost that HasItem reports as missing
	/// contributes 0.
	/// </summary>
	private int CountMaxItemsToCraft()
    {
		if (_selectedRecipe == null)
		{
			return 0;
		}

		ItemBlueprint currentBlueprint = _selectedRecipe.Task;
		int[] possibleItemAmounts = new int[currentBlueprint.costItems.Length];
		for (int i = 0; i < currentBlueprint.costItems.Length; i++)
        {
			var itemValuePair = currentBlueprint.costItems[i];
			int quantityOfItemsToCraft = 0;
			if(!HasItem(itemValuePair, out quantityOfItemsToCraft))
            {
				possibleItemAmounts[i] = 0;
				continue;
            }
			possibleItemAmounts[i] = quantityOfItemsToCraft / itemValuePair.value;
		}
		return ArrayHelper.Min(possibleItemAmounts);
	}

	/// <summary>
	/// Shows exactly one of the two slot views; the hidden view also stops taking input and
	/// raycasts.
	/// </summary>
	public void SwitchCurrentCanvasGroupForSlots(bool shouldBeSwitchedToInventory)
	{
		_inventoryCanvas.alpha = shouldBeSwitchedToInventory ? 1 : 0;
		_inventoryCanvas.interactable = shouldBeSwitchedToInventory;
		_inventoryCanvas.blocksRaycasts = shouldBeSwitchedToInventory;
		_storageCanvas.alpha = shouldBeSwitchedToInventory ? 0 : 1;
		_storageCanvas.interactable = !shouldBeSwitchedToInventory;
		_storageCanvas.blocksRaycasts = !shouldBeSwitchedToInventory;
	}

	/// <summary>
	/// navigation.buttons is cleared so that the next InitButtons, which copies it, starts from an
	/// empty base list.
	/// </summary>
	protected override void OnHide(bool isHideView = true)
	{
		if (isHideView)
		{
			UIPrinterTV.Inst.DisableScreen(root, content);
		}
		navigation.buttons.Clear();
		UISlotItem.OnSelectFrame -= SelectSlot;
	}

	/// <summary>
	/// FillCostItemsPanel(null) returns at once, so the loop here is what actually clears the cost
	/// slots.
	/// </summary>
	private void ClearWindow()
	{
		bigIco.enabled = false;

		foreach (var cost in costsPool)
		{
			cost.Clear();
		}

		FillCostItemsPanel(null);
	}

	private void InitButtons()
	{
		var buttons = new List<GameObject>(navigation.buttons);
		buttons.Add(buttonCraftAll.gameObject);
		buttons.Add(buttonCraft.gameObject);
		buttons.Add(buttonQuit.gameObject);
		buttons.AddRange(inventoryView.navigation.buttons);
		buttons.AddRange(storageView.navigation.buttons);
		buttons.AddRange(_templates);

		foreach (var recipesTab in filterButtons)
		{
			buttons.Add(recipesTab.gameObject);
		}

		foreach (var cost in costsPool)
		{
			buttons.Add(cost.gameObject);
		}

		navigation.buttons = buttons;
	}

	/// <summary>
	/// Selecting the All filter first reactivates every recipe. If navigation's current selectable
	/// is an inventory slot, that slot becomes the active one.
	/// </summary>
	private void HandleFirstSelected()
	{
		SelectFilter(ItemFilterType.All);

		UISlotItem firstSelected = null;
		if (navigation.currentSelectable != null)
    {
			firstSelected = navigation.currentSelectable.gameObject.GetComponent<UISlotItem>();
		}

		if (firstSelected != null)
		{
			_currentSlotActive = firstSelected.slot;
			SelectSlot(_currentSlotActive);
		}
	}

	private void SelectSlot(Slot slot)
    {
		_currentSlotActive = slot;
	}

	/// <summary>
	/// Destroys the previous show's buttons so InitRecipesList starts empty. _selectedRecipe is
	/// reset because it pointed at one of those buttons.
	/// </summary>
	private void ClearAll()
	{
		foreach (var t in _templates)
		{
			Destroy(t.gameObject);
		}
		_templates.Clear();
		_name2recipe.Clear();
		_selectedRecipe = null;
	}

	/// <summary>
	/// Entries with a null or blank name are skipped. Each button is bright only when its recipe
	/// can be crafted right now. A repeated name makes Dictionary.Add throw.
	/// </summary>
	private void InitRecipesList()
	{
		ClearAll();

		var bps = PlayerProfileController.Profile.blueprints.items;

		if (bps != null)
		{
			foreach (var bp in bps)
			{
				if (!string.IsNullOrWhiteSpace(bp?.name))
				{
					
					var template = Instantiate(recipeTemplate, rectRecipies);
					var templateData = (ItemBlueprint)DataBaseManager.GetItem(bp.name);
					template.Init(templateData, SelectRecipe);
					template.SetBright(HasItemsForRecipe(templateData));
					_name2recipe.Add(bp.name, template);
					_templates.Add(template.gameObject);
				}
			}
		}

		SortRecipes();
	}

	/// <summary>
	/// Craftable recipes come first: the comparer compares y against x, and true.CompareTo(false)
	/// is 1. List.Sort is unstable, so the order within each group is not kept. Sibling indices set
	/// the order on screen.
	/// </summary>
	private void SortRecipes()
    {
		var sortedTemplates = new List<CraftRecipeTemplate>();
		sortedTemplates.AddRange(_name2recipe.Values);
		sortedTemplates.Sort(delegate (CraftRecipeTemplate x, CraftRecipeTemplate y)
		{
			return HasItemsForRecipe(y.Task).CompareTo(HasItemsForRecipe(x.Task));
		});
		for (int i = 0; i < sortedTemplates.Count; i++)
        {
			sortedTemplates[i].transform.SetSiblingIndex(i);
        }
	}

	/// <summary>
	/// Fills one cost slot per cost item with its combined available amount and whether that amount
	/// is enough. If there are more cost items than slots, an error is logged and the remaining
	/// items are not shown.
	/// </summary>
	private void FillCostItemsPanel(ItemBlueprint task)
	{
		if (task == null)
		{
			return;
		}

		foreach (var t in costsPool)
		{
			t.Clear();
		}

		for (var i = 0; i < task.costItems.Length; i++)
		{
			if (i >= costsPool.Length)
			{
				Debug.LogError("costs pool too small");
				return;
			}

			var item = costsPool[i];
			bool has = HasItem(task.costItems[i], out int availableAmount);
			item.Init(task.costItems[i], availableAmount, has);
		}
	}

	private bool HasItemsForSelectedRecipe()
	{
		return HasItemsForRecipe(_selectedRecipe.Task);
	}

	private bool HasItemsForRecipe(ItemBlueprint bp)
	{
		foreach (var cost in bp.costItems)
		{
			if (!HasItem(cost, out int availableAmount))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Adds the amounts reported by the resource pool (only for resource ids), the storage
	/// container and the bag into availableAmount. The result is true if any single source holds
	/// enough or if the total does. Example: needing 5 when the sources report 2, 1 and 3 gives 6
	/// and true.
	/// </summary>
	private bool HasItem(ItemValuePair needed, out int availableAmount)
    {
		bool result = false;
		availableAmount = 0;
		if (StorageResources.IsResource(needed.item.Id))
        {
			bool hasEnoughResourceAmount = HasResource(needed, out int resourceAmount);
			if (hasEnoughResourceAmount)
            {
				result = true;
			}
			availableAmount += resourceAmount;
		}
        if (_storage.IsContainItemAmount(needed.item.Id, needed.value, out int storageAmount))
        {
            result = true;
        }
		availableAmount += storageAmount;
		if (_inventory.Bag.IsContainItemAmount(needed.item.Id, needed.value, out int invAmount))
        {
            result = true;
        }
		availableAmount += invAmount;
		if(availableAmount >= needed.value)
        {
			result = true;
        }
		return result;
    }

	/// <summary>
	/// Reads the current storage's resource pool, which is separate from the _storage container.
	/// GetResourceByName has to return an entry for every id that IsResource accepts.
	/// </summary>
	private bool HasResource(ItemValuePair needed, out int availableAmount)
    {
        StorageResources storageResources = PlayerInventoryManager.GetCurrentStorageInventory().GetResources();
        StorageResource storageResource = storageResources.GetResourceByName(needed.item.Id);
        availableAmount = storageResource.Value;
        return availableAmount >= needed.value;
    }

	/// <summary>
	/// Consumes costs in this order: resource pool, storage container, bag. Example: a cost of 5
	/// with 2 in the pool takes those 2 and passes 3 to the storage call. Only if that call returns
	/// false is the invResult it removed subtracted, and the rest is taken from the bag. Quest
	/// results go to the quest items; other results go to the bag, and anything the bag cannot hold
	/// is dropped at the player's center.
	/// </summary>
	private void RunSelectedRecipe()
	{
        StorageResources storageResources = PlayerInventoryManager.GetCurrentStorageInventory().GetResources();

        var inventoryBag = PlayerInventoryManager.GetCurrentPlayerInventory().Bag;

		//removing
		foreach (var cost in _selectedRecipe.Task.costItems)
		{
			int costAmount = cost.value;

            if (StorageResources.IsResource(cost.item.Id))
            {
                StorageResource storageResource = storageResources.GetResourceByName(cost.item.Id);
                int valueToRemoveFromResource = Mathf.Min(costAmount, storageResource.Value);
                storageResource.Value -= valueToRemoveFromResource;
                costAmount = costAmount - valueToRemoveFromResource;
            }
            if (costAmount > 0)
			{
				if (!InventoryUtility.TryRemoveAsMuchItemsAsPossible(cost.item.Id, costAmount, _storage, out int invResult))
				{
					costAmount = costAmount - invResult;
					if (costAmount > 0)
					{
						InventoryUtility.TryRemoveAsMuchItemsAsPossible(cost.item.Id, costAmount, _inventory.Bag, out invResult);
					}
				}
			}
		}

		//adding
		foreach (var result in _selectedRecipe.Task.resultItems)
        {
			var slotItem = new SlotItem(result.item, result.value);
			if (result.item.Type == ItemType.QuestItem)
			{
				PlayerInventoryManager.AddQuestItem(slotItem);
			}
			else
            {
				bool hasAdded = InventorySystem.InventoryUtility.TryAddItem(slotItem, _inventory.Bag);
				if (hasAdded)
				{
					slotItem.data.TryRunOnPickupEvents(PlayerProfileController.Profile);
				}
				else
				{
					ItemDroperHelper.DropSlotItem(slotItem, ZoneManager.Instance.actualLocation, PlayerManager.instancePlayer.Center);
				}

				CheckForAchievements(result.item);
            }
        }

        // Saving happens once per craft, after both the removal and the addition.
        GamePlayStateManager.Inst.SaveInventoryAndStorage();
        Achievements.AchievementsController.achievements.craftFirstItem.Unlock();

		// Runs the recipe's own craft events in addition to adding the items.
		_selectedRecipe.Run();
		GameUIMessages.DisplayText(LocalizationManager.GetText(doneTextID) + ": " + LocalizationManager.GetText(_selectedRecipe.Task.nameId), Color.white);
	}

	/// <summary>
	/// An id containing "Enchanted" or "enchanted" unlocks one achievement, and a level 3 weapon
	/// unlocks another. Clothes are recorded toward the clothing achievement, which unlocks once
	/// all of them are marked.
	/// </summary>
	private void CheckForAchievements(ItemData item)
    {
		string idOfCraftedItem = item.Id;
		Debug.Log("Crafted: " + idOfCraftedItem);
		if(idOfCraftedItem.Contains("Enchanted") || idOfCraftedItem.Contains("enchanted"))
        {
			Achievements.AchievementsController.achievements.craftEnchantedItem.Unlock();
        }

		if (item.Type == ItemType.Weapon)
		{
			WeaponData weaponItem = item as WeaponData;
			if (weaponItem != null)
			{
				if(weaponItem.level == 3)
                {
					Achievements.AchievementsController.achievements.craftLevel3Weapon.Unlock();
				}
			}
			else
			{
				Debug.LogError("The item '" + idOfCraftedItem +
					"' is marked as Weapon, but it cannot be casted to WeaponData type");
			}
		}
		else if(item.Type == ItemType.Clothes)
        {
			ClothesData clothes = item as ClothesData;
			if(clothes != null)
            {
				Achievements.AchievementsController.achievements.craftAllEnchantedClothing.MarkClothesItemAsCrafted(clothes);
				Achievements.AchievementsController.achievements.craftAllEnchantedClothing.UnlockIfAllCrafted();
            }
			else
            {
				Debug.LogError("The item '" + idOfCraftedItem +
					"' is marked as Clothes, but it cannot be casted to ClothesData type");
			}
        }
	}

	/// <summary>
	/// Only the matching tab is bright. Recipes outside the filter are moved under filtRecipiesRoot
	/// and deactivated; All moves every recipe back and activates it.
	/// </summary>
	private void SelectFilter(ItemFilterType type)
	{
		foreach(var item in filterButtons)
		{
			item.SetBright(item.type == type);
		}

		filterHeader.text = LocalizationManager.GetText(GetFilterLocID(type));

		foreach (var recipeItem in _name2recipe.Values)
		{
			if (type == ItemFilterType.All)
			{
				recipeItem.transform.SetParent(rectRecipies);
				recipeItem.gameObject.SetActive(true);
			}
			else
			{
				var rightFilter = recipeItem.FilterType == type;
				recipeItem.transform.SetParent(rightFilter ? rectRecipies : filtRecipiesRoot);
				recipeItem.gameObject.SetActive(rightFilter);
			}
		}
	}

	/// <summary>
	/// Localization ids for the filter header. Types not listed, such as Trash, give 0.
	/// </summary>
	private int GetFilterLocID(ItemFilterType type)
	{
		switch (type)
		{
			case ItemFilterType.All:
				return 650;
			case ItemFilterType.Weapons:
				return 633;
			case ItemFilterType.Equips:
				return 634;
			case ItemFilterType.Usable:
				return 635;
			case ItemFilterType.WeaponParts:
				return 636;
			case ItemFilterType.Resources:
				return 651;
		}

		return 0;
	}

	/// <summary>
	/// Blocks input and works in real time: it fades the content out while the item silhouette
	/// fades in, fills the silhouette, waits, then fades the content back. t is elapsed time over
	/// duration; for example, 0.1 s of 0.25 s gives a content alpha of 0.6. Mathf.Lerp clamps t, so
	/// a last frame past the duration still ends at exactly 0 or 1.
	/// </summary>
	IEnumerator CraftingCoroutine(int amount)
	{
		contentCanvas.interactable = false;
		contentCanvas.blocksRaycasts = false;

		itemShapeImg.gameObject.SetActive(true);
		itemShapeImg.sprite = _selectedRecipe.Data.icon;
		itemShapeFillerImg.sprite = _selectedRecipe.Data.icon;

		_lastCapturedTime = Time.realtimeSinceStartup;
		_currentTime = 0;

		while(_currentTime < UIFadeInDuration)
		{
			_currentTime = Time.realtimeSinceStartup - _lastCapturedTime;
			float alpha = _currentTime / UIFadeInDuration;
			contentCanvas.alpha = Mathf.Lerp(1, 0, alpha);
			itemShapeImg.color = new Color(itemShapeImg.color.r, itemShapeImg.color.g, itemShapeImg.color.b, Mathf.Lerp(0, 1, alpha));
			yield return null;
		}

		_lastCapturedTime = Time.realtimeSinceStartup;
		_currentTime = 0;

		while (_currentTime < CraftingItemColorFillingDuration)
		{
			_currentTime = Time.realtimeSinceStartup - _lastCapturedTime;
			float fillAmount = _currentTime / CraftingItemColorFillingDuration;
			itemShapeFillerImg.fillAmount = Mathf.Lerp(0, 1, fillAmount);
			yield return null;
		}

		yield return new WaitForSecondsRealtime(AfterCraftDelayDuration);

		_lastCapturedTime = Time.realtimeSinceStartup;
		_currentTime = 0;

		while (_currentTime < UIFadeOutDuration)
		{
			_currentTime = Time.realtimeSinceStartup - _lastCapturedTime;
			float alpha = _currentTime / UIFadeOutDuration;
			contentCanvas.alpha = Mathf.Lerp(0, 1, alpha);
			itemShapeImg.color = new Color(itemShapeImg.color.r, itemShapeImg.color.g, itemShapeImg.color.b, Mathf.Lerp(1, 0, alpha));
			yield return null;
		}

		// Each pass removes one set of recipe costs and adds its results. amount comes from Run or
		// CraftAll and is not recounted here.
		for(int i = 0; i < amount; i++)
        {
			RunSelectedRecipe();
        }
		// Refreshes the cost slots and the craft-all count from the new stock.
		FillCostItemsPanel(_selectedRecipe.Task);

		contentCanvas.interactable = true;
		contentCanvas.blocksRaycasts = true;

		itemShapeImg.gameObject.SetActive(false);

		UpdateCraftAllButtonText();

		yield return null;
	}
}
