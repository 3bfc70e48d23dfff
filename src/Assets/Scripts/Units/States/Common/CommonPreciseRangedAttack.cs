/*
 * The enemy waits until it sees a living player within shooting range and its cooldown is over.
 * Then it plays the primary shooting animation and fires one precise shot at the closest player.
 * The shot leaves on any of several event names, at half the time limit when there is no track, or
 * when the shot ends, and EndShot then starts the cooldown.
 */
using Spine;
using UnityEngine;

/// <summary>
/// The enemy shoots straight at the player from the shooting point on his side
/// (shootPositions: [0] left, [1] right) when he is within range.
/// </summary>
public class CommonPreciseRangedAttack : EnemyStateBase
{
    private readonly Transform[] shootPositions;
    private readonly int chance;

    private bool isShooting;
    private bool shotDone;
    private bool hasTrack;
    private float startTime;
    private float length;
    private float nextShotTime;

    private const float DefaultShotTime = 0.6f;

    public CommonPreciseRangedAttack(UnitEnemy enemy, Transform[] shootPositions, int chance) : base(enemy)
    {
        this.shootPositions = shootPositions;
        this.chance = chance;
    }

    public override bool isCanTransition
    {
        get
        {
            return !isShooting && Time.time >= nextShotTime && PlayerAlive && enemy.IsPlayerSeen() &&
                   enemy.IsWithinShootRange() && Dice(chance);
        }
    }

    public override void Start()
    {
        isShooting = true;
        shotDone = false;
        startTime = Time.time;
        StopAgent();
        enemy.FlipToAttackDirection();

        TrackEntry t = enemy.SetAnimationState(AnimationStateName.ShootPrimary, true, -2, enemy.DirectionToClosestPlayer);
        hasTrack = t != null;
        length = AnimLength(t, DefaultShotTime);
        if (t != null) t.Complete += e => EndShot();
    }

    public override void Update()
    {
        if (isShooting)
        {
            float elapsed = Time.time - startTime;
            if (!hasTrack && elapsed >= length * 0.5f)
                Shoot();
            if (elapsed >= length)
                EndShot();
            return;
        }
        CheckChangeState();
    }

    public override void Finish()
    {
        isShooting = false;
        enemy.SetAnimationState(AnimationStateName.ShootPrimary, false);
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "Shoot" || eventName == "Shot" || eventName == "OnShoot" || eventName == "Ranged" || eventName == "AttackTrigger")
            Shoot();
    }

    private void Shoot()
    {
        // Each attack fires once: a second event, or the end call after the shot, does nothing.
        if (shotDone || !isShooting || !PlayerAlive)
            return;
        shotDone = true;

        Vector3 position = enemy.GetShootPosition();
        // The enemy's own shooting position is kept unless at least two points are given.
        // IsFlippingToAttack picks index 0, otherwise index 1 is used, and a null point falls back
        // to the enemy's position too.
        if (shootPositions != null && shootPositions.Length >= 2)
        {
            bool left = enemy.IsFlippingToAttack();
            Transform point = shootPositions[left ? 0 : 1];
            if (point != null) position = point.position;
        }
        enemy.rangedWeapon.PreciseShot(position, enemy.closestPlayer);
    }

    private void EndShot()
    {
        if (!isShooting)
            return;
        if (!shotDone)
            Shoot();
        isShooting = false;
        // AtkSpeed is floored at 0.1, so the cooldown is at most 10 s: AtkSpeed 2 gives 0.5 s, and
        // AtkSpeed 0.05 gives 1 / 0.1 = 10 s.
        nextShotTime = Time.time + 1f / Mathf.Max(0.1f, enemy.rangedParameters.AtkSpeed);
        enemy.SetAnimationState(AnimationStateName.ShootPrimary, false);
    }
}
