/*
 * Sets up the Witch's states (idle, move, melee, teleport, throw and death, with dodge added from
 * idle and move), each spell state bound to its slot, and starts in idle. The teleport state gets
 * the two masks and the throw state gets throwRange, throwEnergyCost and throwAimMode in their
 * constructors. Each frame Update checks for a reload, then runs the base update. Shooting and
 * reloading are both allowed only in idle or move.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Witch: shoots, strikes in melee, teleports through enemies (damaging them on the way) and throws
/// a bottle; her tattoos glow in the colour of the spell in use.
/// </summary>
public class Witch : UnitPlayer
{
	[Header("Рукопашная атака")]
	[Tooltip("Слот заклинания")]
	public int meleeSlot = 0;

	[Header("Телепорт")]
	[Tooltip("Слот заклинания")]
	public int teleportSlot = 1;
	[Tooltip("Стоимость, единиц энергии")]
	public float teleportSpellEnergyCost = 20f;
	[Tooltip("Дальность, юнитов")]
	public float teleportDistance = 5f;
	[Tooltip("Скорость, юнитов/сек")]
	public float teleportSpeed = 25f;
	[Tooltip("Препятствия телепорта")]
	public LayerMask teleportObstaclesMask;
	[Tooltip("Кому наносится урон на пути телепорта")]
	public LayerMask teleportDamageMask;
	[Tooltip("Эффекты на пути телепорта")]
	public List<EffectContainer> teleportEffects = new List<EffectContainer>();
	[Tooltip("Префаб эффекта телепорта")]
	public GameObject teleportEffPrefab;
	[Tooltip("След телепорта")]
	public GameObject teleTrackVFXObj;
	[Tooltip("Звук телепорта")]
	public AudioClip teleportSpellSound;
	[Tooltip("Цвет татуировок после телепорта")]
	public Color teleportSpellTatooColor = Color.white;

	[Header("Бросок")]
	[Tooltip("Слот заклинания")]
	public int throwSlot = 2;
	[Tooltip("Дальность броска, юнитов")]
	public float throwRange = 6f;
	[Tooltip("Стоимость, единиц энергии")]
	public float throwEnergyCost = 15f;
	[Tooltip("Прицеливание, пока зажата клавиша")]
	public bool throwAimMode;
	[Tooltip("Бросаемый предмет")]
	public GameObject throwPrefab;
	[Tooltip("Цвет татуировок при броске")]
	public Color throwTatooColor = Color.red;

	[Header("Татуировки")]
	public MaterialColorSetter tatooController;

	/// <summary>
	/// Rewritten every Update with the type name of the current state; being public and serialized,
	/// it shows in the inspector.
	/// </summary>
	[Space(15)]
	public string _currentStateName;

	private UnitState moveState;
	private UnitState meleeState;
	private UnitState teleportState;
	private ThrowState throwState;

	public override bool CanSwapWeapons
	{
		get { return (currentState == moveState || currentState == idleState) && !isDead; }
	}

	/// <summary>
	/// Reload and shooting both need this: only idle or move allows them, and any other state
	/// blocks them.
	/// </summary>
	private bool CanShoot => currentState == idleState || currentState == moveState;

	/// <summary>
	/// throwPrefab is copied into throwState here, so assigning throwPrefab after this call does
	/// not reach the state.
	/// </summary>
	protected override void InitStates()
	{
		idleState = new IdlePlayer(this);
		moveState = new MovePlayer(this);
		meleeState = new SpellMeleePlayer(this);
		teleportState = new WitchTeleportSpell(this, teleportObstaclesMask, teleportDamageMask);
		throwState = new WitchThrowState(this, throwRange, throwEnergyCost, throwAimMode);
		throwState.throwPrefab = throwPrefab;
		deathState = new DiePlayer(this);

		// Teleport is linked from every other action state; melee is the only state linked to
		// itself.
		idleState.AddLinks(meleeState, teleportState, throwState, moveState);
		moveState.AddLinks(meleeState, teleportState, throwState, idleState);
		meleeState.AddLinks(meleeState, teleportState, throwState, moveState, idleState);
		teleportState.AddLinks(meleeState, throwState, moveState, idleState);
		throwState.AddLinks(meleeState, teleportState, moveState, idleState);

		((ISpellIndex)meleeState).SpellIndex = meleeSlot;
		((ISpellIndex)teleportState).SpellIndex = teleportSlot;
		// With the default slots 0, 1 and 2, each of melee, teleport and throw has its own slot.
		throwState.SpellIndex = throwSlot;

		FaceDirection = Direction8.DownRight;
		AddStatesToDic(idleState, moveState, meleeState, teleportState, throwState, deathState);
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
			// rule1: a manual reload only when the magazine is not full, e.g. 5 of 12 reloads, 12
			// of 12 does not. rule2: an empty magazine reloads at once with autoReload, else once
			// shooting stops.
			bool rule1 = input.isReload && ActiveWeaponItem.state.ammoResidual < rangedWeapon.parameters.MagazineSize;
			bool rule2 = ActiveWeaponItem.state.ammoResidual < 1 && (rangedWeapon.parameters.autoReload || !IsShooting);
			if (rule1 || rule2)
			{
				rangedWeapon.StartReload();
			}
		}

		if (currentState != null)
			_currentStateName = currentState.GetType().UnderlyingSystemType.Name;

		// Runs after the reload check, so a reload started this frame is already under way when
		// the base update runs.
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
		// Stops a reload still in progress when the room is left; with no ranged weapon nothing
		// happens.
		rangedWeapon?.ForceStopReloading();
	}

	/// <summary>
	/// A spell began; its cooldown is the one of the spell in that slot (none for the teleport).
	/// </summary>
	public void InvokeSpellStartedEvents(int spellIndex)
	{
		// Always passes 0 as the second argument of the two-argument overload.
		InvokeSpellStartedEvents(spellIndex, 0f);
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
