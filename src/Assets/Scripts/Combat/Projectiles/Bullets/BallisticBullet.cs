/*
 * Lobbed shell driven by physics: Initialize resets the pooled state, stores damage and effects,
 * starts a fuse from ttl and gives the rigidbody one velocity change tilted upward against
 * gravity. From then on the physics engine moves it. Update detonates it when the fuse runs out,
 * and OnCollision detonates it early only when it touches an enemy unit. Explode shakes the camera
 * and plays the blast visuals and sound, then damages each unit inside explosionRadius, scaling
 * player damage by distance. After that the object goes back to the pool.
 */
using UnityEngine;

public class BallisticBullet : Bullet
{
	public float ttl;

	public float angle;

	public float power;

	public float explosionRadius;

	public Rigidbody rb;

	public GameObject explosionSoot;

	public GameObject explosionPrefab;

	public UnitSFX fxEmitter;

	public AudioClip[] explosionSound;

	[MinMaxRange(0f, 1000f)]
	public RangedFloat startRotation;

	/// <summary>
	/// Absolute Time.time at which Update detonates the shell. For example, ttl 3 at time 10 gives
	/// 13.
	/// </summary>
	protected float endTime;

	/// <summary>
	/// Counts physics contacts. The second contact stops the spin.
	/// </summary>
	private int collisionCount;

	public override void Initialize(float speed, float shotRange, System.Collections.Generic.List<Damage> damage, System.Collections.Generic.List<EffectContainer> specialEffects, bool autoTarget = false, int divider = 1, float ttlAfterCollision = 0f)
	{
		// Runs first because SetDefaults zeroes the rigidbody velocities, so the launch force is
		// not added to speed left over from a previous pooled flight.
		SetDefaults();
		// A null list keeps whatever damage the instance already holds.
		if (damage != null)
		{
			allDamage = damage;
		}
		if (specialEffects != null)
		{
			this.specialEffects = specialEffects;
		}
		if (spriteFaceToCamera && spriteTransform != null)
		{
			spriteTransform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}
		this.speed = speed;
		this.divider = divider;
		this.ttlAfterCollision = ttlAfterCollision;
		// False so that the base OnTriggerEnter still forwards trigger contacts to OnCollision.
		isRaycasting = false;
		endTime = Time.time + ttl;
		// No raycast, stop time or end point is set here, unlike the base class. Flight length
		// depends only on physics and the fuse.
		LaunchBallistic();
	}

	protected virtual void LaunchBallistic()
	{
		Vector3 vector = PlayerManager.instancePlayer.input.attackVector.normalized;
		Vector3 normalized = Physics.gravity;
		// Adds the up direction, scaled by tan(angle), to the aim direction. With aim (1,0,0),
		// gravity (0,-9.81,0) and angle 45, tan is 1, so the sum (1,1,0) normalizes to about
		// (0.707,0.707,0), a 45° lob.
		normalized = vector + -normalized.normalized * Mathf.Tan(angle * Mathf.Deg2Rad);
		Vector3 vector2 = normalized.normalized;
		Debug.DrawLine(base.transform.position, base.transform.position + vector2, Color.red, 30f);
		// VelocityChange ignores mass, so power acts directly as the launch speed in units per
		// second.
		rb.AddForce(vector2 * power, ForceMode.VelocityChange);
		RandomHelper.Coin();
	}

	protected override void Update()
	{
		if (isAlive && !isInstant && Time.time > endTime)
		{
			// Explode reads the current position, so it must run before the object is returned to
			// the pool.
			Explode();
			isAlive = false;
			OnEndActions();
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		collisionCount++;
		// Only the exact second contact clears the angular velocity. Later bounces leave spin
		// alone.
		if (collisionCount == 2)
		{
			rb.angularVelocity = Vector3.zero;
		}
	}

	protected override void OnCollision(GameObject target)
	{
		// Walls and non-enemy units do not detonate the shell, so it keeps bouncing until the fuse
		// ends.
		if (target.GetComponent<UnitEnemy>() != null)
		{
			Explode();
			isAlive = false;
			OnEndActions();
		}
	}

	protected virtual void Explode()
	{
		CameraManager.Instance.Shake(1f, 0.2f);
		if (fxEmitter != null)
		{
			fxEmitter.PlaySound(explosionSound);
		}
		if (explosionPrefab != null)
		{
			GameObject @object = ZoneManager.Instance.ZoneObjectPool.GetObject(explosionPrefab);
			@object.transform.position = base.transform.position;
		}
		if (explosionSoot != null)
		{
			Object.Instantiate(explosionSoot, PixelHelper.SnapToPixel(base.transform.position), Quaternion.identity).transform.parent = ZoneManager.Instance.actualLocation.StainsContainer;
		}
		Collider[] array = Physics.OverlapSphere(base.transform.position, explosionRadius, all);
		// Holds instance IDs of objects already handled, so an object with several colliders
		// inside the sphere is damaged once. num is the index of the last stored ID.
		int[] array2 = new int[array.Length];
		int num = -1;
		Collider[] array3 = array;
		foreach (Collider collider in array3)
		{
			// Skips the shell's own collider.
			if (!(collider.gameObject == base.gameObject))
			{
				int item = collider.gameObject.GetInstanceID();
				if (ArrayHelper.Contains(array2, item, num))
				{
					continue;
				}
				array2[++num] = item;
				Unit component = collider.gameObject.GetComponent<Unit>();
				if (!(component != null))
				{
					continue;
				}
				foreach (Damage allDamage in this.allDamage)
				{
					// Players get a cloned damage, so the shared list is not changed, scaled by 1
					// - distance/radius. With radius 4 and the player centre 1 away, the factor is
					// 0.75. At or beyond 4 the factor is 0, which the floor raises to 1.
					if (component.type == UnitType.Player)
					{
						UnitPlayer unitPlayer = component as UnitPlayer;
						if (!(unitPlayer == null))
						{
							Damage damage = allDamage.Clone();
							float num2 = 1f - Vector3.Distance(base.transform.position, unitPlayer.Center) / explosionRadius;
							num2 = Mathf.Clamp(num2, 0f, 1f);
							damage.value *= num2;
							if (damage.value < 1f)
							{
								damage.value = 1f;
							}
							component.SetDamage(damage, base.transform.position);
						}
					}
					else
					{
						// Other units take full, unscaled damage, reported at their own position.
						component.SetDamage(allDamage, component.transform.position);
					}
				}
				foreach (EffectContainer specialEffect in specialEffects)
				{
					// Every special effect goes to every unit found, with no divider passed.
					component.SetEffect(specialEffect.effectFactory.GetEffect(), base.transform.position);
				}
			}
		}
	}
}
