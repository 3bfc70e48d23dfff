/*
 * Sets up the Professor's states (idle, move, melee, throw and death, with dodge added from idle
 * and move), each spell state bound to its slot, and starts in idle. Each frame Update checks for
 * a reload, then for the summon input, then runs the base update. Summoning spawns one pet near
 * the facing direction and takes its energy. The pet's own death event clears CurrentPet and sets
 * NextPetTime, and its death-end event destroys the pet's object.
 */
using System;
using UnityEngine;

/// <summary>
/// The Professor: shoots, strikes in melee and summons an allied creature (a pet) that fights for him
/// for its time to live; a new one can be summoned when the previous one died and the cooldown passed.
/// The Detective is this class with no pet: he throws a grenade instead.
/// </summary>
public class Professor : UnitPlayer
{
	[Header("Рукопашная атака")]
	[Tooltip("Слот заклинания")]
	public int meleeSlot = 0;

	[Header("Призыв питомца")]
	[Tooltip("Слот заклинания")]
	public int summonSlot = 1;
	[Tooltip("Префаб питомца")]
	public UnitPet petPrefab;
	[Tooltip("Стоимость, единиц энергии")]
	public float petSummonEnergyCost = 25f;
	[Tooltip("Время до следующего призыва после гибели питомца, сек")]
	public float petCooldownTime = 10f;
	[Tooltip("Расстояние появления питомца от профессора, юнитов")]
	public float petSpawnDistance = 1.5f;

	[Header("Бросок гранаты")]
	[Tooltip("Слот заклинания")]
	public int throwSlot = 1;
	[Tooltip("Дальность броска, юнитов")]
	public float throwRange = 6f;
	[Tooltip("Стоимость, единиц энергии")]
	public float throwEnergyCost = 15f;
	[Tooltip("Бросаемая граната")]
	public GameObject throwPrefab;

	/// <summary>
	/// Rewritten every Update with the type name of the current state; being public and serialized,
	/// it shows in the inspector.
	/// </summary>
	[Space(15)]
	public string _currentStateName;

	/// <summary>
	/// Raised last in TrySummonPet, after the pet is initialised, the energy is taken and the death
	/// handlers are attached.
	/// </summary>
	public event Action<UnitPet> OnPetSummoned;

	public UnitPet CurrentPet { get; private set; }
	/// <summary>
	/// Starts at 0, so the first summon has no wait; it is set only in the pet's death handler.
	/// </summary>
	public float NextPetTime { get; private set; }

	private UnitState moveState;
	private UnitState meleeState;
	private ThrowState throwState;

	public override bool CanSwapWeapons
	{
		get { return (currentState == moveState || currentState == idleState) && !isDead; }
	}

	/// <summary>
	/// Reload, summon and shooting all need this: only idle or move allows them, and any other
	/// state blocks them.
	/// </summary>
	private bool CanAct => currentState == idleState || currentState == moveState;

	/// <summary>
	/// throwPrefab is copied into throwState here, so assigning throwPrefab after this call does
	/// not reach the state.
	/// </summary>
	protected override void InitStates()
	{
		idleState = new IdlePlayer(this);
		moveState = new MovePlayer(this);
		meleeState = new SpellMeleePlayer(this);
		throwState = new ThrowState(this, throwRange, throwEnergyCost);
		throwState.throwPrefab = throwPrefab;
		deathState = new DiePlayer(this);

		// melee is the only state linked to itself; throw has no link to itself.
		idleState.AddLinks(meleeState, throwState, moveState);
		moveState.AddLinks(meleeState, throwState, idleState);
		meleeState.AddLinks(meleeState, throwState, moveState, idleState);
		throwState.AddLinks(meleeState, moveState, idleState);

		((ISpellIndex)meleeState).SpellIndex = meleeSlot;
		// summonSlot is given to no state, since summoning is started from Update instead.
		throwState.SpellIndex = throwSlot;

		FaceDirection = Direction8.DownRight;
		AddStatesToDic(idleState, moveState, meleeState, throwState, deathState);
		AddDodgeState(idleState, moveState);
		ChangeState(idleState);

		// The reload start and end events drive the progress animation through ReloadStart and
		// ReloadFinish.
		if (rangedWeapon != null)
		{
			rangedWeapon.OnReloadStart += ReloadStart;
			rangedWeapon.OnReloadEnd += ReloadFinish;
		}
	}

	protected override void Update()
	{
		if (CanAct && rangedWeapon != null && !rangedWeapon.isReloading && ActiveWeaponItem != null)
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

		// Tried every frame while the spell input is the summon slot; the checks in TrySummonPet
		// stop repeat summons while a pet lives or the cooldown runs.
		if (!isFrozen && CanAct && input.spell == summonSlot && IsControlledLocally)
		{
			TrySummonPet();
		}

		if (currentState != null)
			_currentStateName = currentState.GetType().UnderlyingSystemType.Name;

		base.Update();
	}

	protected override void CheckShooting()
	{
		if (IsShooting && CanAct)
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

	/// <summary>
	/// Summons the pet beside the Professor (one at a time, energy and cooldown permitting).
	/// </summary>
	public bool TrySummonPet()
	{
		// CurrentPet keeps one pet at a time; NextPetTime keeps the next one back until the
		// cooldown after the last death.
		if (petPrefab == null || CurrentPet != null || Time.time < NextPetTime)
		{
			return false;
		}

		// Energy is checked before anything is spawned, so a refused summon costs nothing.
		if (playerStatsManager.energy.Value < petSummonEnergyCost)
		{
			LowEnergyMessage.Send();
			return false;
		}

		// The offset is petSpawnDistance in the facing direction (DownRight when there is none),
		// rotated by Rotate60x and put on the floor; inside a room, GetRandomWalkablePointFC then
		// gives the final spot.
		Vector2 offset = AngleHelper.Direction8ToVector(FaceDirection == Direction8.None ? Direction8.DownRight : FaceDirection) * petSpawnDistance;
		Vector3 position = AngleHelper.OnFloor(Center + AngleHelper.Rotate60x(offset));
		if (currentRoom != null)
		{
			position = currentRoom.GetRandomWalkablePointFC(position, Direction2.None, 0f, petSpawnDistance);
		}

		Transform parent = currentRoom != null ? currentRoom.EnemiesContainer : null;
		UnitPet pet = Instantiate(petPrefab, position, Quaternion.identity, parent);
		pet.Init(this);
		playerStatsManager.AddStatValue(UnitStat.Energy, -petSummonEnergyCost);

		CurrentPet = pet;
		// The handler checks the pet before clearing CurrentPet, so it never clears a newer one.
		// The cooldown runs from the death, not the summon: a death at time 30 with a cooldown of
		// 10 allows a summon from 40.
		pet.OnDie += () =>
		{
			if (CurrentPet == pet)
			{
				CurrentPet = null;
			}
			NextPetTime = Time.time + petCooldownTime;
		};
		// The object is destroyed at OnDieEnd, not at OnDie.
		pet.OnDieEnd += () => { Destroy(pet.gameObject); };

		InvokeSpellStartedEvents(summonSlot, petCooldownTime);
		OnPetSummoned?.Invoke(pet);
		return true;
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
