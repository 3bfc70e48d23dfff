/*
 * Keeps a list of the interactive items whose colliders are in the trigger and, on each OnUpdate
 * of the player, picks the nearest one not activated yet. Select moves the outline and key hint
 * from the old current item to the new one, and the use input then uses current. Only a live,
 * locally controlled player gets a selection; otherwise current is cleared.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger around the player that finds interactive objects (chests, altars, pickables...): the closest one
/// not used yet is outlined with its key hint, and the use key uses it.
/// </summary>
public class PlayerTriggerInteractiveObjects : MonoBehaviour {
	private readonly List<IInteractiveItem> items = new List<IInteractiveItem>();
	private UnitPlayer player;
	private IInteractiveItem current;

	public IInteractiveItem Current => current;

	public void Init(UnitPlayer player) {
		// Init again unsubscribes from the old player, so UpdateInteraction never runs twice per
		// frame or for a player that is gone.
		if (this.player != null) {
			this.player.OnUpdate -= UpdateInteraction;
		}
		this.player = player;
		player.OnUpdate += UpdateInteraction;
	}

	private void OnDestroy() {
		if (player != null) {
			player.OnUpdate -= UpdateInteraction;
		}
	}

	private void OnTriggerEnter(Collider other) {
		var item = FindItem(other);
		if (item != null && !items.Contains(item)) {
			items.Add(item);
		}
	}

	private void OnTriggerExit(Collider other) {
		var item = FindItem(other);
		if (item == null) {
			return;
		}
		items.Remove(item);
		if (item == current) {
			Select(null);
		}
	}

	private static IInteractiveItem FindItem(Collider other) {
		if (other == null) {
			return null;
		}
		var item = other.GetComponent<IInteractiveItem>();
		if (item == null) {
			// The item can sit on a parent of the collider.
			item = other.GetComponentInParent<IInteractiveItem>();
		}
		return item;
	}

	private void UpdateInteraction() {
		// Destroyed Unity objects equal null only through Unity's own comparison, so the cast
		// catches items destroyed without OnTriggerExit.
		items.RemoveAll(x => x == null || (x is Object o && o == null));

		IInteractiveItem closest = null;
		if (player != null && !player.isDead && player.IsControlledLocally) {
			float best = float.MaxValue;
			foreach (var item in items) {
				if (item.isActivate) {
					continue;
				}
				// Positions become Vector2, so z is dropped from the distance.
				float d = Vector2.Distance(item.position, player.Center);
				if (d < best) {
					best = d;
					closest = item;
				}
			}
		}

		if (closest != current) {
			Select(closest);
		}

		// current can be non-null only when the player check above passed, so player is set here.
		if (current != null && player.input.isUse) {
			var used = current;
			used.Use(player);
			// An item that is still not activated after Use stays selected.
			if (used.isActivate) {
				Select(null);
			}
		}
	}

	private void Select(IInteractiveItem item) {
		// The old item may be destroyed already; it is not touched then.
		if (current != null && !(current is Object o && o == null)) {
			current.ShowOutline(false);
			current.ShowInputHint(false);
		}
		current = item;
		if (current != null) {
			current.ShowOutline(true);
			current.ShowInputHint(true);
		}
	}
}
