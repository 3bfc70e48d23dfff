/*
 * Toggles a black-and-white overlay. Turning it on saves the zone's color-adjustment saturation
 * and forces it to -100. LateUpdate reapplies -100 every frame while the overlay image is active,
 * which comes after Update-time writers such as UIMadnessController. Turning it off restores the
 * saved value, but only if the overlay had been active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.Universal;

public class UICinemaEffectController : MonoBehaviour
{
    public static UICinemaEffectController Instance { get; private set; }

    public Image effectImage;

    public bool Active => effectImage.gameObject.activeSelf;

    private ColorAdjustments corrections;
    private float savedSaturation;
    /// <summary>
    /// Fetched from ZoneManager on first use and then cached.
    /// </summary>
    private ColorAdjustments Corrections
    {
        get
        {
            if(corrections == null)
            {
                corrections = ZoneManager.Instance.colorEffects;
            }
            return corrections;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void LateUpdate()
    {
        if(Active)
        {
            Corrections.saturation.SetValue(new UnityEngine.Rendering.ClampedFloatParameter(-100f, -100, 100, false));
        }
    }
    public void Toggle()
    {
        SetActive(!Active);
    }

    public void SetActive(bool active)
    {
        bool wasActive = Active;
        if (active && !wasActive)
        {
            savedSaturation = Corrections.saturation.value;
        }
        effectImage.gameObject.SetActive(active);
        if (active)
        {
            Corrections.saturation.SetValue(new UnityEngine.Rendering.ClampedFloatParameter(-100f, -100, 100, false));
        }
        else if (wasActive)
        {
            Corrections.saturation.value = savedSaturation;
        }
    }
}
