using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Visual reactions of a unit (or an object) to hits and effects: a colour blink on a hit, hit particles, a blood
/// splash, a stain on the floor, gibs on a violent death, and the tint of a harmful effect (poison, fire, freeze...)
/// while it lasts (the unit's EffectsManager adds and removes its effects here). Colours the unit's sprites and
/// Spine skeletons.
/// </summary>
public class FXEventSystem : MonoBehaviour
{
    [Header("Попадания")]
    [SerializeField] private GameObject hitParticlesPrefab;
    [SerializeField] private GameObject hitSplashPrefab;
    [SerializeField] private GameObject[] groundStainPrefabs = new GameObject[0];
    [SerializeField] private float hitEffectsLifeTime = 2f;

    [Header("Смерть")]
    public bool allowGibs = true;
    [SerializeField] private GameObject gibsPrefab;

    [Header("Цвет")]
    [SerializeField] private Color blinkColor = new Color(1f, 0.25f, 0.25f, 1f);
    [SerializeField] private float blinkTime = 0.1f;
    [SerializeField] [Range(0f, 1f)] private float effectTintStrength = 0.5f;
    [HideInInspector] public float baseAlphaValue = 1f;

    private Unit unit;
    private SpriteRenderer[] sprites;
    private SkeletonRenderer[] skeletons;
    private MultiSkeletonAnimationBase[] multiSkeletons;
    private Color baseColor = Color.white;
    private readonly List<ISpecialEffect> tintEffects = new List<ISpecialEffect>();
    private Coroutine blink;

    // Unity stops the blink coroutine when the object is disabled
    private void OnDisable()
    {
        if (blink != null)
        {
            // Clearing blink lets ApplyColor paint, otherwise the blink colour would stay on.
            blink = null;
            ApplyColor();
        }
    }

    public void Initialize(Unit unit)
    {
        this.unit = unit;
        // The renderer lists are cleared so Paint looks them up again under the new unit.
        sprites = null;
        skeletons = null;
        multiSkeletons = null;
        tintEffects.Clear();
        ApplyColor();
    }

    /// <summary>
    /// The colour the unit is drawn with when nothing tints it (its alpha included).
    /// </summary>
    public void SetColor(Color color)
    {
        baseColor = color;
        ApplyColor();
    }

    public void AddEffect(ISpecialEffect effect)
    {
        // Only active damaging effects tint, and each is counted once.
        if (effect == null || !effect.IsActive() || !EffectsManager.IsDamaging(effect) || tintEffects.Contains(effect))
        {
            return;
        }
        tintEffects.Add(effect);
        ApplyColor();
    }

    public void RemoveEffect(ISpecialEffect effect)
    {
        if (tintEffects.Remove(effect))
        {
            ApplyColor();
        }
    }

    public void AnimateColorBlink()
    {
        // A coroutine cannot be started on an inactive object.
        if (!isActiveAndEnabled)
        {
            return;
        }
        if (blink != null)
        {
            // A new hit restarts the blink, so the blink colour stays for blinkTime after the
            // latest hit.
            StopCoroutine(blink);
        }
        blink = StartCoroutine(Blink());
    }

    public void ShowHitParticles(Vector3 position)
    {
        Spawn(hitParticlesPrefab, position, null, hitEffectsLifeTime);
    }

    public void ShowHitSplash(Vector3 position)
    {
        Spawn(hitSplashPrefab, position, null, hitEffectsLifeTime);
    }

    /// <summary>
    /// A stain that stays on the floor of the location.
    /// </summary>
    public void ShowGroundStain(Vector3 position, ILocation location)
    {
        if (groundStainPrefabs == null || groundStainPrefabs.Length == 0)
        {
            return;
        }
        GameObject prefab = groundStainPrefabs[Random.Range(0, groundStainPrefabs.Length)];
        Spawn(prefab, position, location != null ? location.StainsContainer : null, 0);
    }

    public void ShowGibs()
    {
        ILocation location = ZoneManager.Instance != null ? ZoneManager.Instance.actualLocation : null;
        Spawn(gibsPrefab, Center, location != null ? location.StainsContainer : null, 0);
    }

    private Vector3 Center => unit != null ? unit.transform.position : transform.position;

    private IEnumerator Blink()
    {
        Color color = blinkColor;
        // The blink takes baseAlphaValue for its alpha instead of the alpha of baseColor.
        color.a = baseAlphaValue;
        Paint(color);
        yield return new WaitForSeconds(blinkTime);
        blink = null;
        ApplyColor();
    }

    // the base colour, tinted by the latest harmful effect still running
    private void ApplyColor()
    {
        // Effects that are no longer active stop tinting at the next repaint, even if RemoveEffect
        // was never called.
        tintEffects.RemoveAll(x => x == null || !x.IsActive());
        Color color = baseColor;
        if (tintEffects.Count > 0)
        {
            Color tint = VFXTextHelper.GetVFXColorTextContainer(tintEffects[tintEffects.Count - 1].GetEffectVisualType()).TextColor;
            // The tint multiplies the base colour by component. A white base, a red tint and
            // strength 0.5 give (1, 0.5, 0.5).
            color = Color.Lerp(baseColor, tint * baseColor, effectTintStrength);
            color.a = baseColor.a;
        }
        // During a blink, the colour is only worked out here. Blink paints it when it ends.
        if (blink == null)
        {
            Paint(color);
        }
    }

    private void Paint(Color color)
    {
        GameObject root = unit != null ? unit.gameObject : gameObject;
        if (sprites == null)
        {
            sprites = root.GetComponentsInChildren<SpriteRenderer>(true);
        }
        if (skeletons == null)
        {
            skeletons = root.GetComponentsInChildren<SkeletonRenderer>(true);
            // Looked up together with skeletons, so both lists are set whenever skeletons is.
            multiSkeletons = root.GetComponentsInChildren<MultiSkeletonAnimationBase>(true);
        }
        foreach (SpriteRenderer sprite in sprites)
        {
            if (sprite != null) sprite.color = color;
        }
        foreach (SkeletonRenderer skeleton in skeletons)
        {
            if (skeleton != null && skeleton.Skeleton != null) skeleton.Skeleton.SetColor(color);
        }
        // a multi-skeleton keeps the colour for the skeleton it switches to
        foreach (MultiSkeletonAnimationBase multiSkeleton in multiSkeletons)
        {
            if (multiSkeleton != null && multiSkeleton.CurrentSkeletonAnimation != null) multiSkeleton.CurrentColor = color;
        }
    }

    private static void Spawn(GameObject prefab, Vector3 position, Transform parent, float lifeTime)
    {
        if (prefab == null)
        {
            return;
        }
        GameObject instance = Instantiate(prefab, position, Quaternion.identity);
        if (parent != null)
        {
            // worldPositionStays keeps the instance at the spawn position under the new parent.
            instance.transform.SetParent(parent, true);
        }
        // A lifetime of 0 keeps the instance for good, as for stains and gibs.
        if (lifeTime > 0)
        {
            Destroy(instance, lifeTime);
        }
    }
}
