/*
 * Cluster shell that lerps straight out to flyDistance, ignoring the weapon's range. On arrival it
 * runs a ShootingSequence whose OnEvaluate handler is Shoot. The sequence is created once per
 * instance and reset on reuse. Shoot takes a child bullet from the pool, places it dist away at
 * the step's angle (optionally relative to the direction to the player), and initializes it with
 * the child damage, effects and childDistance.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClusterBullet : Bullet
{
	[Header("Настройки кассетного снаряда ")]
	[Range(0f, 20f)]
	public float flyDistance;

	public ShootingSequenceData explosionSequence;

	[Header("Настройки дочерних пуль")]
	public Bullet childBullet;

	public List<Damage> childDamage = new List<Damage>();

	public List<EffectContainer> childEffects = new List<EffectContainer>();

	public float childDistance;

	private ShootingSequence seq;

	public override void Initialize(float speed, float shotRange, List<Damage> damage, List<EffectContainer> specialEffects, bool autotarget = false, int divider = 1, float ttlAfterCollision = 0f)
	{
		// flyDistance replaces shotRange, so it sets the range unless maxFlightDistance is
		// non-zero.
		base.Initialize(speed, flyDistance, damage, specialEffects, autotarget, divider, ttlAfterCollision);
		if (seq == null)
		{
			seq = new ShootingSequence(explosionSequence);
			seq.Init(0f);
			seq.OnEvaluate += Shoot;
		}
		else
		{
			seq.Reset();
		}
	}

	protected override void Update()
	{
		if (!isAlive || isInstant)
		{
			return;
		}
		currentTime += Time.deltaTime / totalTime;
		// Lerps in both raycast and physics mode.
		base.transform.position = Vector3.Lerp(startPos, trajEnd, currentTime);
		if (base.transform.position == trajEnd)
		{
			if (isRaycasting)
			{
				HitUnits();
			}
			else
			{
				ShowHitVisuals(base.transform.position);
			}
			// Fires the children before the shell returns to the pool.
			seq.UpdateSequence();
			isAlive = false;
			ZoneManager.Instance.ZoneObjectPool.ReturnObject(base.gameObject);
		}
	}

	private void Shoot(float dist, float angle, float speed)
	{
		Bullet component = ZoneManager.Instance.ZoneObjectPool.GetObject((childBullet != null) ? childBullet.gameObject : seq.Data.bullet).GetComponent<Bullet>();
		// With relativeToShootDir, a step angle of 30 means 30° past the direction toward the
		// player.
		float angle2 = (seq.Data.relativeToShootDir ? (GetAngleToPlayer(base.transform.position) + angle) : angle);
		Vector2 pos = AngleHelper.GetPos(base.transform.position, angle2, dist);
		component.FlipSprite(angle2);
		component.transform.eulerAngles = new Vector3(0f, 0f, angle2);
		component.transform.position = pos;
		component.Initialize(speed, childDistance, childDamage, childEffects);
	}

	private float GetAngleToPlayer(Vector3 point)
	{
		return AngleHelper.Vector2EulerZ(PlayerManager.instancePlayer.VisualCenter - point);
	}
}
