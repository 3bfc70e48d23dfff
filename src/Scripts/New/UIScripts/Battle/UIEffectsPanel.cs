/*
 * Rebuilds the player's effect icons every frame from the EffectsManager's list, reusing a pool of
 * UIEffectItem objects, and forwards oxygen changes of the player's stats to the callback given in
 * Init. Icons appear in the order GetAllEffects returns the effects. The stats subscription is
 * rechecked each frame, so a new player or stats manager is picked up without any extra call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Icons of the effects acting on the player (battle HUD), one UIEffectItem per active effect with an icon.
/// </summary>
public class UIEffectsPanel : MonoBehaviour
{
	public Canvas canvas;
	public RectTransform content;
	public UIEffectItem itemPrefab;
	public UIEffectIconHolder icons;

	/// <summary>
	/// The pool only grows; items past the ones in use are hidden, not destroyed.
	/// </summary>
	private readonly List<UIEffectItem> items = new List<UIEffectItem>();
	private readonly List<UIEffectItem> activeItems = new List<UIEffectItem>();
	private Action<bool> onOxygenPanelActive;
	/// <summary>
	/// Remembered so the handler can be moved when the stats object changes and detached when the
	/// panel is destroyed.
	/// </summary>
	private PlayerStatsManager subscribedStats;

	/// <param name="onOxygenPanelActive"> called with true while the player's oxygen runs out, false when it fills </param>
	public void Init(Action<bool> onOxygenPanelActive)
	{
		this.onOxygenPanelActive = onOxygenPanelActive;
	}

	public UIEffectItem[] GetActiveEffects()
	{
		return activeItems.ToArray();
	}

	void Update()
	{
		var player = PlayerManager.instancePlayer;
		if (player == null)
		{
			return;
		}

		// Costs only a reference comparison while the stats object stays the same.
		SubscribeOxygen(player.playerStatsManager);

		var manager = player.GetEffectManager();
		var effects = manager != null ? manager.GetAllEffects() : null;

		// Inactive effects and effects without an icon take no slot, so with three active effects
		// of which one has no icon, items 0 and 1 are used.
		activeItems.Clear();
		if (effects != null)
		{
			foreach (var effect in effects)
			{
				if (effect == null || !effect.IsActive()) continue;

				Sprite icon = GetIcon(effect);
				if (icon == null) continue;

				// Asking for index activeItems.Count fills the pool from the front, keeping the
				// used items contiguous.
				var item = GetItem(activeItems.Count);
				item.gameObject.SetActive(true);
				item.Init(icon, effect);
				activeItems.Add(item);
			}
		}

		// Hides the surplus: with five pooled items and two in use, items 2 to 4 are switched off.
		for (int i = activeItems.Count; i < items.Count; i++)
		{
			if (items[i].gameObject.activeSelf)
			{
				items[i].gameObject.SetActive(false);
			}
		}
	}

	private UIEffectItem GetItem(int index)
	{
		while (items.Count <= index)
		{
			var item = Instantiate(itemPrefab, content != null ? content : transform);
			items.Add(item);
		}
		return items[index];
	}

	private Sprite GetIcon(ISpecialEffect effect)
	{
		if (icons == null)
		{
			return null;
		}

		switch (effect.GetEffectVisualType())
		{
			case EffectVisualType.Acid: return icons.acidEffectIcon;
			case EffectVisualType.Fire: return icons.fireEffectIcon;
			case EffectVisualType.Poison: return icons.poisonEffectIcon;
			case EffectVisualType.Mental: return icons.mentalEffectIcon;
			case EffectVisualType.Electrical: return icons.electricalEffectIcon;
			case EffectVisualType.Ice:
			// Ice and Freeze share one icon; any other visual type, Teleport and Global among
			// them, gets no icon and so no slot.
			case EffectVisualType.Freeze: return icons.iceEffectIcon;
			case EffectVisualType.Bleeding: return icons.bleedingIcon;
			case EffectVisualType.Stun: return icons.stunIcon;
			case EffectVisualType.Debuff: return icons.debuffEffectIcon;
			case EffectVisualType.Heal: return icons.healEffectIcon;
			case EffectVisualType.Improvement: return icons.improvementEffectIcon;
			case EffectVisualType.Invulnerability: return icons.invulnerabilityEffectIcon;
			case EffectVisualType.Invisibility: return icons.invisibilityEffectIcon;
			default: return null;
		}
	}

	private void SubscribeOxygen(PlayerStatsManager stats)
	{
		if (stats == subscribedStats)
		{
			return;
		}
		if (subscribedStats != null)
		{
			subscribedStats.OnOxygenChanged -= OnOxygenChanged;
		}
		subscribedStats = stats;
		if (subscribedStats != null)
		{
			subscribedStats.OnOxygenChanged += OnOxygenChanged;
		}
	}

	private void OnOxygenChanged(float delta)
	{
		// A negative delta (oxygen falling) sends true; zero or a rise sends false.
		onOxygenPanelActive?.Invoke(delta < 0);
	}

	void OnDestroy()
	{
		// Passing null unhooks the handler from the stats object it was attached to.
		SubscribeOxygen(null);
	}
}
