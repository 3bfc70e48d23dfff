/*
 * Fires an enemy's ranged weapon through three entry points that differ only in how they set the
 * muzzle position and aim: at the player, at a given angle and speed, or along one of eight
 * directions. Each one stores barrelEndPos, directionAngle and shotDirection in fields;
 * PerformShot then spawns a single bullet or a spread and adds the muzzle flash and shell effects,
 * which read those same fields. Bullets come from the zone's object pool and carry damage built
 * from pars plus its attack bonus. Spread angles come from the optional ThreadRandom when one is
 * given, otherwise from UnityEngine.Random.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class EnemyRangedWeapon
{
    
    private UnitEnemy enemy;
    private EnemyRangedWeapParams pars;
    
    private UnityEngine.Vector3 barrelEndPos;
    private float directionAngle; // angle in Z
    private Direction8 shotDirection;
    
    /// <summary>
    /// Optional; when null, UnityEngine.Random supplies the spread.
    /// </summary>
    private ThreadRandom threadRandom;

    public EnemyRangedWeapon(UnitEnemy enemy, ThreadRandom threadRandom = null)
    {
        this.enemy = enemy;
        this.threadRandom = threadRandom;
        pars = enemy.rangedParameters;
    }

    public void PreciseShot(UnityEngine.Vector3 barrelEndPos, UnitPlayer player = null)
    {
        this.barrelEndPos = barrelEndPos;

        // Falls back to the globally registered player when no target is passed.
        if (player == null) player = PlayerManager.instancePlayer;
        
        this.directionAngle = AngleHelper.Vector2EulerZ((UnityEngine.Vector2)(player.Center - barrelEndPos));
        this.shotDirection = AngleHelper.Angle2Direction8(directionAngle);
        this.PerformShot(pars.projectileAmount);
    }

    public void SingleShot(UnityEngine.Vector3 barrelEndPos, float angle, float speed, float shootingHeightOverride = 0f)
    {
        // Any override above 0 replaces the default muzzle height of 0.7.
        var height = shootingHeightOverride > 0 ? shootingHeightOverride : 0.7f; // world height to shoot from
        this.barrelEndPos = AngleHelper.Point2PointOnHeight(barrelEndPos, height);
        this.directionAngle = angle;
        this.shotDirection = AngleHelper.Angle2Direction8(directionAngle);
        // Always a single bullet here, so the given speed is used instead of projectileSpeed.
        this.PerformShot(1, speed);
    }

    public void DirectionShot(UnityEngine.Vector2 barrelEndPos, Direction8 shotDirection)
    {
        this.barrelEndPos = barrelEndPos;
        this.shotDirection = shotDirection;
        this.directionAngle = AngleHelper.Direction8ToEulerZ(shotDirection);
        this.PerformShot(pars.projectileAmount);
    }

    private void PerformShot(int amount)
    {
        // A projectileAmount of 1 takes the single-bullet path; any other count goes to the
        // spread.
        if (amount == 1)
        {
            SpawnBullet();
        }
        else
        {
            this.SpawnBullets();
        }

        this.ShowGunFire();
        this.AnimateShell();
    }
    
    /// <summary>
    /// Only the single-bullet branch uses the speed argument; a spread keeps projectileSpeed.
    /// </summary>
    private void PerformShot(int amount, float speed)
    {
        if (amount == 1)
        {
            this.SpawnBullet(true, speed);
        }
        else
        {
            this.SpawnBullets();
        }

        this.ShowGunFire();
        this.AnimateShell();
    }

    private void SpawnBullet(bool overrideSpeed = false, float speedOvr = 0f)
    {
        Bullet bullet = ZoneManager.Instance.ZoneObjectPool.GetObject(pars.bulletPrefab).GetComponent<Bullet>();
        
        float rndAngle;
        
        // The angle is picked within plus or minus dispersionAngle of the aim: an aim of 90 with a
        // dispersion of 10 gives a value between 80 and 100.
        if (threadRandom == null) rndAngle = Random.Range(this.directionAngle - pars.dispersionAngle, this.directionAngle + pars.dispersionAngle);
        else rndAngle = threadRandom.Float(this.directionAngle - pars.dispersionAngle, this.directionAngle + pars.dispersionAngle);

        bullet.FlipSprite(rndAngle);

        // The flight angle goes on Z, with a fixed 60 degree tilt on X.
        var barrelRotation = UnityEngine.Quaternion.Euler(60, 0, rndAngle);
        bullet.transform.SetPositionAndRotation(this.barrelEndPos, barrelRotation); // Устанавливаем пулю на это место

        // The pooled bullet is reset before Initialize gives it new settings.
        bullet.Clear();
        
        // create damage container
        List<Damage> dmgContainer = new List<Damage>();
        foreach (Damage dmg in pars.allDamage)
        {
            // Each entry is copied with the ranged attack bonus added and tagged with the enemy's
            // race.
            Damage damage = new Damage
            {
                type = dmg.type,
                method = DamageMethod.Ranged,
                value = dmg.value + pars.AtkBonus,
                duration = dmg.duration,
                isPeriodic = dmg.isPeriodic,
                race = enemy.monsterRace,
                effectAnimType = dmg.effectAnimType
            };
            damage.Initialize();
            dmgContainer.Add(damage);
        }

        float calcedSpeed = overrideSpeed ? speedOvr : pars.projectileSpeed;

        // set
        bullet.Initialize(calcedSpeed, pars.AtkRange, dmgContainer, pars.specialEffects, ttlAfterCollision: pars.ttlAfterCollision);
    }

    private void SpawnBullets()
    {
        // The spread is divided into equal slots across twice the dispersion, and halfDisp is the
        // random jitter allowed within each slot.
        float stepAngle = (pars.dispersionAngle * 2) / pars.projectileAmount;

        // Damage and bonus are split across bullets: with 3 bullets, a 30 damage entry and
        // AtkBonus 6, each bullet carries 10 + 2 = 12.
        float additionalDmgPerBullet = pars.AtkBonus / pars.projectileAmount;
        float halfDisp = pars.dispersionAngle / pars.projectileAmount;

        List<Damage> dmgContainer = new List<Damage>();

        foreach (Damage dmg in pars.allDamage)
        {
            float calcedValue = dmg.value / pars.projectileAmount;

            Damage damage = new Damage
            {
                type = dmg.type,
                method = DamageMethod.Ranged,
                value = calcedValue + additionalDmgPerBullet,
                duration = dmg.duration,
                isPeriodic = dmg.isPeriodic
            };
            damage.Initialize();
            dmgContainer.Add(damage);
        }

        // All bullets share one damage list, and divider tells each bullet how many bullets the
        // volley was split into.
        for (int cont = 0; cont < pars.projectileAmount; cont++)
        {
            Bullet bullet = ZoneManager.Instance.ZoneObjectPool.GetObject(pars.bulletPrefab).GetComponent<Bullet>();
            // With a dispersion of 30 and 3 bullets, the step is 20 and halfDisp is 10, so the
            // base angles are aim-30, aim-10 and aim+10, each then shifted by up to 10 either way.
            float totalAngle = this.directionAngle - pars.dispersionAngle + cont * stepAngle;

            float rndAngle;

            if (threadRandom == null) rndAngle = totalAngle + Random.Range(-halfDisp, halfDisp);
            else rndAngle = totalAngle + threadRandom.Float(-halfDisp, halfDisp);

            bullet.FlipSprite(rndAngle);

            var barrelRotation = UnityEngine.Quaternion.Euler(60, 0, rndAngle);
            bullet.transform.SetPositionAndRotation(this.barrelEndPos, barrelRotation); // Устанавливаем пулю на это место

            bullet.Clear();
            
            bullet.Initialize(pars.projectileSpeed, pars.AtkRange, dmgContainer, pars.specialEffects, divider: pars.projectileAmount, ttlAfterCollision: pars.ttlAfterCollision);
        }
    }

    private void ShowGunFire()
    {
        if (pars.gunFirePrefab == null)
            return;

        GunFire gunFire = ZoneManager.Instance.ZoneObjectPool.GetObject(pars.gunFirePrefab).GetComponent<GunFire>();
        gunFire.gameObject.transform.position = this.barrelEndPos;
        gunFire.gameObject.transform.rotation = UnityEngine.Quaternion.Euler(0f, 0f, directionAngle);
        gunFire.Init(0);
    }

    private void AnimateShell()
    {
        if (pars.shellPrefab == null)
        {
            return;
        }

        // Shells are parented to the active location's transform, so none is spawned when there is
        // no location.
        ILocation loc = ZoneManager.Instance.actualLocation;
        if (loc == null)
        {
            return;
        }

        Shell shell = ZoneManager.Instance.ZoneObjectPool.GetObject(pars.shellPrefab).GetComponent<Shell>();

        // The shell starts at the enemy's own position rather than the muzzle and receives the
        // eight-way shot direction.
        shell.transform.position = enemy.transform.position;
        shell.transform.rotation = UnityEngine.Quaternion.identity;
        shell.transform.SetParent(loc.LocationTransform);
        shell.Init(shotDirection);
    }
}
