/*
 * The enemy needs grenades, a living player it sees within throw range, and an expired cooldown.
 * It then plays the throw animation towards him and releases one randomly picked grenade on the
 * named event, at half the time limit without a track, or at the end. The grenade comes from the
 * zone's object pool when there is one and is instantiated otherwise, then is placed at the anchor
 * and thrown along the floor towards the player. EndThrow sets a fixed 3 s cooldown.
 */
using Spine;
using UnityEngine;

/// <summary>
/// The enemy throws one of its grenades (IThrowable prefabs) from throwAnchor at the player: the grenade
/// leaves the hand on the animation event throwEventName (or midway / at the end of the animation).
/// </summary>
public class EnemyThrowAttackState : EnemyStateBase
{
    private readonly GameObject[] grenades;
    private readonly Transform throwAnchor;
    private readonly int chance;
    private readonly string throwEventName;

    private bool isThrowing;
    private bool thrown;
    private bool hasTrack;
    private float startTime;
    private float length;
    private float nextThrowTime;

    private const float DefaultThrowTime = 1f;
    private const float ThrowCooldown = 3f;
    private const float MinThrowRange = 6f;

    public EnemyThrowAttackState(UnitEnemy enemy, GameObject[] grenades, Transform throwAnchor, int chance, string throwEventName) : base(enemy)
    {
        this.grenades = grenades;
        this.throwAnchor = throwAnchor;
        this.chance = chance;
        this.throwEventName = throwEventName;
    }

    /// <summary>
    /// The range never drops below 6: AtkRange 4 gives 6, and AtkRange 9 gives 9.
    /// </summary>
    private float ThrowRange => Mathf.Max(MinThrowRange, enemy.rangedParameters.AtkRange);

    public override bool isCanTransition
    {
        get
        {
            if (isThrowing || grenades == null || grenades.Length == 0 || Time.time < nextThrowTime || !PlayerAlive)
                return false;
            if (!enemy.IsPlayerSeen())
                return false;
            // The range is checked between the centres in full 3D, while the throw distance below
            // is measured on the floor.
            if (Vector3.Distance(enemy.Center, enemy.closestPlayer.Center) > ThrowRange)
                return false;
            return Dice(chance);
        }
    }

    public override void Start()
    {
        isThrowing = true;
        thrown = false;
        startTime = Time.time;
        StopAgent();
        enemy.FlipToAttackDirection();

        TrackEntry t = enemy.SetAnimationState(AnimationStateName.Throw, true, -2, enemy.DirectionToClosestPlayer);
        hasTrack = t != null;
        length = AnimLength(t, DefaultThrowTime);
        if (t != null) t.Complete += e => EndThrow();
    }

    public override void Update()
    {
        if (isThrowing)
        {
            float elapsed = Time.time - startTime;
            if (!hasTrack && elapsed >= length * 0.5f)
                Throw();
            if (elapsed >= length)
                EndThrow();
            return;
        }
        CheckChangeState();
    }

    public override void Finish()
    {
        isThrowing = false;
        enemy.SetAnimationState(AnimationStateName.Throw, false);
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == throwEventName)
            Throw();
    }

    private void Throw()
    {
        if (thrown || !isThrowing || !PlayerAlive)
            return;
        // thrown is set before the prefab check, so a null prefab still counts as this attack's
        // throw.
        thrown = true;

        GameObject prefab = grenades[RandomInt(0, grenades.Length)];
        if (prefab == null)
            return;

        Vector3 from = throwAnchor != null ? throwAnchor.position : (Vector3)enemy.VisualCenter;
        GameObject obj = ZoneManager.Instance != null && ZoneManager.Instance.ZoneObjectPool != null
            ? ZoneManager.Instance.ZoneObjectPool.GetObject(prefab)
            : Object.Instantiate(prefab);
        obj.transform.position = from;

        var grenade = obj.GetComponent<GrenadeProp>();
        // Only a GrenadeProp gets the enemy as its thrower; other throwables are not told.
        if (grenade != null) grenade.thrower = enemy;

        Vector3 target = enemy.closestPlayer.Center;
        Vector3 delta = AngleHelper.OnFloor(target) - AngleHelper.OnFloor(enemy.Center);
        // The flight distance is capped by the range: a player 8 away with a range of 6 gets a
        // throw of 6 in his direction.
        float distance = Mathf.Min(delta.magnitude, ThrowRange);
        var throwable = obj.GetComponent<IThrowable>();
        if (throwable != null)
            throwable.Throw(delta.normalized, distance);
        else
            Debug.LogError("Grenade " + prefab.name + " of " + enemy.name + " is not IThrowable");
    }

    private void EndThrow()
    {
        if (!isThrowing)
            return;
        if (!thrown)
            Throw();
        isThrowing = false;
        // The cooldown runs from the end of the throw, not from its start.
        nextThrowTime = Time.time + ThrowCooldown;
        enemy.SetAnimationState(AnimationStateName.Throw, false);
    }
}
