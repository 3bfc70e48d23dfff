using UnityEngine;

/// <summary>
/// The Veteran: shoots, strikes in melee and throws a trap that holds the first enemy to step on it
/// (VeteranFriendlyTrap).
/// </summary>
public class Veteran : UnitPlayer
{
	[Header("Рукопашная атака")]
	[Tooltip("Слот заклинания")]
	public int meleeSlot = 0;

	[Header("Бросок ловушки")]
	[Tooltip("Слот заклинания")]
	public int throwSlot = 1;
	[Tooltip("Дальность броска, юнитов")]
	public float throwRange = 5f;
	[Tooltip("Стоимость, единиц энергии")]
	public float throwEnergyCost = 20f;
	[Tooltip("Бросаемая ловушка")]
	public GameObject trapPrefab;

	[Space(15)]
	public string _currentStateName;

	private UnitState moveState;
	private UnitState meleeState;
	private ThrowState throwState;

	public override bool CanSwapWeapons
	{
		get { return (currentState == moveState || currentState == idleState) && !isDead; }
	}

	private bool CanShoot => currentState == idleState || currentState == moveState;

	protected override void InitStates()
	{
		idleState = new IdlePlayer(this);
		moveState = new MovePlayer(this);
		meleeState = new SpellMeleePlayer(this);
		throwState = new ThrowState(this, throwRange, throwEnergyCost);
		throwState.throwPrefab = trapPrefab;
		deathState = new DiePlayer(this);

		idleState.AddLinks(meleeState, throwState, moveState);
		moveState.AddLinks(meleeState, throwState, idleState);
		meleeState.AddLinks(meleeState, throwState, moveState, idleState);
		throwState.AddLinks(meleeState, moveState, idleState);

		((ISpellIndex)meleeState).SpellIndex = meleeSlot;
		throwState.SpellIndex = throwSlot;

		FaceDirection = Direction8.DownRight;
		AddStatesToDic(idleState, moveState, meleeState, throwState, deathState);
		AddDodgeState(idleState, moveState);
		ChangeState(idleState);

		if (rangedWeapon != null)
		{
			rangedWeapon.OnReloadStart += ReloadStart;
			rangedWeapon.OnReloadEnd += ReloadFinish;
		}
	}

	protected override void Update()
	{
		if (CanShoot && rangedWeapon != null && !rangedWeapon.isReloading && ActiveWeaponItem != null)
		{
			bool rule1 = input.isReload && ActiveWeaponItem.state.ammoResidual < rangedWeapon.parameters.MagazineSize;
			bool rule2 = ActiveWeaponItem.state.ammoResidual < 1 && (rangedWeapon.parameters.autoReload || !IsShooting);
			if (rule1 || rule2)
			{
				rangedWeapon.StartReload();
			}
		}

		if (currentState != null)
			_currentStateName = currentState.GetType().UnderlyingSystemType.Name;

		base.Update();
	}

	protected override void CheckShooting()
	{
		if (IsShooting && CanShoot)
		{
			TryShoot(AttackType.Primary);
		}
	}

	public override void SetIdleState()
	{
		ChangeState(idleState);
	}

	public override void OnRoomExit()
	{
		rangedWeapon?.ForceStopReloading();
	}

	private void ReloadStart(float time)
	{
		PlayProgressAnimation(time);
	}

	private void ReloadFinish()
	{
		StopProgressAnimation();
	}
}
