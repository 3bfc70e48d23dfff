/*
 * Base projectile with two flight modes chosen by speed. Above MaxSpeedThreshold it raycasts: the
 * first hit along transform.right is found at launch, the trigger is disabled, and Update lerps
 * the transform there and hits the stored target. Otherwise the rigidbody gets a velocity change,
 * and hits arrive through OnTriggerEnter. Optional auto-targeting bends that velocity toward the
 * nearest enemy every 0.1 s. A hit goes through OnCollision to Hit, which applies damage and
 * effects by unit type. ShowHitVisuals and OnEndActions then return the object to the zone pool,
 * and Clear/SetDefaults prepare it for reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
public class Bullet : MonoBehaviour
{
	public bool rotateImpact = true;

	public bool verticalImpact = true;

	[Tooltip("Как переворачивать спрайт в левой части круга")]
	[SerializeField]
	protected SpriteFlip flipAxis = SpriteFlip.YOnly;

	[Tooltip("Анимация попадания")]
	public GameObject impactAnimation;

	public bool forceAutoTarget;

	public bool spriteFaceToCamera;

	public Transform spriteTransform;

	[Tooltip("Максимальное расстояние полета, юнитов. Если 0, то берется из свойств Ranged Weapon")]
	public float maxFlightDistance;

	[Tooltip("Маска врага")]
	[SerializeField]
	protected LayerMask enemy;

	[Tooltip("Маска всех предметов, в которые может попадать")]
	[SerializeField]
	protected LayerMask all;

	/// <summary>
	/// Size of the non-alloc overlap buffers. Colliders beyond 16 are not seen.
	/// </summary>
	private const int MaxHitUnits = 16;

	private const int MaxRaycastHits = 32;

	protected const float MinDistanceThreshold = 0.05f;

	/// <summary>
	/// Speeds above this use raycast mode. For example, 60 raycasts and 50 uses physics.
	/// </summary>
	protected const float MaxSpeedThreshold = 50f;

	protected const float AutoTargetTrajectorySmoothness = 4f;

	protected Collider[] closeColliders = new Collider[MaxHitUnits];

	protected Collider[] unitColliders = new Collider[MaxHitUnits];

	protected RaycastHit[] raycastHits = new RaycastHit[MaxRaycastHits];

	/// <summary>
	/// Reused list in which raycast hits are sorted by distance.
	/// </summary>
	protected List<RaycastHit> sortedHits = new List<RaycastHit>();

	protected List<Damage> allDamage;

	protected List<EffectContainer> specialEffects = new List<EffectContainer>();

	protected Collider trigger;

	protected SpriteRenderer bulletSprite;

	protected GameObject targetUnit;

	protected Vector3 startPos;

	/// <summary>
	/// Point where the flight ends. Update finishes when the position equals it.
	/// </summary>
	protected Vector3 trajEnd;

	protected Vector3[] autoTargetTraj;

	protected bool isRaycasting;

	protected bool isAutoTarget;

	protected bool isAlive;

	protected bool isInstant;

	protected int currentAutoTrajSection;

	protected int divider;

	protected float totalDistance;

	protected float totalTime;

	protected float stopTime;

	protected float flightDistance;

	protected float ttlAfterCollision;

	protected float speed = 1f;

	/// <summary>
	/// Normalized flight progress, where 1 means totalTime has elapsed.
	/// </summary>
	protected float currentTime;

	protected float[] sectionTimes;

	private const float updateAutoTrajInterval = 0.1f;

	private float nextAutoTrajUpdateTime;

	/// <summary>
	/// Last velocity change applied. Auto-targeting keeps its magnitude as the flight speed.
	/// </summary>
	private Vector3 lastForceVector;

	[HideInInspector]
	public UnitPlayer shooter;

	public TrailRenderer[] TrailRenderers { get; private set; }

	public LineRenderer[] LineRenderers { get; private set; }

	public virtual void Initialize(float speed, float shotRange, List<Damage> damage, List<EffectContainer> specialEffects, bool autoTarget = false, int divider = 1, float ttlAfterCollision = 0f)
	{
		if (damage != null)
		{
			allDamage = damage;
		}
		this.speed = speed;
		this.specialEffects = specialEffects;
		this.divider = divider;
		this.ttlAfterCollision = ttlAfterCollision;
		if (spriteFaceToCamera && spriteTransform != null)
		{
			spriteTransform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}
		// Zero means the weapon's shotRange is used.
		if (maxFlightDistance == 0f)
		{
			flightDistance = shotRange;
		}
		else
		{
			flightDistance = maxFlightDistance;
		}
		startPos = base.transform.position;
		isRaycasting = speed > MaxSpeedThreshold;
		// In raycast mode the trigger is off, so OnTriggerEnter cannot fire and all hits come from
		// the launch raycast.
		trigger.enabled = !isRaycasting;
		isAutoTarget = autoTarget || forceAutoTarget;
		if (isRaycasting)
		{
			// A raycast bullet spawned inside something hits at once instead of travelling.
			if (CheckIsStartedInObject(out var unit))
			{
				if (unit != null)
				{
					targetUnit = unit.gameObject;
					HitUnits();
				}
				else
				{
					ShowHitVisuals(base.transform.position);
				}
				isAlive = false;
				OnEndActions();
				return;
			}
			trajEnd = RaycastTrajectoryEndAndTarget(out targetUnit);
		}
		else
		{
			// In physics mode the raycast only picks targetUnit, which OnTriggerEnter uses to
			// filter AdditionalDamageCollider hits. The end point is always full range.
			RaycastTrajectoryEndAndTarget(out targetUnit);
			trajEnd = GetFurthestTrajectoryPoint();
			ModifyStartAngle();
			Vector3 vector = base.transform.right * this.speed;
			trigger.attachedRigidbody.AddForce(vector, ForceMode.VelocityChange);
			lastForceVector = vector;
		}
		// A trajEnd 10 units away at speed 20 gives totalTime 0.5 s, and stopTime is now + 0.5.
		totalDistance = (trajEnd - startPos).magnitude;
		totalTime = totalDistance / speed;
		stopTime = Time.time + totalTime;
	}

	private void Awake()
	{
		// The sprite may sit on this object or on a child.
		bulletSprite = GetComponent<SpriteRenderer>();
		if (bulletSprite == null)
		{
			bulletSprite = GetComponentInChildren<SpriteRenderer>();
		}
		trigger = GetComponent<Collider>();
		TrailRenderers = GetComponentsInChildren<TrailRenderer>();
		LineRenderers = GetComponentsInChildren<LineRenderer>();
	}

	protected virtual void Update()
	{
		if (!isAlive || isInstant)
		{
			return;
		}
		// With totalTime 0.5 and a 0.1 s frame, progress grows by 0.2 per frame.
		currentTime += Time.deltaTime / totalTime;
		if (isAutoTarget)
		{
			if (Time.time >= nextAutoTrajUpdateTime)
			{
				Unit autoTargetedUnit = GetAutoTargetedUnit();
				if (autoTargetedUnit != null)
				{
					// Replaces the velocity with the old velocity plus the offset to the target,
					// normalized and rescaled to the old speed, so the path bends toward the
					// target instead of snapping. For example, (10,0,0) and offset (0,10,0) give
					// about (7.07,7.07,0).
					trigger.attachedRigidbody.velocity = Vector3.zero;
					Vector3 normalized = (lastForceVector + (AngleHelper.OnShootingPlane(autoTargetedUnit.transform.position) - base.transform.position)).normalized;
					normalized *= lastForceVector.magnitude;
					trigger.attachedRigidbody.AddForce(normalized, ForceMode.VelocityChange);
					lastForceVector = normalized;
					// The interval restarts only when a target was found. Otherwise the search
					// repeats next frame.
					nextAutoTrajUpdateTime = Time.time + updateAutoTrajInterval;
				}
			}
		}
		else if (isRaycasting)
		{
			// Vector3.Lerp clamps t to 1, so the position lands exactly on trajEnd.
			base.transform.position = Vector3.Lerp(startPos, trajEnd, currentTime);
		}
		// Raycast flights reach trajEnd exactly. Physics and auto-target flights end through
		// stopTime.
		if (base.transform.position == trajEnd || Time.time >= stopTime)
		{
			if (isRaycasting)
			{
				// A raycast bullet applies its stored hit here. A physics bullet that gets this
				// far hit nothing, so it only shows impact visuals.
				HitUnits();
			}
			else
			{
				ShowHitVisuals(base.transform.position);
			}
			isAlive = false;
			OnEndActions();
		}
	}

	protected virtual void OnTriggerEnter(Collider col)
	{
		if (!col.enabled)
		{
			return;
		}
		if (shooter != null && shooter.IsColliderOwner(col))
		{
			return;
		}
		GameObject gameObject = col.gameObject;
		if (isRaycasting || !isAlive || isInstant || gameObject == null)
		{
			return;
		}
		int layer = gameObject.layer;
		// Setting the layer bit leaves the mask unchanged only if the bit was already set. With
		// all = 0b1010, layer 1 passes and layer 2 is ignored.
		if (all != (all | (1 << layer)))
		{
			return;
		}
		// An AdditionalDamageCollider redirects the hit to its unit. It is ignored when it has no
		// unit or the unit is the shooter. Unless alwaysHit is set, it counts only for the target
		// chosen by the launch raycast.
		AdditionalDamageCollider component = gameObject.GetComponent<AdditionalDamageCollider>();
		if (component != null)
		{
			if (component.unit == null || component.unit == shooter)
			{
				return;
			}
			gameObject = component.unit.gameObject;
			if (!component.alwaysHit && gameObject != targetUnit)
			{
				return;
			}
		}
		if (ttlAfterCollision > 0f)
		{
			// The coroutine marks the bullet dead at once, so no further triggers or Update
			// endings happen, and calls OnCollision after the delay.
			StartCoroutine(CollisionTtlTimer(gameObject));
		}
		else
		{
			OnCollision(gameObject);
		}
	}

	public void FlipSprite(float a)
	{
		if (!(bulletSprite == null) && flipAxis != SpriteFlip.No)
		{
			// Flips only when the angle points left. For example, 180° with YOnly sets flipY.
			bool flag = AngleHelper.Angle2Direction2(AngleHelper.FixAngle(a)) == Direction2.Left;
			bulletSprite.flipY = flag && flipAxis == SpriteFlip.YOnly;
			bulletSprite.flipX = flag && flipAxis == SpriteFlip.XOnly;
		}
	}

	/// <summary>
	/// Wipes trail and line renderers so a reused pooled bullet draws no streak from its previous
	/// position, then resets state.
	/// </summary>
	public void Clear()
	{
		TrailRenderer[] trailRenderers = TrailRenderers;
		foreach (TrailRenderer trailRenderer in trailRenderers)
		{
			trailRenderer.Clear();
		}
		LineRenderer[] lineRenderers = LineRenderers;
		foreach (LineRenderer lineRenderer in lineRenderers)
		{
			lineRenderer.positionCount = 0;
		}
		SetDefaults();
	}

	/// <summary>
	/// Resets per-flight state and zeroes rigidbody velocities so a pooled bullet starts at rest.
	/// </summary>
	protected virtual void SetDefaults()
	{
		currentTime = 0f;
		isAlive = true;
		isRaycasting = false;
		targetUnit = null;
		shooter = null;
		if (trigger != null)
		{
			trigger.enabled = true;
		}
		currentAutoTrajSection = 0;
		sortedHits.Clear();
		trigger.attachedRigidbody.velocity = Vector3.zero;
		trigger.attachedRigidbody.angularVelocity = Vector3.zero;
	}

	protected virtual void OnEndActions()
	{
		ZoneManager.Instance.ZoneObjectPool.ReturnObject(base.gameObject);
	}

	protected virtual Vector3 GetFurthestTrajectoryPoint()
	{
		return startPos + base.transform.right.normalized * flightDistance;
	}

	/// <summary>
	/// Casts along transform.right for flightDistance against the all mask. Hits are sorted by
	/// distance, since the non-alloc order is not guaranteed. The nearest usable hit becomes the
	/// target, skipping AdditionalDamageColliders that are not under the mouse. Without a target
	/// the full-range point is returned.
	/// </summary>
	protected virtual Vector3 RaycastTrajectoryEndAndTarget(out GameObject targetUnit)
	{
		targetUnit = null;
		RaycastHit result = new RaycastHit
		{
			distance = float.PositiveInfinity
		};
		int num = Physics.RaycastNonAlloc(base.transform.position, base.transform.right, raycastHits, flightDistance, all);
		if (num > 0)
		{
			for (int i = 0; i < num; i++)
			{
				if (!(raycastHits[i].collider == null) && !(raycastHits[i].collider.gameObject == null))
				{
					sortedHits.Add(raycastHits[i]);
				}
			}
			sortedHits.Sort((RaycastHit x, RaycastHit y) => x.distance.CompareTo(y.distance));
			for (int j = 0; j < sortedHits.Count; j++)
			{
				RaycastHit raycastHit = sortedHits[j];
				result = raycastHit;
				AdditionalDamageCollider component = raycastHit.collider.GetComponent<AdditionalDamageCollider>();
				if (component != null)
				{
					if (!component.IsMouseOver)
					{
						continue;
					}
					targetUnit = component.unit.gameObject;
				}
				else
				{
					targetUnit = raycastHit.collider.gameObject;
				}
				break;
			}
		}
		if (targetUnit != null)
		{
			return result.point;
		}
		return GetFurthestTrajectoryPoint();
	}

	private IEnumerator CollisionTtlTimer(GameObject unit)
	{
		isAlive = false;
		yield return new WaitForSeconds(ttlAfterCollision);
		OnCollision(unit);
	}

	protected virtual void OnCollision(GameObject target)
	{
		Unit component = target.GetComponent<Unit>();
		// An invulnerable unit does nothing to the bullet, which stays alive and keeps flying.
		if (!(component != null) || !component.IsInvulnerable)
		{
			isAlive = false;
			Vector3 position = base.transform.position;
			if (component != null)
			{
				Hit(component, position);
			}
			ShowHitVisuals(position);
			OnEndActions();
		}
	}

	/// <summary>
	/// An enemy must cast to UnitEnemy. Players get player handling only in multiplayer, where the
	/// shooter is excluded. In single player they fall to the generic SetDamage branch.
	/// </summary>
	protected virtual void Hit(Unit currentTarget, Vector3 hitPoint)
	{
		if (currentTarget == null)
		{
			return;
		}
		UnitEnemy unitEnemy = null;
		if (currentTarget.type == UnitType.Enemy)
		{
			unitEnemy = currentTarget as UnitEnemy;
			if (unitEnemy == null)
			{
				return;
			}
		}
		UnitPlayer unitPlayer = null;
		if (currentTarget.type == UnitType.Player && ZoneManager.IsMultiplayer)
		{
			unitPlayer = currentTarget as UnitPlayer;
			if (unitPlayer == null || unitPlayer == shooter)
			{
				return;
			}
		}
		if (allDamage != null && allDamage.Count > 0)
		{
			foreach (Damage allDamage in this.allDamage)
			{
				if (unitPlayer != null)
				{
					unitPlayer.SetDamage(allDamage, hitPoint);
				}
				else if (unitEnemy != null)
				{
					// Damage applies for AnyRace, or when the damage's race flags already contain
					// the enemy's race. Race A|B hits an A enemy but not a C enemy.
					if (allDamage.race == EnemyRace.AnyRace || allDamage.race == (allDamage.race | unitEnemy.monsterRace))
					{
						unitEnemy.SetDamage(allDamage, hitPoint);
					}
				}
				else
				{
					currentTarget.SetDamage(allDamage, hitPoint);
				}
			}
		}
		if (specialEffects.Count <= 0)
		{
			return;
		}
		foreach (EffectContainer specialEffect in specialEffects)
		{
			ISpecialEffect effect = specialEffect.effectFactory.GetEffect(divider);
			if (specialEffect.effectFactory.effectType == SpecialEffectType.Push && effect is Push push)
			{
				push.vector = base.transform.right;
				push.useVector = true;
				// Push weakens with distance from the launch point. A hit 3 units out with range
				// 12 gives distanceCoef 0.75.
				push.distanceCoef = 1f - Mathf.Clamp01(Vector3.Distance(hitPoint, startPos) / flightDistance);
				currentTarget.SetEffect(push, hitPoint);
			}
			else
			{
				currentTarget.SetEffect(effect, hitPoint);
			}
		}
	}

	protected virtual void HitUnits()
	{
		// Makes the hit happen at most once per life.
		if (!isAlive)
		{
			return;
		}
		ShowHitVisuals(base.transform.position);
		if (!(targetUnit == null))
		{
			Unit component = targetUnit.GetComponent<Unit>();
			if (!(component == null))
			{
				Hit(component, base.transform.position);
			}
		}
	}

	protected virtual void ModifyStartAngle()
	{
	}

	protected virtual void OnMoveEffect()
	{
	}

	protected virtual void ShowHitVisuals(Vector3 hitPoint, bool isTrueHit = false)
	{
		if (!(impactAnimation == null))
		{
			GameObject gameObject = ZoneManager.Instance.ZoneObjectPool.GetObject(impactAnimation).gameObject;
			if (!(gameObject == null))
			{
				Vector3 position = new Vector3(hitPoint.x, hitPoint.y - 0.05f, hitPoint.z - 0.05f);
				// Matches the bullet's z rotation when rotateImpact is set. Otherwise the impact
				// is upright.
				Quaternion rotation = Quaternion.Euler(new Vector3(0f, 0f, rotateImpact ? base.transform.eulerAngles.z : 0f));
				gameObject.transform.SetPositionAndRotation(position, rotation);
			}
		}
	}

	protected virtual Unit GetAutoTargetedUnit()
	{
		// Searches around the launch point, not the current position, and picks the collider with
		// a Unit nearest to startPos.
		int num = Physics.OverlapSphereNonAlloc(startPos, flightDistance, unitColliders, enemy);
		if (num == 0)
		{
			return null;
		}
		Collider collider = null;
		float num2 = float.PositiveInfinity;
		for (int i = 0; i < num; i++)
		{
			Collider collider2 = unitColliders[i];
			float num3 = Vector3.Distance(startPos, collider2.transform.position);
			if (!(collider2.GetComponent<Unit>() == null) && num3 < num2)
			{
				num2 = num3;
				collider = collider2;
			}
		}
		return collider?.GetComponent<Unit>();
	}

	/// <summary>
	/// The result rests on the first buffered collider with a game object. A Unit, or an
	/// AdditionalDamageCollider that is alwaysHit or under the mouse, gives true with that unit.
	/// Any other plain collider, such as a wall, gives true with unit null. A non-qualifying
	/// AdditionalDamageCollider makes the whole call false.
	/// </summary>
	protected bool CheckIsStartedInObject(out Unit unit)
	{
		unit = null;
		int num = Physics.OverlapSphereNonAlloc(base.transform.position, MinDistanceThreshold, closeColliders, all);
		bool result = false;
		if (num > 0)
		{
			result = true;
			for (int i = 0; i < num; i++)
			{
				Collider collider = closeColliders[i];
				if (!(collider.gameObject == null))
				{
					unit = collider.GetComponent<Unit>();
					if (unit == null)
					{
						AdditionalDamageCollider component = collider.GetComponent<AdditionalDamageCollider>();
						if (component != null)
						{
							if (component.alwaysHit || component.IsMouseOver)
							{
								unit = component.unit;
							}
							else
							{
								result = false;
							}
						}
					}
					if (result)
					{
						break;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Moves every renderer onto the "Player" sorting layer one order below the player, so the
	/// bullet draws just behind them. A player at order 5 puts the bullet at 4.
	/// </summary>
	public void SetSortingForPlayer(UnitPlayer player)
	{
		void SetSorting(Renderer r)
		{
			r.sortingLayerName = "Player";
			r.sortingOrder = player.Renderer.sortingOrder - 1;
		}
		if (bulletSprite != null)
		{
			SetSorting(bulletSprite);
		}
		TrailRenderer[] trailRenderers = TrailRenderers;
		foreach (TrailRenderer r in trailRenderers)
		{
			SetSorting(r);
		}
		LineRenderer[] lineRenderers = LineRenderers;
		for (int i = 0; i < lineRenderers.Length; i++)
		{
			SetSorting(lineRenderers[i]);
		}
	}
}
