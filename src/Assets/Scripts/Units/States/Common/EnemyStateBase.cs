using Spine;
using UnityEngine;

/// <summary>
/// Common ground of the enemies' states: the enemy, its random (the state seed, or the global one before
/// the first state change), animations that end by their animation event, their end, or a time limit
/// (sprite animators and missing animations send no events).
/// </summary>
public abstract class EnemyStateBase : UnitState
{
    protected readonly UnitEnemy enemy;

    protected EnemyStateBase(UnitEnemy enemy)
    {
        this.enemy = enemy;
        // The enemy itself performs the state changes.
        changerState = enemy;
    }

    protected bool Dice(int chance)
    {
        // Chances below 0 or from 100 up always succeed. Dice(0) still goes to the random source.
        if (chance < 0 || chance >= 100) return true;
        // Uses the enemy's state random when it is set, and the global one otherwise.
        return enemy.stateRandom != null ? enemy.stateRandom.Dice(chance) : RandomHelper.Dice(chance);
    }

    protected float RandomRange(float min, float max)
    {
        return enemy.stateRandom != null ? enemy.stateRandom.Float(min, max) : Random.Range(min, max);
    }

    protected int RandomInt(int min, int max)
    {
        return enemy.stateRandom != null ? enemy.stateRandom.Range(min, max) : Random.Range(min, max);
    }

    protected bool PlayerAlive => enemy.closestPlayer != null && !enemy.closestPlayer.isDead;

    /// <summary>
    /// Length of the animation just started, or the fallback when there is none (sprite animator).
    /// </summary>
    protected static float AnimLength(TrackEntry track, float fallback)
    {
        // A missing track or a zero AnimationEnd gives the fallback.
        if (track != null && track.AnimationEnd > 0) return track.AnimationEnd;
        return fallback;
    }

    protected void StopAgent()
    {
        // Unity reports an error when isStopped is set on an agent that is off the NavMesh.
        if (enemy.agent != null && enemy.agent.isOnNavMesh)
        {
            enemy.agent.isStopped = true;
        }
    }

    /// <summary>
    /// No agent, or an agent off the NavMesh, counts as arrived, so waiting states cannot hang. A
    /// path still being computed counts as not arrived.
    /// </summary>
    protected bool AgentArrived(float threshold = 0.15f)
    {
        return enemy.agent == null || !enemy.agent.isOnNavMesh ||
               !enemy.agent.pathPending && enemy.agent.remainingDistance <= threshold;
    }
}
