/*
 * Shows the combined stats of a set of weapon parts. UpdateStats stores the parts, finds the main
 * part and refreshes each text. Every value comes from WeaponPartTools.GetMergedStatFromParts,
 * whose out flag decides between showing the number and a "--" placeholder. The rarity row is
 * hidden on each enable until SetRarity is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGunBenchStatsSubWindow : MonoBehaviour
{
    public GameObject rarityObj;
    public Image rarityImg;
    public UIText rarityText;
    public UIText damage;
    public UIText bulletType;
    public UIText magazine;
    public UIText reload;
    public UIText disp;
    public UIText range;
    private WeaponPart[] currentParts;
    private WeaponPart currentMainpart;
    private bool hasMain;
    /// <summary>
    /// Placeholder shown when a stat is not available.
    /// </summary>
    const string emptySymbol = "--";

    private void OnEnable()
    {
        DisableRarity();
    }

    public void DisableRarity()
    {
        rarityObj.SetActive(false);
    }

    public void EnableRarity()
    {
        rarityObj.SetActive(true);
    }

    public void SetRarity(RarityType rar)
    {
        EnableRarity();
        rarityImg.color = WeaponPartTools.Rarity2BPColor(rar);
        rarityText.text = WeaponPartTools.GunRarity2Text(rar);
    }

    public void UpdateStats(WeaponPart[] parts)
    {
        currentParts = parts;
        FindMainPart();
        UpdateDamage();
        UpdateBulletType();
        UpdateMagazineSize();
        UpdateReloadSpeed();
        UpdateDispersion();
        UpdateRange();
    }

    /// <summary>
    /// Uses the first part of type Main; without one, the bullet type shows the placeholder.
    /// </summary>
    private void FindMainPart()
    {
        hasMain = false;
        currentMainpart = null;
        foreach (var part in currentParts)
        {
            if (part.partType == RangedWeaponSlotType.Main)
            {
                currentMainpart = part;
                hasMain = true;
                break;
            }
        }
    }

    private void UpdateDamage()
    {
        float dmgResult, dmg, rof;
        bool fDmg, fRof;
        dmg = WeaponPartTools.GetMergedStatFromParts(WeaponStatType.Damage, currentParts, out fDmg);
        rof = WeaponPartTools.GetMergedStatFromParts(WeaponStatType.RateOfFire, currentParts, out fRof);
        if (fDmg && fRof)
        {
            // Shows merged damage times merged rate of fire, e.g. 10 and 2.5 give "25.0"; both
            // stats must be found.
            dmgResult = dmg * rof;
            damage.text = dmgResult.ToString("F1");
        }
        else
        {
            damage.text = emptySymbol;
        }
    }

    private void UpdateBulletType()
    {
        if (hasMain)
            bulletType.text = WeaponPartTools.BulletType2Text(currentMainpart.weaponParams.PrimaryAttack.bulletType);
        else
            bulletType.text = emptySymbol;
    }

    private void UpdateMagazineSize()
    {
        int mag;
        bool fMag;
        // Floors the merged value, e.g. 12.7 shows 12; a result of 0 or less shows the
        // placeholder.
        mag = Mathf.FloorToInt(WeaponPartTools.GetMergedStatFromParts(WeaponStatType.MagazineSize, currentParts, out fMag));
        bool enab = fMag && mag > 0;
        magazine.text = enab ? mag.ToString() : emptySymbol;
    }

    private void UpdateReloadSpeed()
    {
        float reloadSpeed;
        bool fRelTime;
        reloadSpeed = WeaponPartTools.GetMergedStatFromParts(WeaponStatType.ReloadTime, currentParts, out fRelTime);
        // The merged reload stat is shown as its reciprocal, e.g. 0.5 shows "2.0".
        float reloadTime = (1f / reloadSpeed);
        bool eanb = fRelTime && reloadTime > 0;
        reload.text = eanb ? reloadTime.ToString("F1") : emptySymbol;
    }

    private void UpdateDispersion()
    {
        float dispersion;
        bool fAccuracy;
        dispersion = WeaponPartTools.GetMergedStatFromParts(WeaponStatType.Accuracy, currentParts, out fAccuracy);
        // The merged Accuracy stat fills the dispersion text, and negative values are shown as 0.
        if (dispersion < 0)
            dispersion = 0;
        disp.text = fAccuracy ? dispersion.ToString("F1") : emptySymbol;
    }

    private void UpdateRange()
    {
        float rangeVar;
        bool fShotRange;
        rangeVar = WeaponPartTools.GetMergedStatFromParts(WeaponStatType.ShotRange, currentParts, out fShotRange);
        // Negative range is shown as 0.
        if (rangeVar < 0)
            rangeVar = 0;
        range.text = fShotRange ? rangeVar.ToString("F1") : emptySymbol;
    }
}
