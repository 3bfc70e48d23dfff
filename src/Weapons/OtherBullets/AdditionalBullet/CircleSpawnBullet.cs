/*
 * A bullet that never flies itself: Initialize stores speed, range, damage and effects the way a
 * normal bullet would, immediately spawns bulletCount bullets of bulletPrefab in a ring around its
 * start position, then destroys its own GameObject. Each ring bullet inherits the stored speed,
 * flight distance, damage and effects, with the divider multiplied by the ring size.
 */
using System.Collections.Generic;
using UnityEngine;

public class CircleSpawnBullet : Bullet
{
    [Header("Настройки круговой пули")]
    [Tooltip("Префаб патрона для спавна.")]
    [SerializeField]
    private Bullet bulletPrefab;
    [Tooltip("Количество пуль, ед.")]
    [SerializeField]
    [Range(1, 100)]
    private int bulletCount;
    [Tooltip("Радиус стрельбы, юнитов.")]
    [SerializeField]
    [Range(0, 10)]
    private float radius;
    [Tooltip("Начальный угол, град.")]
    [SerializeField]
    [Range(0, 360)]
    private float startingAngle;


    public override void Initialize(
        float speed, 
        float shotRange, 
        List<Damage> damage, 
        List<EffectContainer> specialEffects,
        bool autotarget = false,
        int divider = 1, 
        float ttlAfterCollision = 0


    )
    {
        if (damage != null)
        {
            this.allDamage = damage;
        }


        this.speed = speed;
        this.allDamage = damage;
        this.specialEffects = specialEffects;

        // A maxFlightDistance of 0 means the caller's shotRange is used; any other value overrides
        // it.
        if (maxFlightDistance == 0)
        {
            flightDistance = shotRange;
        }
        else
        {
            flightDistance = maxFlightDistance;
        }

        // startPos has to be set before SpawnBullets, which places the ring around it.
        startPos = transform.position;
        this.divider = divider;

        // Create new bullets in circle
        SpawnBullets();
        // Destroy itself
        Destroy(gameObject);

    }

    private void SpawnBullets()
    {
        // A bulletCount of 8 gives 45 degrees between bullets, counted from startingAngle.
        float step = 360f / bulletCount;

        for (int i = 0; i < bulletCount; i++)
        {
            // Ring bullets are created with Instantiate rather than taken from the zone pool.
            Bullet bullet = Instantiate(bulletPrefab).GetComponent<Bullet>();
            bullet.transform.position = this.startPos;
            bullet.transform.eulerAngles = new Vector3(0, 0, i * step + startingAngle);
            // Translate works in local space by default, so after being rotated to its angle each
            // bullet moves radius units outward along its own x axis.
            bullet.transform.Translate(new Vector3(radius, 0, 0));

            // рэндом
            float rand = Random.Range(-0.25f, 0.25f);
            // Adds a random shift of up to 0.25 units in or out along the same axis.
            bullet.transform.Translate(new Vector3(rand, 0, 0));
            
            // If this circle bullet was one of 3 in a spread and bulletCount is 8, each ring
            // bullet gets a divider of 24.
            bullet.Initialize(
                this.speed, 
                this.flightDistance, 
                this.allDamage,
                this.specialEffects,
                divider: divider * bulletCount
                );
        }
    }
}
