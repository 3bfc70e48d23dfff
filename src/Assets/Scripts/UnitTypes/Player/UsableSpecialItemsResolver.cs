using InventorySystem;
using Localization;

/// <summary>
/// Use of the player's quest and special items that have no effects of their own (consumables, UsableItemData,
/// are resolved by EffectsManager): the player reads the item, its name and description show over them.
/// </summary>
public class UsableSpecialItemsResolver {
	private readonly UnitPlayer player;

	public UsableSpecialItemsResolver(UnitPlayer player) {
		this.player = player;
	}

	public void UseQuestItems(Slot slot) {
		if (slot == null || !slot.IsBusy || player == null) {
			return;
		}

		ItemData data = slot.Item.data;
		if (data is UsableItemData) {
			return;
		}
		if (data.Type != ItemType.QuestItem && data.Type != ItemType.SpecialItem) {
			return;
		}

		string text = LocalizationManager.GetText(data.nameId);
		string description = data.Description;
		if (!string.IsNullOrEmpty(description)) {
			text += "\n" + description;
		}
		GameUIMessages.DisplayBubbleText(text, player.VisualCenter);
	}
}
