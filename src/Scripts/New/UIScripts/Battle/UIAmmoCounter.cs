/*
 * Shows the magazine of the local player's active ranged weapon as "ammo/size" text and a fill
 * bar, polling every frame through Refresh. Initialize, SetNewAmmo and Update all lead to Refresh,
 * which caches the last shown pair and rewrites the text and bar only when ammo or magazine size
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ammo left in the magazine of the active ranged weapon (battle HUD); follows shots and reloads.
/// </summary>
public class UIAmmoCounter : MonoBehaviour
{
	public GameObject view;
	public UIText ammoText;
	public Image fillBar;

	/// <summary>
	/// -1 means nothing shown yet, so the first real reading never matches the cache.
	/// </summary>
	private int shownAmmo = -1;
	private int shownMagazine = -1;

	public void Initialize()
	{
		SetNewAmmo();
	}

	/// <summary> The weapon changed: show its magazine </summary>
	public void SetNewAmmo()
	{
		shownAmmo = -1;
		shownMagazine = -1;
		Refresh();
	}

	void Update()
	{
		Refresh();
	}

	private void Refresh()
	{
		var player = PlayerManager.instancePlayer;
		if (player == null)
		{
			return;
		}

		var weaponItem = player.ActiveWeaponItem;
		var weapon = player.rangedWeapon;
		// A positive MagazineSize is required here, which also keeps the division in the fill bar
		// from dividing by zero.
		bool hasMagazine = weaponItem != null && weaponItem.state != null && weapon != null && weapon.parameters != null
			&& weapon.parameters.MagazineSize > 0;

		if (view != null && view.activeSelf != hasMagazine)
		{
			view.SetActive(hasMagazine);
		}

		if (!hasMagazine)
		{
			// Clearing the cache makes the next weapon with a magazine redraw even if its numbers
			// match the last shown ones.
			shownAmmo = -1;
			return;
		}

		int ammo = weaponItem.state.ammoResidual;
		int magazine = weapon.parameters.MagazineSize;
		if (ammo == shownAmmo && magazine == shownMagazine)
		{
			return;
		}

		shownAmmo = ammo;
		shownMagazine = magazine;

		if (ammoText != null)
		{
			ammoText.SetText(ammo + "/" + magazine);
		}
		if (fillBar != null)
		{
			// For example, 7 of 30 gives 0.233; the clamp keeps the bar within 0 to 1 if ammo
			// exceeds the magazine size.
			fillBar.fillAmount = Mathf.Clamp01((float)ammo / magazine);
		}
	}
}
