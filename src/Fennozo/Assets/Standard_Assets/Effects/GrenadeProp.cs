/*
 * Throw sets up a flight from the grenade's current position to a floor point along the throw
 * direction, and IsFlying lets Update move it. Each frame Update moves it along a straight line
 * from start to end, raised by a parabolic height, and when the flight ends it calls Explode.
 * Explode places the explosion and soot prefabs, damages the area, shakes the camera, and then
 * returns the object to the zone pool or destroys it. Explode can also be called directly, which
 * ends any flight in progress.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A thrown grenade: flies along an arc to the aimed point, explodes there (damage in a radius),
/// leaves its explosion prefab and soot, and disappears.
/// </summary>
public class GrenadeProp : MonoBehaviour, IThrowable
{
    [Header("Полёт")]
    [Tooltip("Скорость полёта, юнитов/сек")]
    public float flightSpeed = 8f;
    [Tooltip("Высота дуги полёта, юнитов")]
    public float arcHeight = 1f;
    [Tooltip("Минимальное время полёта, сек")]
    public float minFlightTime = 0.3f;

    [Header("Взрыв")]
    [Tooltip("Радиус взрыва, юнитов")]
    public float explosionRadius = 2f;
    [Tooltip("Слои, по которым наносится урон")]
    public LayerMask damageMask = ~0;
    public List<Damage> allDamage = new List<Damage>();
    public List<EffectContainer> specialEffects = new List<EffectContainer>();
    [Tooltip("Префаб взрыва")]
    public GameObject explosionPrefab;
    [Tooltip("Следы взрыва на полу")]
    public GameObject explosionSoot;
    [Tooltip("Время жизни префаба взрыва, сек")]
    public float ttlAfterExplosion = 3f;

    /// <summary>
    /// Direction of the last throw (on the floor plane).
    /// </summary>
    [HideInInspector] public Vector3 lastThrowDirection;

    /// <summary>
    /// Who threw it (not hurt by his own grenade when set).
    /// </summary>
    [HideInInspector] public Unit thrower;

    public bool IsFlying { get; private set; }

    private Vector3 startPoint;
    private Vector3 endPoint;
    private float flightTime;
    private float elapsed;

    public virtual void Throw(Vector3 direction, float distance)
    {
        lastThrowDirection = direction.normalized;
        startPoint = transform.position;
        // A negative distance is clamped to 0, so the grenade lands where it starts.
        endPoint = AngleHelper.OnFloor(startPoint + lastThrowDirection * Mathf.Max(0f, distance));
        // Flight time is distance divided by speed, but never below minFlightTime. Speed is
        // floored at 0.01 so the division cannot be by zero. For example, distance 4 at speed 8
        // gives 0.5 s, while distance 1 gives 0.125 s, which is raised to 0.3 s.
        flightTime = Mathf.Max(minFlightTime, distance / Mathf.Max(0.01f, flightSpeed));
        elapsed = 0;
        IsFlying = true;
    }

    protected virtual void Update()
    {
        if (!IsFlying)
        {
            return;
        }

        elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(elapsed / flightTime);
        Vector3 pos = Vector3.Lerp(startPoint, endPoint, t);
        // the arc: h above the floor point (seen h higher on the screen, at the floor point's depth)
        float h = arcHeight * 4f * t * (1f - t);
        // 4t(1-t) is 0 at both ends of the flight and 1 at t = 0.5. With arcHeight 1, the grenade
        // is highest, 1 unit up, halfway through its flight.
        transform.position = AngleHelper.Point2PointOnHeight(new Vector3(pos.x, pos.y + h, pos.z), h);

        if (t >= 1f)
        {
            IsFlying = false;
            // This snaps to the aimed floor point, so the blast is placed there and not at the
            // last raised arc position.
            transform.position = endPoint;
            Explode();
        }
    }

    public void Explode()
    {
        // IsFlying is cleared here as well, so a direct call stops Update from moving a grenade
        // that is about to be removed.
        IsFlying = false;
        PlaceExplosionPrefab();
        PlaceExplosionSootPrefab();
        // Damage is centred on the grenade's current position, so a direct call during a flight
        // explodes where it is.
        ExplosionComponent.DamageArea(transform.position, explosionRadius, damageMask, allDamage, specialEffects, thrower);
        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.Shake(0.2f, 0.2f);
        }
        Remove();
    }

    protected virtual void PlaceExplosionPrefab()
    {
        if (explosionPrefab != null)
        {
            var blast = Instantiate(explosionPrefab, transform.position, Quaternion.identity);
            Destroy(blast, ttlAfterExplosion);
        }
    }

    protected virtual void PlaceExplosionSootPrefab()
    {
        if (explosionSoot != null)
        {
            // The soot is tilted 60 degrees about X, the same floor tilt FireAreaVFX uses by
            // default.
            var soot = Instantiate(explosionSoot, transform.position, Quaternion.Euler(60, 0, 0));
            var location = ZoneManager.Instance != null ? ZoneManager.Instance.actualLocation : null;
            if (location != null)
            {
                // Under the current location's stains container it is kept with that location;
                // without a location it stays at the scene root.
                soot.transform.parent = location.StainsContainer;
            }
        }
    }

    private void Remove()
    {
        if (ZoneManager.Instance != null && ZoneManager.Instance.ZoneObjectPool != null)
        {
            ZoneManager.Instance.ZoneObjectPool.ReturnObject(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
