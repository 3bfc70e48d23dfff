/*
 * Roar spell: it charges energy, kills all parasites, keeps the player killing parasites, and
 * shows a pooled effect parented to the player. A coroutine on the player ends the roar after
 * spellTime. Finish cleans up even if the state is left another way.
 */
using System.Collections;
using UnityEngine;


public class GhoulRoar : UnitState, ISpellIndex
{
	private static readonly int RoarAnimKey = Animator.StringToHash("Roar");

	public int SpellIndex { get; set; }

	public override bool isCanTransition
	{
		get
		{
			if (isRoaring || SpellIndex != player.input.spell)
				return false;

			if (player.playerStatsManager.energy.Value < energyCost)
			{
				LowEnergyMessage.Send();
				return false;
			}
			return true;
		}
	}

	private GhoulPC player;
	private float energyCost;
	private float spellTime;
	private GameObject spellPrefab;
	private GameObject spellInstance;
	private bool isRoaring;
	private Coroutine roarTimer;

	public GhoulRoar(GhoulPC player, float cost, float time, GameObject spellPrefab)
	{
		this.player = player;
		energyCost = cost;
		spellTime = time;
		this.spellPrefab = spellPrefab;
		changerState = player;
	}

	public override void Start()
	{
		isRoaring = true;
		spellInstance = ZoneManager.Instance.ZoneObjectPool.GetObject(spellPrefab);
		Transform tm = spellInstance.transform;
		tm.position = player.Center;
		tm.parent = player.transform;

		player.playerStatsManager.AddStatValue(UnitStat.Energy, -energyCost);

		player.KillAllParasites();
		player.isKillsParasites = true;

		roarTimer = player.StartCoroutine(RoarTimer());
	}

	public override void Update()
	{
		if (!isRoaring)
			CheckChangeState();
	}

	public override void Finish()
	{
		isRoaring = false;
		// Stopping the timer keeps a leftover coroutine from clearing isRoaring during a later
		// roar. The effect then goes back to the pool and parasite killing stops.
		if (roarTimer != null)
			player.StopCoroutine(roarTimer);

		ZoneManager.Instance.ZoneObjectPool.ReturnObject(spellInstance);
		player.isKillsParasites = false;
	}

	private IEnumerator RoarTimer()
	{
		// With the default 0.5 s, the roar holds the state for at least half a second.
		yield return new WaitForSeconds(spellTime);
		isRoaring = false;
	}
}
