/*
 * Sets up the ghoul player character. It builds a state graph of idle, move, flip, backward move,
 * melee/power strike and roar states, then binds spell slots to the flip, roar and melee states.
 * Roll events switch on a damage area that is live only while a roll lasts. The flip states read
 * their distance, speed and minimum time back through the flip-property interface, and physics is
 * reported off while the flip state is current. GhoulDeath can disable the capsule collider, and
 * the resurrect hook turns it back on.
 */
using System;
using UnityEngine;

public class GhoulPC : UnitPlayer, IFlipProps, IBackwardsMove, IPhysicsStatus
{
	[Header("Настройки кувырка")]
	[Tooltip("Слот кувырка")]
	public int flipSlot = 1;
	[Header("Настройки упыря")]
	[Tooltip("Тень для перекатов")]
	public FlipPlayerShadow flipShadow;
	[Tooltip("Звук melee-атаки")]
	public AudioClip[] meleeSound;
	[Tooltip("Расстояние кувырка, юнитов")]
	public float distanceFlip;
	[Tooltip("Скорость кувырка, юнитов/сек")]
	public float speedFlip;
	[Tooltip("Минимальное время анимации кувырка, сек")]
	public float minTimeAnimFlip;
	[Tooltip("Область, наносящая врагам урон при кувырке")]
	public GameObject flipDamageArea;

	[Header("Настройки рыка")]
	[Tooltip("Слот заклинания")]
	public int roarSlot;
	[Tooltip("Стоимость, единиц энергии")]
	public float roarEnergyCost = 5;
	[Tooltip("Минимальное время, через которое опять может рычать сек")]
	public float roarTime = 0.5f;
	[Tooltip("Префаб визуального эффекта")]
	public GameObject roarPrefab;

	[Header("Настройки суперудара")]
	[Tooltip("Слот заклинания")]
	public int powerStrikeSlot;
	[Tooltip("Сколько циклов анимации на один удар")]
	public int powStkAnimCycles = 3;
	[Tooltip("Настройки удара")]
	public MeleeWeapon powerStrike;
	[Tooltip("Звук суперудара")]
	public AudioClip[] powerStrikeSound;
	[Tooltip("Сила толчка игрока в направлении удара")]
	public float powStkPushPlayer = 400f;
	[Space(15)]
	[Tooltip("Отладка состояния")]
	public string _currentStateName;

	private UnitState moveState;
	private UnitState flipState;
	private UnitState backwardMoveState;
	private UnitState meleeState;
	private UnitState roarState;

	private Vector3 flipScale = new Vector3(-1, 1, 1);
	private Transform shadowContainer;
	private Transform deadColliderContainer;
	private UnitMumbling unitMumbling;

	protected override void InitPlayer()
	{
		shadowContainer = transform.Find("ShadowContainer");
		deadColliderContainer = deadCollider.transform.parent;
		unitMumbling = GetComponent<UnitMumbling>();

		// The damage area starts hidden and is shown only between OnRollBegin and OnRollEnd, so a
		// roll hurts enemies only while it lasts.
		flipDamageArea.SetActive(false);
		OnRollBegin += ActivateFlipDamageArea;
		OnRollEnd += DeactivateFlipDamageArea;

		base.InitPlayer();
	}

	protected override void InitStates()
	{
		// The power strike parameters are initialized before the states are built because
		// GhoulMelee reads their energy cost when it checks and starts a strike.
		powerStrike.parameters.Initialize(playerStatsManager);

		idleState = new IdlePlayer(this);
		moveState = new MovePlayer(this);

		flipState = new SpellFlipPlayer(this, this, flipShadow);
		backwardMoveState = new BackwardMovePlayer(this, this);
		meleeState = new GhoulMelee(this);
		roarState = new GhoulRoar(this, roarEnergyCost, roarTime, roarPrefab);

		deathState = new GhoulDeath(this);

		// Each AddLinks call lists the states reachable from that state. Flip and melee may follow
		// themselves, roar cannot follow roar, and backward movement is reachable only from idle,
		// move and roar.
		idleState.AddLinks(flipState, roarState, meleeState, backwardMoveState, moveState);
		moveState.AddLinks(flipState, roarState, meleeState, backwardMoveState, idleState);
		flipState.AddLinks(flipState, roarState, meleeState, moveState, idleState);
		backwardMoveState.AddLinks(flipState, roarState, meleeState, moveState, idleState);
		meleeState.AddLinks(flipState, roarState, meleeState, moveState, idleState);
		roarState.AddLinks(flipState, meleeState, backwardMoveState, moveState, idleState);

		((ISpellIndex)flipState).SpellIndex = flipSlot;
		((ISpellIndex)roarState).SpellIndex = roarSlot;
		((ISpellIndex)meleeState).SpellIndex = powerStrikeSlot;

		// The melee state was bound to the power strike slot just above, so pressing that slot
		// turns a melee into a power strike. The casts there throw InvalidCastException if a state
		// does not implement ISpellIndex. Play then starts in idle, facing down-right.
		FaceDirection = Direction8.DownRight;
		ChangeState(idleState);

		// Re-enables the capsule collider that GhoulDeath's run-away coroutine switches off; the
		// Action argument is ignored.
		OnResurrect += ResurrectionRecoverCollider;
	}

	protected override void Update()
	{
		// Copies the current state's type name into a serialized field for inspector debugging. It
		// runs before base.Update, so it shows the state held at the start of the frame.
		_currentStateName = currentState.GetType().UnderlyingSystemType.Name;

		base.Update();
	}

	public override void SetIdleState()
	{
		ChangeState(idleState);
	}

	public override void SetWeapon(WeaponData newWeapParams)
	{
		// With no weapon data the melee weapon reverts to defaultMeleeParams, which are not
		// re-initialized here.
		if (newWeapParams == null)
		{
			meleeWeapon.parameters = defaultMeleeParams;
			base.SetWeapon(newWeapParams);
			return;
		}

		// The weapon's parameters must be PlayerMeleeParams, or this cast throws
		// InvalidCastException. They are initialized against the player's stats before the base
		// class sees the new weapon.
		var @params = (PlayerMeleeParams)newWeapParams.GetWeaponParams();
		meleeWeapon.parameters = @params;
		meleeWeapon.parameters.Initialize(playerStatsManager);

		base.SetWeapon(newWeapParams);
	}

	public override void Die()
	{
		// Guards against a second death while already dead, so sounds are stopped and base.Die
		// runs once per death.
		if (currentState == deathState)
			return;

		unitMumbling.StopSounds();
		base.Die();
	}

	public float DistanceFlip { get => distanceFlip; set => distanceFlip = value; }
	public float SpeedFlip { get => speedFlip; set => speedFlip = value; }
	public float minTimeFlip { get => minTimeAnimFlip; set => minTimeAnimFlip = value; }
	public bool isBackwardsMove { get; set; }
	/// <summary>
	/// Physics stays reported as disabled for the whole flip state, including a flip chained into
	/// another flip.
	/// </summary>
	public bool isEnablePhysics => currentState != flipState;

	public override void FlipLeftOrRight(Direction8 d)
	{
		// Only UpLeft mirrors the shadow and dead-collider containers. Every other direction
		// resets them to normal scale before the base class turns the body.
		if (d == Direction8.UpLeft)
		{
			shadowContainer.localScale = flipScale;
			deadColliderContainer.localScale = flipScale;
		}
		else
		{
			shadowContainer.localScale = Vector3.one;
			deadColliderContainer.localScale = Vector3.one;
		}

		base.FlipLeftOrRight(d);
	}

	private void ActivateFlipDamageArea()
    {
		flipDamageArea.SetActive(true);
	}

	private void DeactivateFlipDamageArea()
    {
		flipDamageArea.SetActive(false);
	}

	private void ResurrectionRecoverCollider(Action action)
    {
		capsule.enabled = true;
	}
}
