/// <summary>
/// Hidden turret state: it turns the shadow off on entry, turns it back on when left, and reports
/// that it cannot transition.
/// </summary>
public class TurretNPCHidden : UnitState
{
    private UnitEnemy enemy;

    public TurretNPCHidden(UnitEnemy enemy)
    {
        this.enemy = enemy;
        changerState = enemy;
    }

    public override void Start() => enemy.shadow.enabled = false;

    public override bool isCanTransition => false;
    public override void Finish() => enemy.shadow.enabled = true;
}
