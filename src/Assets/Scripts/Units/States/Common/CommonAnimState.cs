using System;
using Spine;
using UnityEngine;

/// <summary>
/// The enemy plays one named animation (reload, spawn...) and goes on through its links when the animation
/// event endEventName comes, or after animTime seconds. Entered with the chance given.
/// </summary>
public class CommonAnimState : EnemyStateBase
{
    private readonly string animName;
    private readonly string endEventName;
    private readonly float animTime;
    private readonly int chance;

    private bool isPlaying;
    private float startTime;

    public CommonAnimState(UnitEnemy enemy, string animName, string endEventName, float animTime, int chance = 100) : base(enemy)
    {
        this.animName = animName;
        this.endEventName = endEventName;
        this.animTime = animTime;
        this.chance = chance;
    }

    public override bool isCanTransition => !isPlaying && Dice(chance);

    public override void Start()
    {
        isPlaying = true;
        startTime = Time.time;
        StopAgent();
        PlayNamedAnimation(enemy, animName, false);
    }

    public override void Update()
    {
        if (isPlaying && Time.time < startTime + animTime)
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
        if (eventName == endEventName)
            isPlaying = false;
    }

    /// <summary>
    /// Plays an animation by its name: the animator state of a sprite enemy, the skeleton animation otherwise.
    /// </summary>
    public static TrackEntry PlayNamedAnimation(UnitEnemy enemy, string name, bool loop)
    {
        if (string.IsNullOrEmpty(name))
            return null;

        if (enemy.rendererType == RendererType.MultiSkeleton && enemy.skeletAnim != null)
        {
            bool flip = enemy.closestPlayer != null && AngleHelper.IsInLeftSemiCircle(enemy.DirectionToClosestPlayer);
            return enemy.skeletAnim.SetAnimation(AnimationBlendLayer.Base, name, loop, flip);
        }

        if (enemy.anim != null)
            enemy.anim.Play(name);
        return null;
    }
}

/// <summary>
/// The enemy plays a looping animation (hiding, idling) until exitCondition becomes true
/// (or the animation event exitEventName comes), then goes on through its links.
/// </summary>
public class CommonAnimLoopState : EnemyStateBase
{
    private readonly Func<bool> exitCondition;
    private readonly string animName;
    private readonly string exitEventName;
    private bool exitEventCame;

    public CommonAnimLoopState(UnitEnemy enemy, Func<bool> exitCondition, string animName, string exitEventName = null) : base(enemy)
    {
        this.exitCondition = exitCondition;
        this.animName = animName;
        this.exitEventName = exitEventName;
    }

    public override bool isCanTransition => true;

    public override void Start()
    {
        exitEventCame = false;
        StopAgent();
        CommonAnimState.PlayNamedAnimation(enemy, animName, true);
    }

    public override void Update()
    {
        if (exitEventCame || (exitCondition != null && exitCondition()))
            CheckChangeState();
    }

    public override void SetAnimEvent(string eventName)
    {
        if (!string.IsNullOrEmpty(exitEventName) && eventName == exitEventName)
            exitEventCame = true;
    }
}
