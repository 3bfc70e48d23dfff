/*
 * Fires a player's ranged weapon and keeps its magazine count. Shoot spawns pooled projectiles,
 * either at once or after a preload delay, then blocks further fire until a cooldown coroutine
 * ends. StartLaser instead keeps a pooled laser alive while Update spends one round per 1/AtkSpeed
 * seconds. Shots, laser ticks and reload steps all read and write the ammo count on the player's
 * active weapon item, and Update stops the laser and may start a reload once that count reaches
 * zero. Reload progress is kept in timers that only Update advances, and Start must run first
 * because almost every path uses the cached player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sounds;
using InventorySystem;
using UnityEngine;

/// <summary> Ранговое оружие </summary>
public class RangedWeapon : Weapon
{
    /// <summary>
    /// Overwritten in Start with the player's inventory, so an inspector value does not survive.
    /// </summary>
    public PlayerInventorySystem inventory;
    [SerializeField] public RangedWeaponParams parameters;
    [HideInInspector] public bool isReloading;

    public Action OnShootPerform;
    /// <summary>
    /// Receives the reload duration in seconds as computed in Reload.
    /// </summary>
    public Action<float> OnReloadStart;
    public Action OnReloadEnd;

    /// <summary>
    /// Eight-way aim taken from input on each shot; it is used only to orient the ejected shell.
    /// </summary>
    private Direction8 shotDirection;
    /// <summary>
    /// Written by PerformShot, and by StartLaser for the direction, just before the spawn methods
    /// read them.
    /// </summary>
    private Vector3 shootVectorDirection;
    private Vector3 barrelEndPos;
    private float directionAngle;

    /// <summary>
    /// Seconds of laser use per round, set in StartLaser.
    /// </summary>
    private float laserTimeForOneAmmo;
    private float reloadTimeOneAmmo;
    private float reloadTimeFull;

    /// <summary>
    /// Dispersion passed to the latest Shoot call; a negative value means the attack's own
    /// dispersion is used.
    /// </summary>
    private float dispOverride;

    private float laserTimer;
    private float totalReloadTimer;
    private float singleReloadTimer;
    /// <summary>
    /// Time.time of the last empty-trigger click, used to throttle it.
    /// </summary>
    private float lastEmptySound;

    private bool laserEnabled;

    private GameObject activeLaser;
    private UnitPlayer player;
    private AudioSourceObject loopingSound;

    /// <summary>
    /// A reload blocks attacks only when it is a Full reload. A Single reload adds rounds one by
    /// one and still allows shooting. IsCanShoot is false during the cooldown, during the preload
    /// wait and while a laser runs.
    /// </summary>
    public override bool CanAttack => IsCanShoot && (!isReloading || parameters.reloadType == ReloadType.Single);
    public bool IsCanShoot { get; protected set; } = true;

    #region Runtime Methods

    private void OnEnable()
    {
        // Coroutines that would set IsCanShoot back may have been stopped while the object was
        // inactive, so any that remain are cancelled and the weapon is made ready again.
        StopAllCoroutines();
        IsCanShoot = true;
    }

    private void Start()
    {
        player = GetComponent<UnitPlayer>();
        inventory = player.inventory;
        // A change in the magazine bonus starts a reload, so the magazine fills up to the new
        // size; the float parameter of StartReload takes the event's value.
        player.playerStatsManager.rangedMagazineBonus.OnChange += StartReload;
    }

    private void Update()
    {
        // Reloads advance only here, one frame at a time.
        if (isReloading)
        {
            Reloading();
        }
        
        if (laserEnabled)
        {
            laserTimer += Time.deltaTime;
            // With AtkSpeed 4, one round is spent and OnShootPerform is raised every 0.25 s. Any
            // time past the threshold is dropped by the reset to zero.
            if (laserTimer >= laserTimeForOneAmmo)
            {
                laserTimer = 0f;
                OnShootPerform?.Invoke();
                if (player.ActiveWeaponItem != null)
                    player.ActiveWeaponItem.state.ammoResidual--;
            }
        }

        // Checked every frame after the laser tick, so the frame that spends the last round also
        // stops the laser. Without autoReload, an empty magazine only stops the laser.
        if (player.ActiveWeaponItem != null && player.ActiveWeaponItem.state.ammoResidual <= 0)
        {
            ForceStopShooting();
            if (parameters.autoReload)
            {
                // Calling this again on later frames does nothing, because StartReload returns
                // while a reload is running.
                StartReload();
            }
        }
    }

    private void OnDestroy()
    {
        // Removes the handler added in Start.
        player.playerStatsManager.rangedMagazineBonus.OnChange -= StartReload;
    }

    #endregion
    
    #region Shoot

    /// <summary>
    /// Fires one shot of the given attack. A negative dispOverride keeps the attack's own
    /// dispersion, and damageMlt scales only the base damage values, not the added bonuses.
    /// </summary>
    public void Shoot(Vector3 _barrelEndPos, Vector3 _shotDirection, AttackType attack = AttackType.Primary, float dispOverride = -1f, float damageMlt = 1f)
    {
        // A missing attack returns before IsCanShoot is touched.
        if (!parameters.HasAttack(attack))
        {
            Debug.LogError("attack " + attack + " not found");
            return;
        }
        
        this.dispOverride = dispOverride;
        var attackParams = parameters.Attacks[attack];
        // Cooldown in seconds: AtkSpeed 2 gives 0.5 s.
        float cooldown = 1f / attackParams.AtkSpeed;
        
        // With a preload, the passed position and direction are ignored. The fire point and aim
        // vector are read again from the player when the delay ends, and the cooldown starts only
        // after that. So a 0.5 s preload with AtkSpeed 2 blocks firing for about 1 s.
        if (attackParams.preloadTime > 0)
        {
            WaitBeforeAction(() =>
            {
                PerformShot(attackParams, damageMlt);
                StartCoroutine(AttackCooldown(cooldown));
            }, attackParams.preloadTime);
        }
        else
        {
            PerformShot(_barrelEndPos, _shotDirection, attackParams, damageMlt);
            StartCoroutine(AttackCooldown(cooldown));
        }

        // Cleared at once, also for a delayed shot, so no second Shoot can start during the
        // preload.
        IsCanShoot = false;
    }

    public void EmptySound(AttackType attack = AttackType.Primary)
    {
        var attackParams = parameters.Attacks[attack];
        // Allows at most one click per shot interval: with AtkSpeed 2, repeated calls within 0.5 s
        // stay silent.
        if (Time.time < lastEmptySound + (1f / attackParams.AtkSpeed))
            return;
        player.unitSfx.PlaySound(attackParams.emptySound, PlaybackType.Single, AudioType.SFX);
        lastEmptySound = Time.time;
    }

    #endregion

    #region Laser

    /// <summary>
    /// Starts continuous fire. Ammo is then spent from Update, and the laser keeps running until
    /// StopLaser or ForceStopShooting is called.
    /// </summary>
    public void StartLaser(Vector3 barrelEnd, Vector3 _shotDirection, AttackType attack = AttackType.Primary)
    {
        if (!parameters.HasAttack(attack))
            Debug.LogError("attack " + attack + ", weapon");

        var attackParams = parameters.Attacks[attack];
        // The laser is not aimed by this stored direction; SpawnLaser rotates it from the player's
        // current attack vector.
        shootVectorDirection = _shotDirection;
        activeLaser = SpawnLaser(barrelEnd, attackParams).gameObject;
        IsCanShoot = false;
        laserEnabled = true;
        // AtkSpeed 5 spends one round every 0.2 s.
        laserTimeForOneAmmo = 1f / attackParams.AtkSpeed;
        loopingSound = player.unitSfx.PlaySound(attackParams.shootSounds, PlaybackType.Loop, AudioType.SFX);
    }

    public void StopLaser()
    {
        if (activeLaser != null)
        {
            // The laser object is given back to the zone pool instead of being destroyed.
            ZoneManager.Instance.ZoneObjectPool.ReturnObject(activeLaser);
            activeLaser = null;
        }
        // Firing is allowed again at once, without a cooldown.
        IsCanShoot = true;
        laserEnabled = false;
        player.unitSfx.StopLoopingSound(loopingSound);
    }

    #endregion

    #region Shot

    /// <summary>
    /// Used after a preload, so that the shot leaves from where the player aims at the moment it
    /// fires.
    /// </summary>
    private void PerformShot(RangedWeaponAttackParams attackParams, float damageMlt = 1f)
    {
        var barrelEndPos = player.skeletAnim.GetFirePointPosition();
        var shotDirection = player.input.attackVector; // стреляем куда игрок смотрит
        PerformShot(barrelEndPos, shotDirection, attackParams, damageMlt);
    }

    /// <summary>
    /// The shared fields must be set before SpawnBullet or SpawnBullets run, because those methods
    /// read them instead of taking parameters.
    /// </summary>
    private void PerformShot(Vector3 _barrelEndPos, Vector3 _shotDirection, RangedWeaponAttackParams attackParams, float damageMlt = 1f)
    {
        shootVectorDirection = _shotDirection;
        shotDirection = player.input.attack; // стреляем куда игрок смотрит
        barrelEndPos = _barrelEndPos;

        // Only a count of exactly 1 takes the random-spread path. Any other count goes to the
        // fanned path, whose loop spawns nothing for 0.
        if (attackParams.projectileAmount == 1)
        {
            SpawnBullet(attackParams, damageMlt);
        }
        else
        {
            SpawnBullets(attackParams, damageMlt);
        }

        VisualizeShot(attackParams);

        player.unitSfx.PlaySound(attackParams.shootSounds, PlaybackType.Single, AudioType.SFX);

        AnimateShell(attackParams);

        // One round is spent per shot, however many projectiles it fires. Nothing is spent when
        // the player has no active weapon item.
        if (player.ActiveWeaponItem != null)
            player.ActiveWeaponItem.state.ammoResidual--;

        OnShootPerform?.Invoke();
    }

    protected virtual void SpawnBullet(RangedWeaponAttackParams attackParams, float damageMlt = 1f)
    {
        var bullet = ZoneManager.Instance.ZoneObjectPool.GetObject(attackParams.bulletPrefab).GetComponent<Bullet>();

        directionAngle = AngleHelper.Vector2EulerZIsometric(shootVectorDirection);

        //Рандомный угол вылета снаряда. Перепроверку не делаем, т.к. в редакторе см. диапазон значений!
        float dispersion = dispOverride >= 0 ? dispOverride : Mathf.Max(0, attackParams.dispersionAngle - (int)attackParams.AccuracyBonus);
        // Example: dispersionAngle 10 with AccuracyBonus 3.7 truncates the bonus to 3, giving 7,
        // so the offset is drawn between -3.5 and 3.5 degrees.
        float rand = UnityEngine.Random.Range(-(dispersion / 2), dispersion / 2);
        //Угол вылета
        float finAngle = directionAngle + rand;
        //Переворачиваем спрайт если нужно
        bullet.FlipSprite(finAngle);
        //Расчет угла стрельбы на Z плоскость OZ
        var shootVector = AngleHelper.OnShootingPlane(barrelEndPos);
        var bulletRotation = Quaternion.Euler(60f, 0, finAngle);
        bullet.transform.SetPositionAndRotation(shootVector, bulletRotation);
        Debug.DrawLine(bullet.transform.position, bullet.transform.position + bullet.transform.right * attackParams.shotRange, Color.yellow, 2.0f);
        bullet.Clear();

        List<Damage> allDamage = new List<Damage>();

        foreach (Damage damage in attackParams.allDamage)
        {
            // Base damage 20 with damageMlt 1.5, AtkBonus 2 and a type bonus of 3 gives 35.
            // Negative results are clamped to 0.
            float value = damage.value * damageMlt + attackParams.AtkBonus + attackParams.DamageBonus(damage.type);
            if (value < 0)
                value = 0;

            var newDamage = new Damage()
            {
                type = damage.type,
                method = DamageMethod.Ranged,
                race = damage.race,
                value = value,
                duration = damage.duration,
                isPeriodic = damage.isPeriodic,
                effectAnimType = damage.effectAnimType,
            };
            newDamage.Initialize();
            allDamage.Add(newDamage);
        }

        // On-hit effects are added as returned, at full value and without Clone.
        var onHitEffects = player.GetEffectManager().GetAllOnHitEffects();
        if (onHitEffects != null)
        {
            foreach (var effect in onHitEffects)
            {
                allDamage.Add(effect);
            }
        }

        // The last Initialize argument is the projectile count, 1 for this single bullet.
        var selfDir = attackParams.bulletTrajectory == BulletTrajectoryType.SelfDirected;
        bullet.shooter = player;
        bullet.Initialize(attackParams.projectileSpeed, attackParams.ShotRange,
            allDamage, attackParams.specialEffects, selfDir, 1);
        bullet.SetSortingForPlayer(player);
    }

    /// <summary>
    /// Fans projectileAmount bullets across the dispersion angle at fixed steps, with no
    /// randomness, and splits the damage between them.
    /// </summary>
    protected virtual void SpawnBullets(RangedWeaponAttackParams attackParams, float damageMlt = 1f)
    {
        directionAngle = AngleHelper.Vector2EulerZIsometric(shootVectorDirection);
        float dispersion = dispOverride >= 0 ? dispOverride : Mathf.Max(0, attackParams.dispersionAngle - (int)attackParams.AccuracyBonus);
        // Dispersion 30 with 3 projectiles gives a 10-degree step and offsets of -15, -5 and 5. A
        // dispersion of 0 sends every bullet along the same angle.
        float bulletsStep = dispersion / attackParams.projectileAmount;
        float atkBonus = attackParams.AtkBonus / attackParams.projectileAmount;

        var onHitEffects = player.GetEffectManager().GetAllOnHitEffects();

        for (int i = 0; i < attackParams.projectileAmount; i++)
        {
            var bullet = ZoneManager.Instance.ZoneObjectPool.GetObject(attackParams.bulletPrefab).GetComponent<Bullet>();
            
            // Исходный угол выстрела - пулия раскидыватеся равно вокруг указанного направления
            float initialAngle = -(dispersion / 2f) + i * bulletsStep;
            //Итоговый угол на старте
            float finAngle = directionAngle + initialAngle;

            bullet.FlipSprite(finAngle);
            //Расчет угла стрельбы на Z плоскость OZ
            var shootVector = AngleHelper.OnShootingPlane(barrelEndPos);
            var bulletRotation = Quaternion.Euler(60f, 0, finAngle);
            bullet.transform.SetPositionAndRotation(shootVector, bulletRotation);
            Debug.DrawLine(bullet.transform.position, bullet.transform.position + bullet.transform.right * attackParams.shotRange, Color.yellow, 2.0f);
            bullet.Clear();

            List<Damage> allDamage = new List<Damage>();

            foreach (Damage damage in attackParams.allDamage)
            {
                // Each projectile gets its share: base 30, type bonus 6 and AtkBonus 3 over 3
                // projectiles give (30 + 6) / 3 + 1 = 13, so the three together deal 39, the same
                // as the single-bullet formula.
                float value = (damage.value * damageMlt + attackParams.DamageBonus(damage.type)) / attackParams.projectileAmount + atkBonus;

                if (value < 0)
                    value = 0;

                var newDamage = new Damage()
                {
                    type = damage.type,
                    method = DamageMethod.Ranged,
                    race = damage.race,
                    value = value,
                    duration = damage.duration,
                    isPeriodic = damage.isPeriodic,
                    effectAnimType = damage.effectAnimType,
                };
                
                newDamage.Initialize();
                allDamage.Add(newDamage);
            }

            if (onHitEffects != null)
            {
                foreach (var effect in onHitEffects)
                {
                    // Cloned before dividing, so the effect returned by the effect manager keeps
                    // its own value.
                    var effectCopy = effect.Clone();
                    effectCopy.value /= attackParams.projectileAmount;
                    allDamage.Add(effectCopy);
                }
            }

            var selfDir = attackParams.bulletTrajectory == BulletTrajectoryType.SelfDirected;
            bullet.shooter = player;
            bullet.Initialize(attackParams.projectileSpeed, attackParams.ShotRange,
                allDamage, attackParams.specialEffects, selfDir, attackParams.projectileAmount);
            bullet.SetSortingForPlayer(player);
        }
    }

    /// <summary>
    /// Builds laser damage without any damage multiplier. The Vector2 position drops the z of the
    /// barrel end, so the laser is placed at z 0.
    /// </summary>
    protected virtual LaserBullet SpawnLaser(Vector2 pos, RangedWeaponAttackParams attackParams)
    {
        var laser = ZoneManager.Instance.ZoneObjectPool.GetObject(attackParams.bulletPrefab).GetComponent<LaserBullet>();

        laser.transform.position = pos;
        // Rotation comes from the player's current attack vector at spawn time.
        laser.transform.eulerAngles = new Vector3(60f, 0, AngleHelper.Vector2EulerZIsometric(player.input.attackVector));

        laser.Clear();

        List<Damage> allDamage = new List<Damage>();

        foreach (Damage damage in attackParams.allDamage)
        {
            float value = damage.value + attackParams.AtkBonus + attackParams.DamageBonus(damage.type);
            if (value < 0)
                value = 0;

            var newDamage = new Damage()
            {
                type = damage.type,
                method = DamageMethod.Ranged,
                race = damage.race,
                value = value,
                duration = damage.duration,
                isPeriodic = damage.isPeriodic,
                effectAnimType = damage.effectAnimType,
            };
            newDamage.Initialize();
            allDamage.Add(newDamage);
        }

        var onHitEffects = player.GetEffectManager().GetAllOnHitEffects();
        if(onHitEffects != null)
        {
            foreach (var effect in onHitEffects)
            {
                allDamage.Add(effect);
            }
        }
        
        //Инициализируем лазер, в т.ч. и урон пули
        laser.Initialize(attackParams.ShotRange, allDamage, attackParams.specialEffects);
        return laser;
    }

    /// <summary>
    /// Places a pooled muzzle flash on the player, unless the attack has no flash prefab.
    /// </summary>
    protected virtual void VisualizeShot(RangedWeaponAttackParams attackParams)
    {
        if (attackParams.gunFirePrefab == null)
            return;

        var fireGun = ZoneManager.Instance.ZoneObjectPool.GetObject(attackParams.gunFirePrefab);

        //Задаем родительский объект вспышке
        fireGun.transform.SetParent(player.transform);
        // The flash is parented to the player and positioned at MuzzlePoint, so it moves with the
        // player.
        fireGun.transform.position = player.MuzzlePoint;
        //Поворачиваем вспышку для стрельбы
        float muzzleAngle = AngleHelper.Vector2EulerZ(shootVectorDirection);
        //Угол поворота вспышки
        if (!attackParams.dontRotateGunFire)
            fireGun.transform.rotation = Quaternion.Euler(0f,0f, muzzleAngle);

        //Буфер для компонента спрайта
        if (fireGun.TryGetComponent(out SpriteRenderer playerRenderer))
        {
            //Устанавливаем визуальный порядок слоя для выстрела
            playerRenderer.sortingLayerName = "Player";
            // With a player sorting order of 10, the flash gets 9 while the player looks up and 11
            // otherwise, so it is drawn behind the player only when aiming up.
            playerRenderer.sortingOrder = player.Renderer.sortingOrder + (player.IsLookingUp ? -1 : 1);
        }
    }

    /// <summary>
    /// Ejects a pooled shell, but only when a shell prefab exists and a current location is loaded.
    /// </summary>
    private void AnimateShell(RangedWeaponAttackParams attackParams)
    {
        if (attackParams.shellPrefab == null)
            return;
 
        var location = ZoneManager.Instance.actualLocation;
        if (location == null)
            return;

        var shell = ZoneManager.Instance.ZoneObjectPool.GetObject(attackParams.shellPrefab).GetComponent<Shell>();
        shell.transform.SetPositionAndRotation(player.VisualCenter, Quaternion.identity);
        // Parented to the location rather than the player, so the shell stays where it fell.
        shell.transform.SetParent(location.LocationTransform);
        shell.Init(shotDirection);
    }
    
    public void ForceStopShooting()
    {
        if(laserEnabled)
            StopLaser();
    }

    private IEnumerator AttackCooldown(float _atkSpeed)
    {
        // Uses unscaled real time, so the cooldown runs at the same pace whatever the time scale.
        yield return new WaitForSecondsRealtime(_atkSpeed);
        IsCanShoot = true;
    }
    
    private void WaitBeforeAction(Action action, float time)
    {
        StartCoroutine(IEWaitBeforeAction(action, time));
    }
    
    private IEnumerator IEWaitBeforeAction(Action action, float time)
    {
        // Uses scaled game time, unlike the cooldown.
        yield return new WaitForSeconds(time);
        action?.Invoke();
    }

    #endregion

    #region Reload

    /// <summary>
    /// The float parameter is ignored. It lets the method serve as the magazine-bonus change
    /// handler.
    /// </summary>
    public void StartReload(float s = 0)
    {
        if (isReloading)
            return;
        
        // A full magazine needs no reload. Without an active weapon item the check is skipped and
        // the reload goes ahead.
        if (player.ActiveWeaponItem != null && player.ActiveWeaponItem.state.ammoResidual == parameters.MagazineSize)
            return;

        Reload();
    }

    protected virtual void Reload()
    {
        isReloading = true;
        totalReloadTimer = 0;
        singleReloadTimer = 0;
        player.unitSfx.PlaySound(parameters.reloadSounds, PlaybackType.Single, AudioType.SFX);

        // ReloadTime 2 with MagazineSize 8 gives 0.25 s per round. A Full reload always takes the
        // whole 2 s, while a Single reload with 3 rounds left takes 0.25 × 5 = 1.25 s.
        reloadTimeOneAmmo = parameters.ReloadTime / parameters.MagazineSize;
        if (parameters.reloadType == ReloadType.Full)
        {
            reloadTimeFull = parameters.ReloadTime;
        }
        else
        {
            reloadTimeFull = reloadTimeOneAmmo * (parameters.MagazineSize - player.ActiveWeaponItem.state.ammoResidual);
        }

        OnReloadStart?.Invoke(reloadTimeFull);
    }

    /// <summary>
    /// Run from Update on every frame of a reload.
    /// </summary>
    private void Reloading()
    {
        totalReloadTimer += Time.deltaTime;

        if (parameters.reloadType == ReloadType.Single)
        {
            singleReloadTimer += Time.deltaTime;
            if (singleReloadTimer >= reloadTimeOneAmmo)
            {
                // Adds one round each time the per-round timer passes its threshold; time past the
                // threshold is dropped.
                player.ActiveWeaponItem.state.ammoResidual++;
                singleReloadTimer = 0;
            }
        }

        if (totalReloadTimer >= reloadTimeFull)
        {
            // The magazine is set to full at the end, so rounds that the Single steps did not
            // reach are still added.
            player.ActiveWeaponItem.state.ammoResidual = parameters.MagazineSize;
            StopReloading();
        }
    }

    private void StopReloading()
    {
        isReloading = false;
        OnReloadEnd?.Invoke();
    }

    /// <summary>
    /// Ends the reload without filling the magazine; rounds already added by a Single reload stay.
    /// </summary>
    public void ForceStopReloading()
    {
        if (!isReloading)
            return;

        StopReloading();
    }

    /// <summary>
    /// Fills the magazine at once, without timers or events.
    /// </summary>
    public void DebugForceFullMagazine()
    {
        if (player != null && player.ActiveWeaponItem != null)
            player.ActiveWeaponItem.state.ammoResidual = parameters.MagazineSize;
    }

    #endregion
}
