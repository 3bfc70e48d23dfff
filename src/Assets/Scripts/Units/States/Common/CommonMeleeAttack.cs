/*
 * Three melee states share the enemy's melee parameters. CommonMeleeAttack is entered when a
 * living player is seen, in reach and off cooldown. It plays the melee animation and lands at most
 * one blow per attack, from an animation event, at half the time limit when there is no track, or
 * at the end as a fallback, and then sets a cooldown from the attack speed. MeleeAttackMultiAnim
 * only changes which attack index is used, and CommonMeleeSpecialAnimation plays a one-off special
 * animation.
 */
using Spine;
using UnityEngine;

/// <summary>
/// The enemy strikes the player within reach: the blow lands on the attack animation event (or midway /
/// at the end of the animation when no event comes), then the state goes on through its links.
/// </summary>
public class CommonMeleeAttack : EnemyStateBase
{
    protected readonly int chanceToAttack;

    protected bool isAttacking;
    protected int attackIndex = -1;
    private bool hitDone;
    private bool hasTrack;
    private float startTime;
    private float length;
    private float nextAttackTime;

    private const float DefaultAttackTime = 0.6f;

    public CommonMeleeAttack(UnitEnemy enemy, int chanceToAttack = 100) : base(enemy)
    {
        this.chanceToAttack = chanceToAttack;
    }

    public override bool isCanTransition
    {
        get
        {
            return !isAttacking && Time.time >= nextAttackTime && PlayerAlive &&
                   enemy.IsPlayerSeen() && enemy.IsPlayerInMeleeRange() && Dice(chanceToAttack);
        }
    }

    public override void Start()
    {
        isAttacking = true;
        hitDone = false;
        startTime = Time.time;
        attackIndex = ChooseAttack();

        StopAgent();
        enemy.SetAnimationState(AnimationStateName.Move, false);
        enemy.FlipToAttackDirection();

        // An index of -1 is passed on as -2, the same value the other states pass by default.
        TrackEntry t = enemy.SetAnimationState(AnimationStateName.Melee, true, attackIndex >= 0 ? attackIndex : -2);
        hasTrack = t != null;
        // The value given to AnimLength is at least 0.6 s and grows for slow attacks: AtkSpeed 0.5
        // gives 0.5 / 0.5 = 1 s, while AtkSpeed 2 gives 0.25, which is raised to 0.6.
        length = AnimLength(t, Mathf.Max(DefaultAttackTime, 0.5f / enemy.meleeParams.AtkSpeed));
        if (t != null)
            t.Complete += OnAttackEnd;
    }

    public override void Update()
    {
        if (isAttacking)
        {
            float elapsed = Time.time - startTime;
            // The blow is timed here only when there is no track; with a track it waits for an
            // event or for the end of the attack.
            if (!hasTrack && !hitDone && elapsed >= length * 0.5f)
                Hit();
            if (elapsed >= length)
                OnAttackEnd(null);
            return;
        }

        CheckChangeState();
    }

    public override void Finish()
    {
        isAttacking = false;
        enemy.SetAnimationState(AnimationStateName.Melee, false);
    }

    public override void SetAnimEvent(string eventName)
    {
        // End events are checked first because "OnAttackEnd" also contains "Attack" and would
        // otherwise count as a blow.
        if (eventName == "OnAttackEnd" || eventName == "OnMeleeEnd")
        {
            OnAttackEnd(null);
        }
        else if (eventName.Contains("Attack") || eventName == "Hit")
        {
            Hit();
        }
    }

    /// <summary>
    /// Index of the attack (animation and damage set) to use, -1 for the only one.
    /// </summary>
    protected virtual int ChooseAttack()
    {
        return -1;
    }

    private void Hit()
    {
        // hitDone and isAttacking let one attack deal damage at most once, whichever of the event,
        // the timer or the end call comes first.
        if (hitDone || !isAttacking)
            return;
        hitDone = true;

        if (enemy.sfx != null)
        {
            if (enemy.meleeParams.attackSound != null)
                enemy.sfx.PlaySound(enemy.meleeParams.attackSound, Sounds.PlaybackType.Single, Sounds.AudioType.SFX);
            else
                enemy.sfx.PlaySound(Sounds.SoundClipType.Attack);
        }

        // The -1 of a single attack maps to damage set 0.
        enemy.meleeWeapon.AttackPlayer(Mathf.Max(0, attackIndex));
        enemy.InvokeMeleeEvents();
    }

    private void OnAttackEnd(TrackEntry t)
    {
        if (!isAttacking)
            return;
        // An animation that ended without a hit event still lands its blow.
        if (!hitDone)
            Hit();
        isAttacking = false;
        // The cooldown fills up the attack period 1 / AtkSpeed: AtkSpeed 0.5 with an attack
        // lasting 0.8 s leaves 2 - 0.8 = 1.2 s before the next one, and an attack longer than the
        // period leaves none.
        float cooldown = 1f / enemy.meleeParams.AtkSpeed - (Time.time - startTime);
        nextAttackTime = Time.time + Mathf.Max(0f, cooldown);
        enemy.SetAnimationState(AnimationStateName.Melee, false);
    }
}

/// <summary>
/// Melee attack with several animations: common, stronger and special blows by the chances of the enemy
/// (IMeleeMultiAttack); each uses its own damage set of the melee parameters.
/// </summary>
public class MeleeAttackMultiAnim : CommonMeleeAttack
{
    private readonly int attackAnimCount;

    public MeleeAttackMultiAnim(UnitEnemy enemy, int attackAnimCount) : base(enemy)
    {
        this.attackAnimCount = Mathf.Max(1, attackAnimCount);
    }

    protected override int ChooseAttack()
    {
        var multi = enemy as IMeleeMultiAttack;
        if (multi == null)
            return RandomInt(0, attackAnimCount);

        // The chances act as weights: Common 60, Uncommon 30 and Super 10 give a total of 100, and
        // a roll of 75 falls past 60 but below 90, so it picks index 1.
        int total = multi.CommonAttackChance + multi.UncommonAttackChance + multi.SuperAttackChance;
        if (total <= 0)
            return 0;

        int roll = RandomInt(0, total);
        int index;
        if (roll < multi.CommonAttackChance) index = 0;
        else if (roll < multi.CommonAttackChance + multi.UncommonAttackChance) index = 1;
        else index = 2;

        // The index is capped by the animations present, so with two animations a super attack
        // uses index 1.
        return Mathf.Min(index, attackAnimCount - 1);
    }
}

/// <summary>
/// A special animation of the enemy (rejoicing...), played now and then with its special animation chance.
/// </summary>
public class CommonMeleeSpecialAnimation : EnemyStateBase
{
    private bool isPlaying;
    private float endTime;

    private const float DefaultSpecialTime = 1.5f;

    public CommonMeleeSpecialAnimation(UnitEnemy enemy) : base(enemy)
    {
    }

    public override bool isCanTransition => !isPlaying && enemy.specialAnimationChance > 0 && Dice(enemy.specialAnimationChance);

    public override void Start()
    {
        isPlaying = true;
        StopAgent();
        TrackEntry t = null;
        // A sprite enemy only gets an animator trigger and no track, so its end comes from the
        // event or the time limit.
        if (enemy.rendererType == RendererType.Sprite)
        {
            if (enemy.anim != null) enemy.anim.SetTrigger("Special");
        }
        else
        {
            t = enemy.SetAnimationState(AnimationStateName.Special, true);
            if (t != null) t.Complete += e => isPlaying = false;
        }
        endTime = Time.time + AnimLength(t, DefaultSpecialTime);
        if (enemy.sfx != null) enemy.sfx.PlaySound(Sounds.SoundClipType.Special);
    }

    public override void Update()
    {
        if (isPlaying && Time.time < endTime)
            return;
        isPlaying = false;
        CheckChangeState();
    }

    public override void Finish()
    {
        isPlaying = false;
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnSpecialEnd")
            isPlaying = false;
    }
}
