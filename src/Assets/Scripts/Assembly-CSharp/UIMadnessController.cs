/*
 * Eases a madness factor toward TargetValue each frame and applies it in three places: the
 * material's _Coefficient through curveFactor, the vignette alpha, and the zone's saturation
 * through curveSaturation. SetSpecial sets the material's _Happiness flag, and Update clears it 10
 * seconds of game time after it was turned on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMadnessController : MonoBehaviour
{
    public Material material;
    public Image vignette;

    public static UIMadnessController Instance;

    public AnimationCurve curveFactor;
    public AnimationCurve curveSaturation;

    [Range(0f, 10f)]
    public float speed = 1f;
    public float vignetteMaxAlpha = 0.6f;

    private float target = 0;
    public float TargetValue
    {
        get
        {
            return target;
        }
        set
        {
            // Clamped to 0..1, so the factor never leaves that range.
            target = Mathf.Clamp01(value);
        }
    }


    private float current = 0;
    private void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        SetMainCoefficient(0);
    }

    private float specialEndTime;
    private bool special;

    private const float specialTime = 10f;

    void Update()
    {
        if(special && Time.time >= specialEndTime)
        {
            SetSpecial(false);
        }

        if (Mathf.Approximately(current, target))
        {
            return;
        }
        // Each frame covers a fraction speed*deltaTime of the remaining gap; e.g. speed 1,
        // deltaTime 0.02, current 0 and target 1 give 0.02. Easing stops once the two values are
        // approximately equal.
        SetMainCoefficient(Mathf.Lerp(current, target, speed * Time.deltaTime));
    }

    private void SetMainCoefficient(float value)
    {
        current = value;
        material.SetFloat("_Coefficient", curveFactor.Evaluate(current));
        // Alpha rises linearly up to vignetteMaxAlpha; with 0.6, a factor of 0.5 gives 0.3.
        vignette.color = new Color(0, 0, 0, Mathf.Lerp(0, vignetteMaxAlpha, current));

        SetColorCorrections(value);
    }

    public void SetSpecial(bool active)
    {
        special = active;
        if (active)
        {
            specialEndTime = Time.time + specialTime;
        }
        material.SetFloat("_Happiness", (active ? 1 : 0));
    }

    private void SetColorCorrections(float factor)
    {
        var corrections = ZoneManager.Instance?.colorEffects;
        if (corrections == null)
        {
            return;
        }
        corrections.saturation.SetValue(new UnityEngine.Rendering.ClampedFloatParameter(curveSaturation.Evaluate(factor), -100, 100, false));
    }
}
