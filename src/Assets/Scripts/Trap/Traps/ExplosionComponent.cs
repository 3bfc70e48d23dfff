/*
 * Explode runs once per component: it spawns the blast prefab, which is destroyed after
 * explosionTtl, shakes the camera, damages the area through DamageArea, raises OnExplode and can
 * destroy its own object. DamageArea is static and takes its center, mask, damages, effects and a
 * unit to skip as arguments, so it works without a component and returns the units it hit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Explosion of a trap or a room object: damages and affects every unit within radius, shows the blast.
/// </summary>
public class ExplosionComponent : MonoBehaviour
{
    [Tooltip("Радиус взрыва, юнитов")]
    public float radius = 2f;
    [Tooltip("Слои, по которым наносится урон")]
    public LayerMask damageMask = ~0;
    [Header("Урон")]
    public List<Damage> allDamage = new List<Damage>();
    [Header("Специальные эффекты")]
    public List<EffectContainer> specialEffects = new List<EffectContainer>();
    [Header("Визуализация")]
    [Tooltip("Префаб взрыва")]
    public GameObject explosionPrefab;
    [Tooltip("Время жизни префаба взрыва, сек")]
    public float explosionTtl = 2f;
    [Tooltip("Трясти камеру")]
    public bool shakeCamera = true;
    [Tooltip("Уничтожить объект после взрыва")]
    public bool destroyOnExplode;

    public bool Exploded { get; private set; }

    public event System.Action OnExplode;

    public void Explode()
    {
        // Exploded guards the whole method: a second call does nothing, even if the object is not
        // destroyed.
        if (Exploded)
        {
            return;
        }
        Exploded = true;

        Vector3 center = transform.position;

        if (explosionPrefab != null)
        {
            var blast = Instantiate(explosionPrefab, center, Quaternion.identity);
            Destroy(blast, explosionTtl);
        }

        if (shakeCamera && CameraManager.Instance != null)
        {
            CameraManager.Instance.Shake(0.3f, 0.3f);
        }

        // No unit is skipped here: null is passed as the one to ignore.
        DamageArea(center, radius, damageMask, allDamage, specialEffects, null);

        // Listeners are told after the damage is done and before the object may be destroyed.
        OnExplode?.Invoke();

        if (destroyOnExplode)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Every unit with a collider within radius of center gets each damage (and effect) once.
    /// </summary>
    public static List<Unit> DamageArea(Vector3 center, float radius, LayerMask mask, List<Damage> damages,
        List<EffectContainer> effects, Unit ignore)
    {
        var hitUnits = new List<Unit>();
        // A unit with several colliders in the sphere is found several times; hitUnits keeps it to
        // one hit.
        Collider[] colliders = Physics.OverlapSphere(center, radius, mask);
        foreach (var col in colliders)
        {
            if (col == null) continue;
            Unit unit = col.GetComponentInParent<Unit>();
            if (unit == null)
            {
                // A collider with no Unit above it can still point to one through
                // AdditionalDamageCollider.
                var additional = col.GetComponent<AdditionalDamageCollider>();
                if (additional != null) unit = additional.unit;
            }
            if (unit == null || unit == ignore || unit.isDead || hitUnits.Contains(unit)) continue;
            hitUnits.Add(unit);

            // The hit point is the point of this collider closest to the center, the center itself
            // when it lies inside the collider.
            Vector3 hitPoint = col.ClosestPoint(center);
            if (damages != null)
            {
                foreach (var damage in damages)
                {
                    if (damage == null) continue;
                    // Each unit is given its own copy, not the listed damage object.
                    var d = damage.Clone();
                    unit.SetDamage(d, hitPoint);
                }
            }
            if (effects != null)
            {
                foreach (var effect in effects)
                {
                    if (effect == null || effect.effectFactory == null) continue;
                    unit.SetEffect(effect.effectFactory.GetEffect(1), hitPoint);
                }
            }
        }
        return hitUnits;
    }
}
