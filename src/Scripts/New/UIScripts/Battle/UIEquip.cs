using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Icons of the equipped items on the battle HUD, in the order of the equipment slots.
/// </summary>
public class UIEquip : MonoBehaviour
{
	public Image[] icons;

	public void StartShow()
	{
		var player = PlayerManager.instancePlayer;
		if (player == null || player.inventory == null || icons == null)
		{
			return;
		}

		var slots = player.inventory.Equip.slots;
		for (int i = 0; i < icons.Length; i++)
		{
			if (icons[i] == null) continue;

			var slot = i < slots.Count ? slots[i] : null;
			bool hasItem = slot != null && slot.IsBusy && slot.Item != null && slot.Item.data != null;
			icons[i].sprite = hasItem ? slot.Item.data.icon : null;
			icons[i].enabled = hasItem;
		}
	}
}
