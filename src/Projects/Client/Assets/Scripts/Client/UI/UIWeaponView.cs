/*
 * Shows a ranged weapon's icon, and hides the image when the weapon, its parameters or its icon is
 * missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWeaponView : MonoBehaviour
{
    public Image weaponIco;

    public void SetNewIco(RangedWeapon weapon)
    {
        if (weapon == null || weapon.parameters == null || weapon.parameters.uiIco == null)
        {
            weaponIco.enabled = false;
        }
        else
        {
            weaponIco.enabled = true;
            weaponIco.sprite = weapon.parameters.uiIco;
        }
    }
}
