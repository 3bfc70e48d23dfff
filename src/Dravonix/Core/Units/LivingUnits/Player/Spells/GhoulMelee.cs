/*
 * One state serves both the ghoul's normal melee hit and its power strike. Pressing the power
 * strike slot chooses the power strike; otherwise an attack direction chooses a normal hit. Start
 * charges the chosen weapon's energy and fixes the direction, and animation events deal the hits.
 * The state stays until the melee animation has ended once, or powStkAnimCycles times for a power
 * strike.
 */
using UnityEngine;

public class GhoulMelee : UnitState, ISpellIndex
{
	public int SpellIndex { get; set; }

	public override bool isCanTransition
	{
		get
		{
			// The slot takes priority: if both the slot and an attack direction are pressed, the
			// power strike's cost is checked.
			bool isOk = SpellIndex == player.input.spell;
			if (player.input.attack == Direction8.None && !isOk)
				return false;

			MeleeWeapon w = isOk ? player.powerStrike : player.meleeWeapon;
			if (player.playerStatsManager.energy.Value < w.parameters.energyCost)
			{
				LowEnergyMessage.Send();
				return false;
			}
			return true;
		}
	}

	private static readonly int HandAnimKey = Animator.StringToHash("Hand");
	private static readonly int BlowKey = Animator.StringToHash("Strike");
	private readonly GhoulPC player;
	private bool isMelee;
	private int handIdx = 0;
	private bool isPowerStrike;
	private MeleeWeapon meleeWeapon;
	private int animCyclesCounter;
	private Direction8 direction;
	private Vector2 vector;

	public GhoulMelee(GhoulPC player)
	{
		this.player = player;
		changerState = player;
	}

	public override void Start()
	{
		isMelee = true;
		animCyclesCounter = 0;
		isPowerStrike = (SpellIndex == player.input.spell);
		meleeWeapon = isPowerStrike ? player.powerStrike : player.meleeWeapon;

		player.playerStatsManager.AddStatValue(UnitStat.Energy, -meleeWeapon.parameters.energyCost);

		if (!isPowerStrike)
		{
			if (player.input.attack != Direction8.None)
			{
				direction = player.input.attack;
				player.lastAttackDirection = direction;
				player.FaceDirection = direction;
			}
			else
			{
				direction = player.FaceDirection;
				player.lastAttackDirection = direction;
			}
			vector = AngleHelper.Direction8ToVector(direction);
		}
		else
		{
			if (GlobalInputManager.currentInputDeviceType != InputDeviceType.XJoystick)
			{
				// Для НЕколлекции, курсором или другим
				if (player.input.attackVector.magnitude > 50)
				{
					// Курсор мыши является достаточно далеко - куда мышь, туда и прыжок
					vector = player.input.attackVector.normalized;
				}
				else
				{
					// Курсор мыши близко - прыжок в направление куда смотрит мед
					vector = AngleHelper.Direction8ToVector(player.FaceDirection);
				}
			}
			else
			{
				// Для коллекции на геймпаде - либо прыжок куда смотрит мед, либо в напрансение движения стика
				if (player.input.attackVector != Vector3.zero)
				{
					vector = player.input.attackVector.normalized;
				}
				else
				{
					vector = AngleHelper.Direction8ToVector(player.FaceDirection);
				}
			}

			// The resolved vector sets the facing and the direction later passed to
			// AttackToDirection.
			direction = AngleHelper.Vector2Direction8(vector);
			player.FaceDirection = direction;
		}

		player.FlipToFaceDirection();

		if (isPowerStrike)
		{
			// Invulnerability lasts until Finish; the push is applied only on the locally
			// controlled copy.
			player.SetInvulnerability(true);

			if (player.IsControlledLocally)
			{
				player.body.AddForce(vector * player.powStkPushPlayer);
			}
		}

		player.unitSfx.PlaySound(isPowerStrike ? player.powerStrikeSound : player.meleeSound);
	}

	public override void Finish()
	{
		isMelee = false;

		if (isPowerStrike)
		{
			player.SetInvulnerability(false);
		}
	}

	public override void Update()
	{
		// Transitions are checked only after the attack has finished.
		if (!isMelee)
			CheckChangeState();
	}

	public override void SetAnimEvent(string eventName)
	{
		if (eventName == "AttackTrigger")
		{
			meleeWeapon.AttackToDirection(direction);
			player.InvokeOnShakeOff();
			player.KillRandomParasite();
		}
		else if (eventName == "OnMeleeEnd")
		{
			ChangeHand();

			if (!isPowerStrike)
			{
				isMelee = false;
				return;
			}

			// Each OnMeleeEnd counts one cycle, so with powStkAnimCycles 3 the power strike ends
			// on the third. Each AttackTrigger event during those cycles hits again.
			animCyclesCounter++;
			if (animCyclesCounter >= player.powStkAnimCycles)
			{
				isMelee = false;
			}
		}
	}

	private void ChangeHand()
	{
		// handIdx alternates 0, 1, 0 on each finished swing.
		handIdx++;
		if (handIdx > 1)
			handIdx = 0;
	}
}
