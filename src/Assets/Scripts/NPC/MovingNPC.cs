/// <summary>
/// An enemy-based NPC with idle, special-animation, movement, hit, death and end-game states; it
/// starts in idle. Damage to a living NPC flashes it and, on a hitAnimationChance roll, switches to
/// the hit state. Disabling returns it to idle unless it is dead. MoveToPoint stores the target and
/// callback in the movement state, then enters it; the callback runs a frame after arrival.
/// </summary>
public class MovingNPC : UnitEnemy
{
    private UnitState idle;
    private MoveNPCState movement;
    private UnitState hit;
    private UnitState specialAnim;

    protected override void InitStates()
    {
        idle = new CommonIdleStandStill(this);
        specialAnim = new CommonMeleeSpecialAnimation(this);
        movement = new MoveNPCState(this);
        hit = new CommonHit(this);
        death = new CommonDeath(this);
        endGame = new CommonIdleState(this, -1);
        
        idle.AddLinks(specialAnim, idle, movement);
        specialAnim.AddLinks(movement, idle);
        movement.AddLinks(idle);
        hit.AddLinks(movement, idle, death);
        death.AddLinks();
        endGame.AddLinks(idle);
        
        currentState = idle;
        currentState.Start();

        base.InitStates();
    }

    protected override void DisplayDamage()
    {
        if (isDead) return;

        VisualizeHit();

        if (RandomHelper.Dice(hitAnimationChance))
        {
            ChangeState(hit);
        }
    }

    protected override void OnDisable()
    {
        if (currentState != death)
        {
            ChangeState(idle);
        }

        base.OnDisable();
    }
    
    public void MoveToPoint(UnityEngine.Vector3 point, System.Action callback)
    {
        movement.targetPosition = point;
        movement.callback = callback;
        ChangeState(movement);
    }
}
