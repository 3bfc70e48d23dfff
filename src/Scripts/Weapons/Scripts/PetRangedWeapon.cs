/*
 * Fires a pet's ranged weapon with the same three entry points and single or spread paths as the
 * enemy version, reading EnemyRangedWeapParams from the pet. PreciseShot aims at the Center of the
 * globally registered player. Bullet rotation is derived differently: a point along the chosen
 * angle is projected with OnShootingPlane, and the bullet is turned so that its right axis points
 * toward that point. The spread always uses UnityEngine.Random, and single-shot damage is tagged
 * AnyRace.
 */
using System.Collections.Generic;
using UnityEngine;

public class PetRangedWeapon
{
    private readonly UnitPet pet;
    private readonly EnemyRangedWeapParams pars;
    
    private Vector3 barrelEndPos;
    private float directionAngle; // angle in Z
    private Direction8 shotDirection;


    public PetRangedWeapon(UnitPet pet)
    {
        this.pet = pet;
        pars = pet.rangedParameters;
    }

    public void PreciseShot(Vector3 barrelEndPos)
    {
        this.barrelEndPos = barrelEndPos;
        this.directionAngle = AngleHelper.Vector2EulerZ(PlayerManager.instancePlayer.Center - barrelEndPos);
        this.shotDirection = AngleHelper.Angle2Direction8(directionAngle);
        this.PerformShot(pars.projectileAmount);
    }

    public void SingleShot(Vector3 barrelEndPos, float angle, float speed)
    {
        // The muzzle position is moved onto the shooting plane before the shot is set up.
        this.barrelEndPos = AngleHelper.OnShootingPlane(barrelEndPos);
        this.directionAngle = angle;
        this.shotDirection = AngleHelper.Angle2Direction8(directionAngle);
        this.PerformShot(1, speed);
    }

    public void DirectionShot(Vector2 barrelEndPos, Direction8 shotDirection)
    {
        this.barrelEndPos = barrelEndPos;
        this.shotDirection = shotDirection;
        this.directionAngle = AngleHelper.Direction8ToEulerZ(shotDirection);
        this.PerformShot(pars.projectileAmount);
    }

    private void PerformShot(int amount)
    {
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
        // The angle is picked within plus or minus dispersionAngle of the aim, for example 80 to
        // 100 for an aim of 90 and a dispersion of 10.
        float rndAngle = Random.Range(this.directionAngle - pars.dispersionAngle, this.directionAngle + pars.dispersionAngle);

        bullet.FlipSprite(rndAngle);

        // GetPos gives a point from the muzzle along rndAngle; after projection, its difference
        // from barrelEndPos is the flight vector.
        var rndPos = AngleHelper.OnShootingPlane(AngleHelper.GetPos(barrelEndPos, rndAngle));
        var vector = rndPos - barrelEndPos;


        bullet.transform.position = barrelEndPos;
        // FromToRotation from Vector3.right turns the bullet's x axis toward the flight vector.
        bullet.transform.rotation = Quaternion.FromToRotation(Vector3.right, vector);
        bullet.Clear();
        
        // create damage container
        List<Damage> dmgContainer = new List<Damage>();
        foreach (Damage dmg in pars.allDamage)
        {
            Damage damage = new Damage
            {
                type = dmg.type,
                method = DamageMethod.Ranged,
                value = dmg.value + pars.AtkBonus,
                duration = dmg.duration,
                isPeriodic = dmg.isPeriodic,
                race = EnemyRace.AnyRace,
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
        float stepAngle = (pars.dispersionAngle * 2) / pars.projectileAmount;

        float additionalDmgPerBullet = pars.AtkBonus / pars.projectileAmount;
        float halfDisp = pars.dispersionAngle / pars.projectileAmount;

        List<Damage> dmgContainer = new List<Damage>();

        // With 4 bullets, a 20 damage entry and AtkBonus 8, each bullet carries 5 + 2 = 7.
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

        for (int cont = 0; cont < pars.projectileAmount; cont++)
        {
            Bullet bullet = ZoneManager.Instance.ZoneObjectPool.GetObject(pars.bulletPrefab).GetComponent<Bullet>();
            // With a dispersion of 20 and 4 bullets, the step is 10 and halfDisp is 5, so the base
            // angles are aim-20, aim-10, aim and aim+10 before jitter.
            float totalAngle = this.directionAngle - pars.dispersionAngle + cont * stepAngle;
            float rndAngle = totalAngle + Random.Range(-halfDisp, halfDisp);

            bullet.FlipSprite(rndAngle);

            var rndPos = AngleHelper.OnShootingPlane(AngleHelper.GetPos(barrelEndPos, rndAngle));
            var vector = rndPos - barrelEndPos;
            
            bullet.transform.position = barrelEndPos;
            bullet.transform.rotation = Quaternion.FromToRotation(Vector3.right, vector);
            bullet.Clear();
            // Every bullet shares one damage list, with divider set to the bullet count.
            bullet.Initialize(pars.projectileSpeed, pars.AtkRange, dmgContainer, pars.specialEffects, divider: pars.projectileAmount, ttlAfterCollision: pars.ttlAfterCollision);
        }
    }

    private void ShowGunFire()
    {
        if (pars.gunFirePrefab == null)
            return;

        GunFire gunFire = ZoneManager.Instance.ZoneObjectPool.GetObject(pars.gunFirePrefab).GetComponent<GunFire>();
        gunFire.gameObject.transform.position = this.barrelEndPos;
        gunFire.gameObject.transform.rotation = Quaternion.Euler(0f, 0f, directionAngle);
        gunFire.Init(0);
    }

    /// <summary>
    /// Skipped when there is no shell prefab or no active location to parent the shell to.
    /// </summary>
    private void AnimateShell()
    {
        if (pars.shellPrefab == null)
        {
            return;
        }

        ILocation loc = ZoneManager.Instance.actualLocation;
        if (loc == null)
        {
            return;
        }

        Shell shell = ZoneManager.Instance.ZoneObjectPool.GetObject(pars.shellPrefab).GetComponent<Shell>();

        // The shell starts at the pet's position rather than the muzzle.
        shell.transform.position = pet.transform.position;
        shell.transform.rotation = Quaternion.identity;
        shell.transform.SetParent(loc.LocationTransform);
        shell.Init(shotDirection);
    }
}
