/*
 * The enemy stops and plays its hit animation until the track completes, the "OnHitEnd" event
 * comes or the time limit set at Start runs out. After that, each Update asks the links to take
 * over. Finish clears the flag and turns the hit animation off.
 */
using Spine;
using UnityEngine;

/// <summary>
/// The enemy flinches from a hit (hit animation), then goes on through its links.
/// </summary>
public class CommonHit : EnemyStateBase
{
    private bool isAnimActive;
    private float endTime;

    private const float DefaultHitTime = 0.4f;

    public CommonHit(UnitEnemy enemy) : base(enemy)
    {
    }

    public override void Start()
    {
        StopAgent();
        TrackEntry t = enemy.SetAnimationState(AnimationStateName.Hit, true);
        if (t != null) t.Complete += OnHitEnd;
        // The limit comes from AnimLength, given the track (null when no track was returned) and
        // DefaultHitTime.
        endTime = Time.time + AnimLength(t, DefaultHitTime);
        isAnimActive = true;

        if (enemy.sfx != null) enemy.sfx.PlaySound(Sounds.SoundClipType.Hit);
    }

    public override void Update()
    {
        if (isAnimActive && Time.time < endTime)
            return;

        isAnimActive = false;
        CheckChangeState();
    }

    public override void Finish()
    {
        isAnimActive = false;
        enemy.SetAnimationState(AnimationStateName.Hit, false);
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnHitEnd")
            OnHitEnd(null);
    }

    private void OnHitEnd(TrackEntry t)
    {
        isAnimActive = false;
    }
}
