/// <summary>
/// Resting state of the tentacle trap: it allows entry only while the player is not inside, and
/// asks for a transition once the player counts as inside.
/// </summary>
public class TentacleTrapHidden : UnitState
{
    private TentacleTrap enemy;

    public override bool isCanTransition
    {
        get
        {
            return !enemy.isPlayerWithin;
        }
    }

    public TentacleTrapHidden(TentacleTrap enemy)
    {
        this.enemy = enemy;
        changerState = enemy;
    }


    public override void Update()
    {
        if (enemy.isPlayerWithin) CheckChangeState();
    }

}
