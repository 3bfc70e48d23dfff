using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.Universal;

public class UICinemaEffectController : MonoBehaviour
{
    public static UICinemaEffectController Instance { get; private set; }

    public Image effectImage;

    public bool Active => effectImage.gameObject.activeSelf;

    private ColorAdjustments coreections;
    private float savedSaturation;
    private ColorAdjustments Correcrions
    {
        get
        {
            if(coreections == null)
            {
                coreections = ZoneManager.Instance.colorEffects;
            }
            return coreections;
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
            Correcrions.saturation.SetValue(new UnityEngine.Rendering.ClampedFloatParameter(-100f, -100, 100, false));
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
            savedSaturation = Correcrions.saturation.value;
        }
        effectImage.gameObject.SetActive(active);
        if (active)
        {
            Correcrions.saturation.SetValue(new UnityEngine.Rendering.ClampedFloatParameter(-100f, -100, 100, false));
        }
        else if (wasActive)
        {
            Correcrions.saturation.value = savedSaturation;
        }
    }
}
