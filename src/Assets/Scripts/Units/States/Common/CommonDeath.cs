using System.Collections;
using Spine;
using UnityEngine;

/// <summary>
/// The enemy dies: it stops, plays one of its death animations and stays as a body (no collisions, no agent,
/// the bodies' sorting layer) once the animation is over, or after a time limit.
/// </summary>
public class CommonDeath : EnemyStateBase
{
    private TrackEntry deathTrack;

    private const float NoAnimationDeathTime = 1f;

    public CommonDeath(UnitEnemy enemy) : base(enemy)
    {
    }

    public override void Start()
    {
        StopAgent();
        if (enemy.damageReciever != null)
            enemy.damageReciever.enabled = false;

        enemy.SetAnimationState(AnimationStateName.Idle, false);
        enemy.SetAnimationState(AnimationStateName.Move, false);

        int idx = enemy.deathAnimationsCount > 1 ? RandomInt(0, enemy.deathAnimationsCount) : -2;
        deathTrack = enemy.SetAnimationState(AnimationStateName.Death, true, idx);
        if (deathTrack != null)
            deathTrack.Complete += t => OnAnimationEnd();

        float limit = deathTrack != null ? UnitEnemy.MaxDeathTime : NoAnimationDeathTime;
        if (enemy.gameObject.activeInHierarchy)
            enemy.StartCoroutine(DeathTimer(limit));

        if (enemy.sfx != null) enemy.sfx.PlaySound(Sounds.SoundClipType.Die);
    }

    public override void SetAnimEvent(string eventName)
    {
        switch (eventName)
        {
            case "OnFirstDieFrame":
                if (enemy.rendererType == RendererType.Sprite && PlayerAlive)
                    enemy.FlipToAttackDirection();
                break;
            case "OnDieEnd":
                OnAnimationEnd();
                break;
        }
    }

    public override void OnDeathEnd()
    {
        if (enemy.diedCompletely)
            return;

        if (enemy.anim != null)
        {
            enemy.anim.StopPlayback();
            enemy.anim.enabled = false;
        }

        if (enemy.obstacleCollider != null)
            enemy.obstacleCollider.enabled = false;

        if (enemy.agent != null)
            enemy.agent.enabled = false;

        enemy.SetDeadBodyLayer();
        enemy.diedCompletely = true;
    }

    /// <summary>
    /// Shows the last frame of the death at once (the body of an enemy that died while its room was hidden).
    /// </summary>
    public void SetLastAnimationFrame()
    {
        if (deathTrack != null)
        {
            deathTrack.TrackTime = deathTrack.AnimationEnd;
        }
        else if (enemy.anim != null && enemy.anim.enabled)
        {
            enemy.anim.Play("Die", 0, 1f);
        }
        enemy.lastAnimationFramePlayed = true;
    }

    private void OnAnimationEnd()
    {
        enemy.lastAnimationFramePlayed = true;
        OnDeathEnd();
    }

    private IEnumerator DeathTimer(float time)
    {
        yield return new WaitForSeconds(time);
        if (!enemy.diedCompletely)
        {
            enemy.lastAnimationFramePlayed = true;
            OnDeathEnd();
        }
    }
}
