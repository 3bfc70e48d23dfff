/*
 * Applies damage and effects to units inside a sphere each time its owner calls CustomUpdate.
 * HitUnits queries colliders on the enemy layers at hitCollider's position and radius, resolves
 * each to a Unit directly or through an AdditionalDamageCollider, and hits each unit once per call
 * even when several of its colliders overlap. Initialize supplies the damage list, effects and
 * layer mask and must run before a call finds a unit, since allDamage starts null.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserDamageArea : MonoBehaviour
{
    public SphereCollider hitCollider = null;

    private LayerMask enemy;
    /// <summary>
    /// Reused buffer for OverlapSphereNonAlloc; colliders beyond 32 in one query are not returned.
    /// </summary>
    private Collider[] hitResults = new Collider[MaxHitCollisions];
    private List<GameObject> alreadyHit = new List<GameObject>(MaxHitCollisions);
    private const int MaxHitCollisions = 32;
    private List<Damage> allDamage;
    private List<EffectContainer> specialEffects = new List<EffectContainer>();

    public void Initialize(List<Damage> allDamage, List<EffectContainer> specialEffects, LayerMask enemy)
    {
        this.enemy = enemy;
        this.allDamage = allDamage;
        this.specialEffects = specialEffects;
    }

    public void CustomUpdate()
    {
        HitUnits();
    }

    private void HitUnits()
    {
        int objectsHited =
            Physics.OverlapSphereNonAlloc(hitCollider.transform.position, hitCollider.radius, hitResults, enemy);
        if (objectsHited == 0)
        {
            return;
        }

        // Cleared on each call, so a unit that stays inside is hit again on every later call.
        alreadyHit.Clear();
        for (int i = 0; i < objectsHited; i++)
        {
            var col = hitResults[i];
            if (col == null) continue;

            if ((enemy & (1 << col.gameObject.layer)) == 0 || alreadyHit.Contains(col.gameObject)) continue;

            Unit unit = col.GetComponent<Unit>();
            if (unit == null)
            {
                var friendlyCollider = col.GetComponent<AdditionalDamageCollider>();
                if (friendlyCollider == null) continue;
                unit = friendlyCollider.unit;
            }

            if (unit != null)
            {
                if (alreadyHit.Contains(unit.gameObject)) continue;
                alreadyHit.Add(unit.gameObject);

                foreach (var damage in allDamage)
                {
                    unit.SetDamage(damage, unit.transform.position);
                }

                if (specialEffects.Count > 0)
                {
                    foreach (var specialEffect in specialEffects)
                    {
                        unit.SetEffect(specialEffect.effectFactory.GetEffect(1), transform.position);
                    }
                }
            }

            alreadyHit.Add(col.gameObject);
        }
    }
}
