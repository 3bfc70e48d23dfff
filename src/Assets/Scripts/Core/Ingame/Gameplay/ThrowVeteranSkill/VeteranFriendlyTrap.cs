/*
 * Thrown friendly trap with a pooled lifecycle. Throw resets it and launches its rigidbody;
 * touching the floor layer makes it a kinematic trigger with an ttlEmpty lifetime; the first enemy
 * unit to enter is caught, pinned each frame to the trap and given its effects, and the lifetime
 * restarts as ttlActive. When dieTime passes, the Die trigger plays, and OnDieEnd returns the
 * object to the zone pool. The throwing, busy and dead flags decide which callbacks act.
 */
using UnityEngine;
using System.Collections.Generic;

public class VeteranFriendlyTrap : MonoBehaviour, IThrowable
{
    public SpriteRenderer spriteRenderer;
    public Animator anim;
    public List<EffectContainer> effects = new List<EffectContainer>();
    public AnimationCurve distanceToForceFactor;
    public Vector2 offset = new Vector2(0, 1);
    public Collider baseCollider;
    public Rigidbody body;
    public LayerMask enemyMask;
    public float ttlEmpty;
    public float ttlActive;

    /// <summary>
    /// dieTime is infinity after Reset, so the trap cannot expire before it lands.
    /// </summary>
    bool throwing;
    bool busy;
    bool dead;
    float dieTime;
    Unit targetUnit;

    /// <summary>
    /// Extra upward tilt in degrees added to the throw direction.
    /// </summary>
    const float angle = 22;

    public void Throw(Vector3 throwDir, float throwRange)
    {
        Reset();
        body.velocity = Vector3.zero;

        throwing = true;

        // Искусственно доавляем угол "вверх" для более красивого "броска"
        Vector3 origDir = throwDir;
        Vector3 a = Physics.gravity;
        // Adds the opposite of gravity scaled by tan 22°, about 0.404; with gravity straight down,
        // direction (1,0,0) becomes (1,0.404,0), about 22° up after normalizing.
        var gravDir = (origDir + -a.normalized * Mathf.Tan(angle * Mathf.Deg2Rad));
        var newDir = gravDir.normalized;;

        transform.position += newDir * 0.5f;

        Debug.DrawLine(transform.position, transform.position + newDir, Color.yellow, 20);

        float unitsRange = throwRange;
        // Impulse size is range times the curve value at that range; for example, range 4 with a
        // curve value of 2.5 gives 10.
        float force = distanceToForceFactor.Evaluate(throwRange);

        body.AddForce(newDir * unitsRange * force, ForceMode.Impulse);;
    }


    void Update()
    {
        // Until death, expiry is checked every frame and a caught unit is moved back to the trap
        // every frame.
        if (!dead)
        {
            if (Time.time >= dieTime)
            {
                Die();
            }

            if (busy)
            {
                if (targetUnit != null)
                {
                    TeleportToCenter(targetUnit);
                }
            }

        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only a flying trap lands, and only on an object in the FloorCollider layer.
        if (throwing)
        {
            int layerFloor = LayerMask.NameToLayer("FloorCollider");
            if (collision.gameObject.layer == layerFloor)
            {
                Activate();
            }
        }
    }


    void OnTriggerEnter(Collider col)
    {
        // Catches at most one unit, only after landing and before death.
        if (busy || throwing || dead)
        {
            return;
        }

        if (!CheckUnit(col, out Unit unit))
        {
            return;
        }

        OnUnitCaught(unit);
    }

    bool CheckUnit(Collider c, out Unit unit)
    {
        unit = null;
        if (!c.enabled || !c.gameObject.activeSelf)
        {
            return false;
        }

        int layer = c.gameObject.layer;
        // OR-ing the layer's bit leaves the mask unchanged only when that bit is already set, so
        // other layers are rejected.
        if (enemyMask != (enemyMask | (1 << layer)))
        {
            return false;
        }

        // Falls back to the unit referenced by an AdditionalDamageCollider.
        if (!c.TryGetComponent(out unit))
        {
            if (c.TryGetComponent(out AdditionalDamageCollider additional))
            {
                unit = additional.unit;
            }
        }

        return unit != null;
    }

    void OnUnitCaught(Unit unit)
    {
        
        busy = true;
        SetBodyCollider(false);
        targetUnit = unit;
        // The lifetime restarts from the moment of the catch.
        dieTime = Time.time + ttlActive;

        anim.SetBool("Start", false);
        anim.SetBool("Active", true);

   
        TeleportToCenter(unit);

        if (effects.Count > 0)
        {
            foreach (EffectContainer container in effects)
            {
                var effect = container.effectFactory.GetEffect(1);
                unit.SetEffect(effect, transform.position);
            }
        }
    }

    void TeleportToCenter(Unit unit)
    {
        // The cast to Vector2 drops z before offset is added; with the default offset (0,1) the
        // unit is placed one unit above the trap, passed through AngleHelper.OnFloor.
        var unitPos = (Vector2)transform.position + offset;
        unit.transform.position = AngleHelper.OnFloor(unitPos);
    }


    void Activate()
    {
        throwing = false;

        anim.SetBool("Start", true);

        // The landed trap stops its physics, and its collider becomes a trigger so that
        // OnTriggerEnter can catch units.
        SetBodyCollider(false);

        dieTime = Time.time + ttlEmpty;
    }

    void SetBodyCollider(bool active)
    {
        body.useGravity = active;
        body.isKinematic = !active;
        baseCollider.isTrigger = !active;
    }

    void Die()
    {
        dead = true;
        anim.SetBool("Active", false);
        anim.SetBool("Start", false);
        anim.SetTrigger("Die");
    }

    /// <summary>
    /// Restores the flying setup: physics on, solid collider, visible white sprite, flags cleared
    /// and no expiry.
    /// </summary>
    void Reset()
    {
        baseCollider.enabled = true;
        spriteRenderer.enabled = true;
        SetBodyCollider(true);
        spriteRenderer.color = Color.white;

        targetUnit = null;
        dead = false;
        busy = false;
        throwing = false;
        anim.SetBool("Active", false);
        anim.SetBool("Start", false);
        dieTime = float.PositiveInfinity;
    }

    /// <summary>
    /// Returns the object to the zone pool; the next Throw resets it.
    /// </summary>
    public void OnDieEnd()
    {
        ZoneManager.Instance.ZoneObjectPool.ReturnObject(gameObject);
    }

}
