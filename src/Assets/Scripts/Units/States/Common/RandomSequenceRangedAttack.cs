/*
 * The enemy picks one weighted group of shooting sequences, builds a ShootingSequence for each
 * usable entry and wires its evaluated shots to Fire. Start prepares the group and the animation.
 * Update waits for the start delay, and with basedOnAnimation also for a shoot event or one more
 * second. It then advances the sequences together or one by one until all are done, the player
 * dies or 15 s have passed since Start. Finish unhooks every sequence so that no shot comes after
 * the state is left.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemy fires one of its shooting sequence groups at the player (picked by the groups' chances):
/// the sequences of the group run one by one (with a pause) or all at once; each evaluated shot leaves the
/// shooting point at its angle (relative to the player's direction), distance and speed.
/// With basedOnAnimation the shooting starts on the animation event (shootEventName, "Shoot"), or after a second.
/// </summary>
public class RandomSequenceRangedAttack : EnemyStateBase
{
    private readonly ShootingSequencesGroup[] groups;
    private readonly int chance;
    private readonly bool basedOnAnimation;
    private readonly float startDelay;
    private readonly string shootEventName;

    private readonly List<ShootingSequence> sequences = new List<ShootingSequence>();
    private ShootingSequencesGroup group;
    private int current;
    private float pauseUntil;
    private bool started;
    private bool finished;
    private float startTime;
    private float baseAngle;

    private const float AnimationWaitLimit = 1f;
    private const float MaxSequenceTime = 15f;

    public RandomSequenceRangedAttack(UnitEnemy enemy, ShootingSequencesGroup[] groups, int chance, bool basedOnAnimation,
        float startDelay = 0f, string shootEventName = "Shoot") : base(enemy)
    {
        this.groups = groups;
        this.chance = chance;
        this.basedOnAnimation = basedOnAnimation;
        this.startDelay = startDelay;
        this.shootEventName = shootEventName;
    }

    public override bool isCanTransition
    {
        get
        {
            return groups != null && groups.Length > 0 && PlayerAlive && enemy.IsPlayerSeen() &&
                   enemy.IsWithinShootRange() && Dice(chance);
        }
    }

    public override void Start()
    {
        StopAgent();
        enemy.FlipToAttackDirection();
        started = false;
        finished = false;
        startTime = Time.time;
        current = 0;
        pauseUntil = 0;

        PrepareGroup();
        // A group with no usable sequence ends the attack at once, and the next Update hands over
        // to the links.
        if (sequences.Count == 0)
        {
            finished = true;
            return;
        }

        enemy.SetAnimationState(AnimationStateName.ShootPrimary, true, -2, enemy.DirectionToClosestPlayer, true);
    }

    public override void Update()
    {
        if (finished)
        {
            CheckChangeState();
            return;
        }

        if (!started)
        {
            bool delayOver = Time.time >= startTime + startDelay;
            // Without basedOnAnimation only the start delay counts. With it, an event can start
            // the shooting earlier, and otherwise the timer starts it: a start delay of 0.5 gives
            // 1.5 s.
            bool animationOk = !basedOnAnimation || Time.time >= startTime + startDelay + AnimationWaitLimit;
            if (delayOver && animationOk) Begin();
            else return;
        }

        // The 15 s cap counts from Start, so the start delay is included.
        if (!PlayerAlive || Time.time - startTime > MaxSequenceTime)
        {
            Finish();
            finished = true;
            return;
        }

        if (group.type == ShootingSequencesGroupType.StartAtTheSameTime)
        {
            bool allDone = true;
            foreach (var s in sequences)
            {
                if (!s.IsDone)
                {
                    s.UpdateSequence();
                    // Sequences already done are skipped and leave allDone true, so the group ends
                    // on the frame the last one finishes.
                    allDone &= s.IsDone;
                }
            }
            if (allDone) Done();
        }
        else
        {
            if (Time.time < pauseUntil) return;
            var s = sequences[current];
            s.UpdateSequence();
            if (s.IsDone)
            {
                current++;
                // The pause follows every sequence, but it is only waited on when another sequence
                // comes next.
                pauseUntil = Time.time + group.oneByOnePause;
                if (current >= sequences.Count) Done();
            }
        }
    }

    public override void Finish()
    {
        foreach (var s in sequences) s.OnEvaluate = null;
        enemy.SetAnimationState(AnimationStateName.ShootPrimary, false);
    }

    public override void SetAnimEvent(string eventName)
    {
        if (!started && basedOnAnimation && (eventName == shootEventName || eventName == "Shoot" || eventName == "OnShoot"))
            Begin();
    }

    private void Begin()
    {
        started = true;
        // baseAngle is fixed once here, so shots that are not relative to the shooting direction
        // keep the aim the player had when shooting began.
        if (PlayerAlive)
            baseAngle = AngleHelper.Vector2EulerZIsometric((Vector2)(enemy.closestPlayer.VisualCenter - enemy.GetShootPosition()));
    }

    private void Done()
    {
        finished = true;
        enemy.SetAnimationState(AnimationStateName.ShootPrimary, false);
    }

    private void PrepareGroup()
    {
        sequences.Clear();
        group = PickGroup();
        if (group == null || group.sequences == null) return;

        float weaponSpeed = enemy.rangedParameters.projectileSpeed;
        foreach (var data in group.sequences)
        {
            if (data == null || data.angleCurve == null || data.angleCurve.length == 0) continue;
            var seq = new ShootingSequence(data);
            seq.Init(weaponSpeed);
            seq.Reset();
            // Each sequence's callback gets its own data through d.
            var d = data;
            seq.OnEvaluate = (distance, angle, speed) => Fire(d, distance, angle, speed);
            sequences.Add(seq);
        }
    }

    private ShootingSequencesGroup PickGroup()
    {
        int total = 0;
        // Negative chances count as 0, and if no group has a positive chance, the first non-null
        // group is used.
        foreach (var g in groups) if (g != null) total += Mathf.Max(0, g.chance);
        if (total <= 0)
        {
            foreach (var g in groups) if (g != null) return g;
            return null;
        }

        int roll = RandomInt(0, total);
        foreach (var g in groups)
        {
            if (g == null) continue;
            // With chances 50, 30 and 20 and a roll of 60: 60 - 50 = 10, then 10 - 30 = -20, which
            // picks the second group.
            roll -= Mathf.Max(0, g.chance);
            if (roll < 0) return g;
        }
        // This line is reached only if the loop does not use up the roll.
        return groups[groups.Length - 1];
    }

    private void Fire(ShootingSequenceData data, float distance, float angle, float speed)
    {
        if (!PlayerAlive) return;
        Vector3 shootPos = enemy.GetShootPosition();
        float dirAngle = data.relativeToShootDir
            ? AngleHelper.Vector2EulerZIsometric((Vector2)(enemy.closestPlayer.VisualCenter - shootPos))
            : baseAngle;
        float finalAngle = dirAngle + angle;
        // The projectile starts a distance away from the shooting position along finalAngle and
        // flies at that angle with the sequence's speed.
        Vector3 barrel = shootPos + (Vector3)AngleHelper.GetPos(Vector2.zero, finalAngle, distance);
        enemy.rangedWeapon.SingleShot(barrel, finalAngle, speed);
    }
}
