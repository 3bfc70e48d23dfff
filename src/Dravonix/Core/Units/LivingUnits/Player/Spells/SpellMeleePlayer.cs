/*
 * Generic melee spell, gated by slot, energy and an attack-speed cooldown. It cancels any reload,
 * sets the attack direction and plays the melee animation. The hit lands on the MeleeAttack event,
 * and the state ends on OnMeleeEnd or on the track's completion.
 */
using Spine;
using UnityEngine;

public class SpellMeleePlayer : UnitState, ISpellIndex
{
	public int SpellIndex { get; set; }

	public override bool isCanTransition
	{
		get
		{
			if (SpellIndex != player.input.spell)
			{
				return false;
			}

			// The low-energy message is shown even when the cooldown would also block.
			if (player.playerStatsManager.energy.Value < player.meleeWeapon.parameters.energyCost)
			{
				LowEnergyMessage.Send();
				return false;
			}

			return Time.time >= minNextTime;
		}
	}

	private readonly UnitPlayer player;
	private bool isMelee;
	private float minNextTime;

	public SpellMeleePlayer(UnitPlayer player)
	{
		this.player = player;
		changerState = player;
	}

	public override void Start()
	{
		isMelee = true;
		// Hits are 1 / AtkSpeed seconds apart: AtkSpeed 2 allows the next hit 0.5 s after this one
		// starts.
		minNextTime = Time.time + 1f / player.meleeWeapon.parameters.AtkSpeed;

		player.playerStatsManager.AddStatValue(UnitStat.Energy, -player.meleeWeapon.parameters.energyCost);
		player.InvokeSpellStartedEvents(SpellIndex, 1f / player.meleeWeapon.parameters.AtkSpeed);

		if (player.rangedWeapon.isReloading)
		{
			player.rangedWeapon.ForceStopReloading();
		}

		if (player.input.attack != Direction8.None)
		{
			player.lastAttackDirection = player.input.attack;
			player.SetFaceDirection(player.input.attack);
		}
		else
		{
			player.lastAttackDirection = player.FaceDirection;
		}

		// в редких случаях анимация атаки не начинается, поэтому наносим урон всегда
		TrackEntry track = player.SetAnimationMainState(AnimationStateName.Melee);
		if (track != null)
		{
			track.Complete += OnComplete;
		}
		else
		{
			// Without a track, OnComplete is called directly so the melee ends in the same frame.
			Attack();
			OnComplete(null);
		}
	}

	public override void Finish()
	{
		isMelee = false;
	}

	public override void Update()
	{
		if (!isMelee)
		{
			CheckChangeState();
		}
	}

	public override void SetAnimEvent(string eventName)
	{
		if (eventName == "MeleeAttack")
		{
			Attack();
		}
		else if (eventName == "OnMeleeEnd")
		{
			isMelee = false;
		}
	}

	private void Attack()
	{
		player.meleeWeapon.AttackToDirection(player.lastAttackDirection);
		player.InvokeOnShakeOff();
		player.KillRandomParasite();
	}

	private void OnComplete(TrackEntry t)
	{
		isMelee = false;
	}
}
