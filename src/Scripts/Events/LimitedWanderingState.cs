using UnityEngine;

//State, where unit wandering in radius or death
public class LimitedWanderingState : WanderingState
{
    readonly float radius;

    Vector3 startPos;
    bool inited;

    public LimitedWanderingState(UnitEnemy e, float t, float radius, int c = -1) : base(e, t, c)
    {
        this.radius = radius;
    }

    public override void Start()
    {
        // The anchor is captured only on the first Start. Later wandering stays within radius of
        // that spot rather than of the unit's current position.
        if (!inited)
        {
            inited = true;
            startPos = enemy.Center;
        }
        base.Start();
    }

    //Get and set random destination - target point for unit to move
    protected override void SetRandomDestination()
    {
        destinationPoint = enemy.ParentRoom.GetRandomWalkablePointFC(startPos, Direction2.None, 1f, radius);
        enemy.agent.SetDestination(destinationPoint);
        // isStopped is only changed while the agent is on the NavMesh.
        if (enemy.agent.isOnNavMesh) { enemy.agent.isStopped = false; }
    }
}
