/*
 * Drives the medium player character: a ranged shooter with a melee spell, a summon spell that
 * raises ghost pets from dead enemies, and a timed ghost mode. Each frame, Update applies the
 * reload rules and the ghost-mode timer, runs the base update, and then records whether the player
 * was shooting. Ghost mode changes speed, hitbox, transparency, animations and facing. In
 * multiplayer only the locally controlled copy starts or stops it. A list of live pets gates the
 * summon spell through PetCount and NextPetTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MediumPC : UnitPlayer
{
	[Range(0, 3f)]
	public float ghostModeSpeedCoef;
	[Range(0, 100)]
	public int ghostSpellEnergyCost = 15;
	[Range(0, 60)]
	public float ghostModeTime = 10;
	[Range(0, 10)]
	public int petsLimit = 10;
	[Range(0, 600)]
	public int petCooldownTime = 1;
	public float petSummonEnergyCost = 20;
	public float petSummonRadius = 5;
	public MeleeGhostPet ghostPrefab;
	[Space(20)]
	public string _currentStateName;

	public override bool CanSwapWeapons
	{
		get { return (currentState == moveState || currentState == idleState) && !isDead; }
	}

	public override bool IsInvulnerable
	{
		get { return isInvulnerable || IsInGhostMode; }
	}

	public bool CanShoot
	{
		get
		{
			var res = (currentState == idleState || currentState == moveState);
			// shotInPrevFrame is set from IsShooting at the end of Update. While the shoot input
			// stays held, CanShoot is false on every frame after the first: holding through frames
			// 1 to 3 lets only frame 1 pass.
			return !shotInPrevFrame && res && !IsInGhostMode;
		}
	}

	public bool CanReload
	{
		get { return (currentState == idleState || currentState == moveState); }
	}

	private bool CanStartGhostMode
	{
		get { return (currentState == idleState || currentState == moveState); }
	}

	public bool IsInGhostMode { get; private set; }
	public int PetCount { get => pets.Count; }
	public float NextPetTime { get; set; }
	public Vector3 LastSpawnedPetPosition { get; private set; }

	private List<MeleeGhostPet> pets = new List<MeleeGhostPet>();

	private UnitState moveState;
	private UnitState meleeState;
	private UnitState summonState;
	private ISpellIndex spellMelee;
	private ISpellIndex spellSummon;
	private int spellGhostIdx;
	private bool shotInPrevFrame;
	private float nextGhostModeMinTime;
	private float savedMoveSpeedCoef;

	public const float PetDistanceToMedium = 3f;

	protected override void InitPlayer()
	{
		base.InitPlayer();
	}

	protected override void InitStates()
	{
		idleState = new IdlePlayer(this);
		moveState = new MovePlayer(this);
		meleeState = new SpellMeleePlayer(this);
		summonState = new MediumSummonGhostSpell(this, petCooldownTime);

		deathState = new DiePlayer(this);

		idleState.AddLinks(meleeState, summonState, moveState);
		moveState.AddLinks(meleeState, summonState, idleState);
		meleeState.AddLinks(meleeState, summonState, moveState, idleState);
		summonState.AddLinks(meleeState, moveState, idleState);

		spellMelee = (ISpellIndex)meleeState;
		spellSummon = (ISpellIndex)summonState;

		spellMelee.SpellIndex = 0;
		// Ghost mode is not a state; CheckGhostMode compares the spell input with this index
		// directly.
		spellGhostIdx = 1;
		spellSummon.SpellIndex = 2;

		FaceDirection = Direction8.DownRight;
		AddStatesToDic(idleState, moveState, meleeState, summonState, deathState);
		AddDodgeState(idleState, moveState);
		ChangeState(idleState);

		rangedWeapon.OnReloadStart += ReloadStart;
		rangedWeapon.OnReloadEnd += ReloadFinish;
	}

	protected override void Update()
	{
		if (CanReload && !rangedWeapon.isReloading && ActiveWeaponItem != null)
		{
			// rule1 is a manual reload while the magazine is not full. rule2 reloads an empty
			// magazine, at once with autoReload, or else only once the player stops shooting. A
			// full magazine of 6 ignores the reload key.
			bool rule1 = input.isReload && ActiveWeaponItem.state.ammoResidual < rangedWeapon.parameters.MagazineSize;
			bool rule2 = ActiveWeaponItem.state.ammoResidual < 1
				&& (rangedWeapon.parameters.autoReload || !IsShooting);
			if (rule1 || rule2)
			{
				rangedWeapon.StartReload();
			}
		}

		CheckGhostMode();

		if (currentState != null)
			_currentStateName = currentState.GetType().UnderlyingSystemType.Name;

		base.Update();
		shotInPrevFrame = IsShooting;
	}

	protected override AnimationStateName GetAnimationSettings(AnimationStateName state, out bool loop, out bool clearShoot)
	{
		// In ghost mode, idle and move animations (strafing included) are swapped for looping
		// alternate versions; all others use the base settings.
		if (IsInGhostMode)
		{
			switch (state)
			{
				case AnimationStateName.Idle:
					loop = true;
					clearShoot = false;
					return AnimationStateName.AltIdle;
				case AnimationStateName.Move:
				case AnimationStateName.MoveStrafe:
					loop = true;
					clearShoot = false;
					return AnimationStateName.AltMove;
			}
		}

		return base.GetAnimationSettings(state, out loop, out clearShoot);
	}

	protected override void SetFaceDirection(AnimationStateName state)
	{
		if (IsInGhostMode)
		{
			// In ghost mode idle keeps the current facing and plain movement faces the movement
			// direction. Strafing and every other animation fall through to the base rule.
			switch (state)
			{
				case AnimationStateName.Idle:
					break;
				case AnimationStateName.Move:
					SetFaceDirection(MoveDirection);
					break;
				default:
					base.SetFaceDirection(state);
					break;
			}
		}
		else
		{
			base.SetFaceDirection(state);
		}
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
			TryShoot(AttackType.Primary);
		}
	}

	private void ReloadStart(float time)
	{
		PlayProgressAnimation(time);
	}

	private void ReloadFinish()
	{
		StopProgressAnimation();
	}

	private void CheckGhostMode()
	{
		if (IsInGhostMode)
			input.spell = -1;

		// nextGhostModeMinTime is when the current ghost period ends. Started at 20 s with
		// ghostModeTime 10, the mode stops on the first check at or after 30 s. Outside ghost mode
		// that time has already passed, so a new start is not held back.
		bool timeOk = Time.time >= nextGhostModeMinTime;
		if (timeOk)
		{
			if (IsInGhostMode)
			{
				// Only the locally controlled copy changes the mode here; StartGhostMode and
				// StopGhostMode then send the change over the network.
				bool mpOk = !ZoneManager.IsMultiplayer || IsControlledLocally;
				if (mpOk)
				{
					StopGhostMode();
				}
			}
			else
			{
				bool cstOk = input.spell == spellGhostIdx;
				if (cstOk && CanStartGhostMode)
				{ 
					bool mpOk = !ZoneManager.IsMultiplayer || IsControlledLocally;
					if (mpOk)
						StartGhostMode();
				}
			}
		}
	}

	public void StartGhostMode()
	{
		if (playerStatsManager.energy.Value < ghostSpellEnergyCost)
		{
			GameUIMessages.TryDisplayTextInQueue(Localization.LocalizationInterfaceText.GetNotEnoughEnergy(), Color.white);
			return;
		}

		playerStatsManager.AddStatValue(UnitStat.Energy, -ghostSpellEnergyCost);
		// The current coefficient is saved for StopGhostMode to restore. The ghost value comes
		// from the base stat: base 1 with ghostModeSpeedCoef 1.5 gives 1.5.
		savedMoveSpeedCoef = playerStatsManager.GetStatMainValue(UnitStat.MovementSpeedCoefficient);
		playerStatsManager.SetStatValue(UnitStat.MovementSpeedCoefficient, baseStats.movementSpeedCoefficient * ghostModeSpeedCoef);
		IsInGhostMode = true;

		SetHitboxState(false);
		vfx.baseAlphaValue = 0.5f;
		vfx.SetColor(new Color(1f, 1f, 1f, 0.5f));

		nextGhostModeMinTime = Time.time + ghostModeTime;
		UpdateBaseLayerAnimation(false, AnimationBlendLayer.Base);

		PlayerManager.instancePlayer.isInvisible = true;

		if (ZoneManager.IsMultiplayer && IsControlledLocally)
		{
			pun2Manager.SendStartStopGhostMode(true);
		}
	}

	public void StopGhostMode()
	{
		IsInGhostMode = false;
		SetHitboxState(true);
		vfx.baseAlphaValue = 1f;
		vfx.SetColor(Color.white);
		playerStatsManager.SetStatValue(UnitStat.MovementSpeedCoefficient, savedMoveSpeedCoef);
		UpdateBaseLayerAnimation(false, AnimationBlendLayer.Base);

		PlayerManager.instancePlayer.isInvisible = false;

		if (ZoneManager.IsMultiplayer && IsControlledLocally)
		{
			pun2Manager.SendStartStopGhostMode(false);
		}
	}

	public bool TrySpawnPet()
	{
		Room room = GetComponentInParent<Room>();
		if (room == null)
			return false;

		UnitEnemy[] enemies = room.enemyList.ToArray();
		// Shuffling a copy picks a random dead, unclaimed enemy rather than always the first; null
		// entries are skipped.
		ArrayHelper.ShuffleArray(enemies);

		foreach (UnitEnemy enemy in enemies)
		{
			if (enemy == null)
				continue;

			if (enemy.isDead && IsFreeBody(enemy))
			{
				Vector3 spPos = AngleHelper.OnFloor(new Vector3(enemy.transform.position.x + 0.5f,
					enemy.transform.position.y - 0.5f, enemy.transform.position.z));

				MeleeGhostPet pet = Instantiate(ghostPrefab, spPos, Quaternion.identity, currentRoom.EnemiesContainer);
				pet.enemyBody = enemy;
				pet.Init(this);

				pets.Add(pet);
				// Dying removes the pet and starts the summon cooldown; the object is destroyed
				// only once its death has finished, through OnDieEnd.
				pet.OnDie += () =>
				{
					pets.Remove(pet);
					NextPetTime = Time.time + petCooldownTime;
				};
				pet.OnDieEnd += () => { Destroy(pet.gameObject); };

				LastSpawnedPetPosition = spPos;
				return true;
			}
		}

		// Reached when no dead enemy is free, so the summon spell charges no energy.
		GameUIMessages.TryDisplayTextInQueue(752, Color.white);
		return false;
	}

	private bool IsFreeBody(UnitEnemy enemyBody)
	{
		foreach (MeleeGhostPet pet in pets)
		{
			if (pet.enemyBody == enemyBody)
				return false;
		}
		return true;
	}

	public Vector3 GetPointNearMedium(Vector3 spawnCoord)
	{
		// Clamps the distance from the medium's center to PetDistanceToMedium. A point 5 units
		// away maps to 3 units along the same line; one 2 units away is kept.
		Vector3 v = spawnCoord - Center;
		float m = v.magnitude;
		if (m > PetDistanceToMedium)
			m = PetDistanceToMedium;
		return AngleHelper.OnFloor(Center + v.normalized * m);
	}

	public void TestSpawnPet()
	{
		// The test pet gets a random walkable point and no enemy body, so it claims no corpse.
		Vector3 pos = currentRoom.GetRandomWalkablePointFC(Center, Direction2.None, 1f);
		MeleeGhostPet pet = Instantiate(ghostPrefab, pos, Quaternion.identity, currentRoom.EnemiesContainer);
		pet.Init(this);

		pets.Add(pet);
		pet.OnDie += () =>
		{
			pets.Remove(pet);
			NextPetTime = Time.time + petCooldownTime;
		};

		pet.OnDieEnd += () => { Destroy(pet.gameObject); };
	}
}
