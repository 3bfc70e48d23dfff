/*
 * Drives a player character whose spell-melee state also serves as its spell caster. InitStates
 * wires the idle, move, spell-melee and death states and hooks the reload progress animation. Each
 * frame first decides whether to start a reload, then runs the base update and records whether the
 * player was shooting. After that it handles the heal spell and the weapon-mode spell chosen by
 * input.spell, each paid for with energy.
 */
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Контроллер Алиениста
/// </summary>
public class AlienistPC : UnitPlayer
{
    [Header("Настройки алиениста")]

    [Tooltip("Энергетическая стоимость запуска спелла лечения")]
    public float healStartEnergyCost = 15f;
    
    [Tooltip("Энергетическая стоимость переключения режима оружия")]
    public float weaponModeEnergyCost = 10f;
    
    [ColorUsage(true, true)]
    public Color[] weaponColors = new Color[3];
    
    public EffectorVolume healSpellEffector;
    public MaterialColorSetter weaponColorController;

    private UnitState moveState;
    private UnitState meleeState;
    private ISpellIndex spellSpecial;
    private int healingSpellIdx;
    private int gunSpellIdx;
    
    private bool shotInPrevFrame = false;
    /// <summary>
    /// While shooting is held, only the first frame of the hold passes this check, because
    /// shotInPrevFrame stays true on the following frames.
    /// </summary>
    public bool CanShoot => (currentState == idleState || currentState == moveState) && !shotInPrevFrame;
    public bool CanReload => currentState == idleState || currentState == moveState;
    
    private AttackType currentRangedAttack = AttackType.Primary;

    protected override void InitStates()
    {
        idleState = new IdlePlayer(this);
        moveState = new MovePlayer(this);
        meleeState = new SpellMeleePlayer(this);
        deathState = new DiePlayer(this);

        idleState.AddLinks(meleeState, moveState);
        moveState.AddLinks(meleeState, idleState);
        meleeState.AddLinks(moveState, meleeState, idleState);

        // The melee state is used as a spell caster at index 0. input.spell values 1 and 2 select
        // the heal and weapon-mode spells handled in Update.
        spellSpecial = (ISpellIndex)meleeState;
        spellSpecial.SpellIndex = 0;
        healingSpellIdx = 1;
        gunSpellIdx = 2;

        FaceDirection = Direction8.DownRight;
        AddStatesToDic(idleState, moveState, meleeState, deathState);
        AddDodgeState(idleState, moveState);
        ChangeState(idleState);

        rangedWeapon.OnReloadStart += ReloadStart;
        rangedWeapon.OnReloadEnd += ReloadFinish;
    }


    protected override void Update()
    {
        // A reload starts when the reload input is pressed with a magazine that is not full, or
        // when the magazine is empty and either auto-reload is on or the player is not shooting.
        if (CanReload && !rangedWeapon.isReloading && ActiveWeaponItem != null
            && ((input.isReload && ActiveWeaponItem.state.ammoResidual < rangedWeapon.parameters.MagazineSize)
                || (ActiveWeaponItem.state.ammoResidual < 1 && (rangedWeapon.parameters.autoReload || !IsShooting))))
        {
            rangedWeapon.StartReload(0f);
        }

        base.Update();
        
        shotInPrevFrame = IsShooting;

        UpdateHealingSpell();
        UpdateGunSpell();
    }

    public override void OnRoomExit()
    {
        rangedWeapon.ForceStopReloading();
    }

    public override void SetIdleState()
    {
        ChangeState(idleState);
    }

    protected override void CheckShooting()
    {
        if (IsShooting && CanShoot)
        {
            TryShoot(currentRangedAttack);
        }
    }

    void ReloadStart(float time)
    {
        PlayProgressAnimation(time);
    }

    void ReloadFinish()
    {
        StopProgressAnimation();
    }

    private void UpdateHealingSpell()
    {
        if (input.spell == healingSpellIdx)
        {
            // Energy is checked only when the effector is not already active. It is deducted only
            // when Use succeeds.
            if (!healSpellEffector.Active && !CheckEnoughEnergyWithMessage(healStartEnergyCost))
                return;

            if (healSpellEffector.Use())
            {
                playerStatsManager.AddStatValue(UnitStat.Energy, -healStartEnergyCost);
            }
        }
    }
    
    private void UpdateGunSpell()
    {
        if (input.spell == gunSpellIdx)
        {
            if (!CheckEnoughEnergyWithMessage(weaponModeEnergyCost))
            {
                return;
            }
            
            // Cycles the attack type Primary, the next value, and so on up to Tertiary, then back
            // to Primary. weaponColors is indexed by that integer value, so it needs an entry for
            // each value.
            currentRangedAttack = (AttackType)((int)currentRangedAttack + 1) ;
            if (currentRangedAttack > AttackType.Tertiary)
            {
                currentRangedAttack = AttackType.Primary;
            }

            weaponColorController.SetColor(weaponColors[(int)currentRangedAttack]);
            playerStatsManager.AddStatValue(UnitStat.Energy, -weaponModeEnergyCost);
        }
    }

    bool CheckEnoughEnergyWithMessage(float needed)
    {
        // Sends the low-energy message and refuses the action when current energy is below the
        // required amount.
        if (playerStatsManager.energy.Value < needed)
        {
            LowEnergyMessage.Send();
            return false;
        }

        return true;
    }
}
