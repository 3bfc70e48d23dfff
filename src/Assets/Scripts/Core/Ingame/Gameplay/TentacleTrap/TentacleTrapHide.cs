/// <summary>
/// Retracting state: plays the GameOver animation once with the special sound, and Update asks for
/// a state change only after that animation completes. It refuses entry while retracting and
/// afterwards accepts entry only when the player is not inside. Start resets both flags; Finish
/// sets them to their finished values.
/// </summary>
public class TentacleTrapHide : UnitState
{
    private TentacleTrap enemy;
    private bool isHiding;
    private bool isHidden;

    public override bool isCanTransition
    {
        get
        {
            return !enemy.isPlayerWithin && !isHiding;
        }
    }

    public TentacleTrapHide(TentacleTrap enemy)
    {
        this.enemy = enemy;
        changerState = enemy;
    }

    public override void Start()
    {
        isHiding = true;
        isHidden = false;
        HideTentacles();

        if (enemy.sfx != null)
        {
            enemy.sfx.PlaySound(Sounds.SoundClipType.Special);
        }
    }

    public override void Update()
    {
        if (isHidden) CheckChangeState();
    }

    public override void Finish()
    {
        isHidden = true;
        isHiding = false;
        
    }

    void HideTentacles()
    {
        enemy.skAnim.AnimationState.SetAnimation(0, "GameOver", false).Complete += te=> 
        {
            isHidden = true;
        };
    }

}
