/*
 * A unit state that walks an enemy's NavMesh agent to a target point and, on arrival, runs a
 * callback one frame after the state is left. Start saves the agent speed, optionally overrides it
 * and sets the destination. Update flips the sprite while moving and checks for arrival. Finish
 * restores the speed and animation and schedules the callback only if the destination was reached.
 */
using System.Collections;
using UnityEngine;

public class MoveNPCState : UnitState
{
    public Vector2 targetPosition;
    public System.Action callback;
    /// <summary>
    /// Agent speed used for this trip only when above zero; Finish resets it to 0.
    /// </summary>
    public float overwriteSpeed;
    
    private UnitEnemy enemy;

    private bool isMoving;
    private float normalSpeed;
    private bool reachedDestination;
    
    private Coroutine callbackCoroutine;
    
    /// <summary>
    /// Arrival radius in world units: a remaining distance of 0.2 counts as arrived, 0.3 does not.
    /// </summary>
    private const float RemainingPathThreshold = 0.25f;

    public MoveNPCState(UnitEnemy enemy)
    {
        this.enemy = enemy;
        changerState = enemy;
    }

    public override bool isCanTransition => true;

    public override void Start()
    {
        normalSpeed = enemy.agent.speed;
        
        enemy.anim.SetBool("Move", true);
        
        isMoving = true;
        reachedDestination = false;

        if (enemy.agent.isOnNavMesh)
        {
            enemy.agent.isStopped = false;
        }

        if (overwriteSpeed > 0)
        {
            enemy.agent.speed = overwriteSpeed;
        }

        enemy.agent.SetDestination(targetPosition);
        
        // Cancels a callback still waiting from the previous trip, so a new move started within
        // that frame drops it.
        if (callbackCoroutine != null)
        {
            enemy.StopCoroutine(callbackCoroutine);
        }
    }
    
    public override void Update()
    {
        if (isMoving)
        {
            enemy.FlipToMovement();
        }
        
        if (IsAtDestination())
        {
            if (enemy.agent.isOnNavMesh)
            {
                enemy.agent.isStopped = true;
            }
            
            isMoving = false;
            reachedDestination = true;
        }

        if (!isMoving)
        {
            CheckChangeState();
        }
    }

    public override void Finish()
    {
        enemy.anim.SetBool("Move", false);
        enemy.anim.speed = 1f;
        
        if (enemy.agent.isOnNavMesh)
        {
            enemy.agent.isStopped = true;
        }

        enemy.agent.speed = normalSpeed;
        overwriteSpeed = 0f;

        if (reachedDestination)
        {
            // The coroutine runs on the enemy because this state is not a MonoBehaviour. The
            // one-frame wait delays the callback until after this Finish returns. A move that is
            // interrupted before arrival never runs its callback.
            if (callback != null)
                callbackCoroutine = enemy.StartCoroutine(ReachDestCallbackTimer(callback));
        }
    }
    
    private bool IsAtDestination()
    {
        if(!enemy.agent.isOnNavMesh)
            return false;
        
        // While the path is still being computed, remainingDistance is not yet meaningful, so
        // arrival is not reported.
        if (enemy.agent.pathPending)
            return false;
        
        return enemy.agent.remainingDistance <= RemainingPathThreshold;
    }
    
    private IEnumerator ReachDestCallbackTimer(System.Action callback)
    {
        yield return null;
        
        callback();
    }
}
