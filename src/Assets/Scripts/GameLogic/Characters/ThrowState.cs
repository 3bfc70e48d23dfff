using Spine;
using UnityEngine;

/// <summary>
/// The player throws an object (a grenade, a trap: an IThrowable prefab) toward the aim, at most throwRange away,
/// for energyCost energy and one item of his special slot (the grenades, bones or traps he carries). The object
/// leaves the hand on the animation event throwTrigger (or at the end of the throw animation). In aim mode the player
/// aims while the spell key is held and throws when it is released.
/// </summary>
public class ThrowState : UnitState, ISpellIndex
{
    public int SpellIndex { get; set; }

    /// <summary>
    /// The thrown prefab (set by the character that owns the state).
    /// </summary>
    public GameObject throwPrefab;

    protected UnitPlayer player;
    protected float throwRange;
    protected float energyCost;
    protected bool aimMode;
    protected string throwTrigger;

    protected bool isThrowing;
    protected bool isAiming;
    protected bool thrown;
    private float throwStartTime;

    private const float MaxThrowAnimTime = 3f;

    public ThrowState(UnitPlayer player, float throwRange, float energyCost, bool aimMode = false, string trigger = "GrenadeStart")
    {
        this.player = player;
        this.throwRange = throwRange;
        this.energyCost = energyCost;
        this.aimMode = aimMode;
        this.throwTrigger = trigger;
        changerState = player;
    }

    public override bool isCanTransition
    {
        get
        {
            // The pressed spell must be this state's index. isThrowing keeps a running throw from
            // being entered again.
            if (isThrowing || SpellIndex != player.input.spell || throwPrefab == null)
            {
                return false;
            }

            // Energy is checked before the slot, so when both are short only the low energy
            // message shows.
            if (player.playerStatsManager.energy.Value < energyCost)
            {
                LowEnergyMessage.Send();
                return false;
            }

            // Each throw spends one item of the special slot, so an empty slot blocks it.
            if (!player.inventory.Equip.SpecialSlot.IsBusy)
            {
                GameUIMessages.TryDisplayTextInQueue(118, Color.white);
                return false;
            }

            return true;
        }
    }

    public override void Start()
    {
        isThrowing = true;
        thrown = false;
        // The player is held still for the whole state; Update repeats this every frame.
        player.moveHandler.SetVelocity(Vector2.zero);
        FaceAim();

        if (aimMode)
        {
            isAiming = true;
            player.SetAnimationMainState(AnimationStateName.ThrowAiming);
        }
        else
        {
            StartThrowAnimation();
        }
    }

    public override void Update()
    {
        player.moveHandler.SetVelocity(Vector2.zero);

        if (isAiming)
        {
            FaceAim();
            // In aim mode, releasing the spell key (the input no longer equals this index) starts
            // the throw.
            if (player.input.spell != SpellIndex)
            {
                isAiming = false;
                StartThrowAnimation();
            }
            return;
        }

        if (isThrowing)
        {
            // the animation did not end in time: the object leaves the hand anyway and the throw ends
            if (Time.time >= throwStartTime + MaxThrowAnimTime)
            {
                Throw();
                isThrowing = false;
            }
            return;
        }

        // The state may change only once the throw has ended.
        CheckChangeState();
    }

    public override void Finish()
    {
        isThrowing = false;
        isAiming = false;
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == throwTrigger)
        {
            Throw();
        }
    }

    protected void StartThrowAnimation()
    {
        throwStartTime = Time.time;
        FaceAim();
        TrackEntry track = player.SetAnimationMainState(AnimationStateName.Throw);
        if (track != null)
        {
            // The throw event, the end of the animation and the timeout can all call Throw. The
            // thrown guard lets only the first one act.
            track.Complete += OnThrowAnimationEnd;
        }
        else
        {
            // With no animation track the object leaves at once and the throw ends.
            Throw();
            isThrowing = false;
        }
    }

    protected virtual void Throw()
    {
        // Only the first call spends energy and an item and spawns the object.
        if (thrown)
        {
            return;
        }
        thrown = true;

        player.playerStatsManager.AddStatValue(UnitStat.Energy, -energyCost);
        player.inventory.Equip.SpecialSlot.RemoveOneItemInSlot();
        player.InvokeSpellStartedEvents(SpellIndex, 0f);

        Vector3 aim = player.input.attackVector;
        // With no aim, the object goes along the facing direction, passed through
        // AngleHelper.Rotate60x.
        Vector3 direction = aim.sqrMagnitude > 0.0001f
            ? aim.normalized
            : AngleHelper.Rotate60x(AngleHelper.Direction8ToVector(player.FaceDirection));
        // The aim length is capped at throwRange, and a zero aim throws the full range. With range
        // 5: aim 3 gives 3, aim 8 gives 5.
        float distance = Mathf.Min(aim.magnitude > 0.0001f ? aim.magnitude : throwRange, throwRange);

        // Taken from the zone's pool when there is one, otherwise instantiated.
        GameObject obj = ZoneManager.Instance != null && ZoneManager.Instance.ZoneObjectPool != null
            ? ZoneManager.Instance.ZoneObjectPool.GetObject(throwPrefab)
            : Object.Instantiate(throwPrefab);
        obj.transform.position = player.VisualCenter;

        var grenade = obj.GetComponent<GrenadeProp>();
        if (grenade != null)
        {
            // The thrower is set before Throw launches the object.
            grenade.thrower = player;
        }

        var throwable = obj.GetComponent<IThrowable>();
        if (throwable != null)
        {
            throwable.Throw(direction, distance);
        }
        else
        {
            Debug.LogError("Thrown object " + throwPrefab.name + " is not IThrowable");
        }
    }

    private void OnThrowAnimationEnd(TrackEntry t)
    {
        Throw();
        isThrowing = false;
    }

    private void FaceAim()
    {
        if (player.AimDirection != Direction8.None)
        {
            player.SetFaceDirection(player.AimDirection);
        }
    }
}
