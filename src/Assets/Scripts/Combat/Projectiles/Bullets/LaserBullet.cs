/*
 * Each frame measures how far the beam reaches, then on a timed tick applies damage and effects to
 * the units the beam crosses. Initialize must run before use to set the range and the damage and
 * effect lists, and Clear empties them so the object can be reused. The obstacle distance found by
 * the raycast also limits the sphere cast, so units behind an obstacle are not hit. CurrentLength
 * is updated every frame, including between ticks.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A beam fired by a laser weapon: it lasts while the weapon fires, reaches along its direction
/// (transform.right) up to the shot range or the first obstacle, and damages the units it crosses
/// every tick interval.
/// </summary>
public class LaserBullet : MonoBehaviour
{
    [Tooltip("Маска врагов")]
    [SerializeField] protected LayerMask enemy;
    [Tooltip("Маска препятствий, которые останавливают луч")]
    [SerializeField] protected LayerMask obstacles;
    [Tooltip("Интервал нанесения урона, сек")]
    [SerializeField] protected float tickInterval = 0.25f;
    [Tooltip("Толщина луча, юнитов")]
    [SerializeField] protected float radius = 0.1f;
    [Tooltip("Анимация попадания")]
    public GameObject impactAnimation;

    protected List<Damage> allDamage = new List<Damage>();
    protected List<EffectContainer> specialEffects = new List<EffectContainer>();
    protected float range;
    protected float nextTickTime;

    private readonly List<Unit> hitUnits = new List<Unit>();

    public float CurrentLength { get; private set; }

    public void Clear()
    {
        allDamage = new List<Damage>();
        specialEffects = new List<EffectContainer>();
        hitUnits.Clear();
        CurrentLength = 0;
        nextTickTime = 0;
    }

    public void Initialize(float shotRange, List<Damage> damage, List<EffectContainer> effects)
    {
        range = shotRange;
        allDamage = damage ?? new List<Damage>();
        specialEffects = effects ?? new List<EffectContainer>();
        // Setting this to the current time makes the first Update after Initialize deal damage at
        // once.
        nextTickTime = Time.time;
    }

    protected virtual void Update()
    {
        Vector3 origin = transform.position;
        Vector3 direction = transform.right;

        CurrentLength = range;
        // With an empty obstacle mask no raycast is made, and the beam always reaches the full
        // range.
        if (obstacles.value != 0 && Physics.Raycast(origin, direction, out RaycastHit block, range, obstacles, QueryTriggerInteraction.Ignore))
        {
            CurrentLength = block.distance;
        }

        if (Time.time < nextTickTime)
        {
            return;
        }
        // Ticks are at least 0.02 s apart. With a tickInterval of 0 or less, a unit is hit at most
        // about 50 times a second, not once per frame.
        nextTickTime = Time.time + Mathf.Max(0.02f, tickInterval);

        // The list is cleared on each tick. It only stops a unit with several colliders in the
        // cast from being damaged twice in the same tick.
        hitUnits.Clear();
        // An enemy mask of 0 falls back to the default raycast layers.
        RaycastHit[] hits = Physics.SphereCastAll(origin, radius, direction, CurrentLength, enemy.value != 0 ? enemy.value : Physics.DefaultRaycastLayers);
        foreach (var hit in hits)
        {
            if (hit.collider == null) continue;
            Unit unit = hit.collider.GetComponentInParent<Unit>();
            if (unit == null)
            {
                var additional = hit.collider.GetComponent<AdditionalDamageCollider>();
                if (additional != null) unit = additional.unit;
            }
            if (unit == null || unit.isDead || unit.type == UnitType.Player || hitUnits.Contains(unit)) continue;
            hitUnits.Add(unit);

            // SphereCastAll gives distance 0 and a zero point for colliders that already overlap
            // the sphere at its start. In that case the beam origin is used as the hit point.
            Vector3 point = hit.distance <= 0f && hit.point == Vector3.zero ? origin : hit.point;
            foreach (var damage in allDamage)
            {
                // Each unit gets its own clone, so the Damage objects in allDamage are never
                // handed to units.
                if (damage != null) unit.SetDamage(damage.Clone(), point);
            }
            foreach (var effect in specialEffects)
            {
                if (effect != null && effect.effectFactory != null)
                    unit.SetEffect(effect.effectFactory.GetEffect(1), point);
            }

            if (impactAnimation != null && ZoneManager.Instance != null && ZoneManager.Instance.ZoneObjectPool != null)
            {
                var impact = ZoneManager.Instance.ZoneObjectPool.GetObject(impactAnimation);
                impact.transform.position = point;
            }
        }
    }
}
