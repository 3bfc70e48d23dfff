using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Thorns that grow out of the floor under the player: after a warning time they strike the units standing
/// on them (within radius), then sink back and disappear.
/// </summary>
public class GroundThorn : MonoBehaviour
{
    [Tooltip("Радиус поражения, юнитов")]
    public float radius = 0.7f;
    [Tooltip("Кого поражают шипы")]
    public LayerMask targetMask = ~0;
    [Tooltip("Время жизни после удара, сек")]
    public float lifeTimeAfterStrike = 1f;
    public Animator anim;

    private List<Damage> allDamage = new List<Damage>();
    private float strikeDelay;

    public bool HasStruck { get; private set; }

    /// <summary>
    /// Starts the thorns; attackSpeed is how many strikes a second would fit (the warning lasts 1 / attackSpeed).
    /// </summary>
    public void Initialize(List<Damage> damage, float attackSpeed)
    {
        allDamage = damage ?? new List<Damage>();
        // The warning lasts one strike period: attackSpeed 2 gives 0.5 s. Zero or negative strikes
        // at once.
        strikeDelay = attackSpeed > 0 ? 1f / attackSpeed : 0f;
        HasStruck = false;
        // Calling Initialize again restarts the thorns instead of running two growths.
        StopAllCoroutines();
        StartCoroutine(Grow());
    }

    private IEnumerator Grow()
    {
        if (anim != null) anim.SetTrigger("Show");
        if (strikeDelay > 0) yield return new WaitForSeconds(strikeDelay);

        Strike();

        yield return new WaitForSeconds(lifeTimeAfterStrike);
        if (anim != null) anim.SetTrigger("Hide");
        Destroy(gameObject);
    }

    private void Strike()
    {
        HasStruck = true;
        if (anim != null) anim.SetTrigger("Attack");

        var struck = new List<Unit>();
        foreach (var col in Physics.OverlapSphere(transform.position, radius, targetMask))
        {
            Unit unit = col.GetComponentInParent<Unit>();
            // Enemies are never struck. A unit with several colliders in range is struck only
            // once.
            if (unit == null || unit.isDead || unit.type == UnitType.Enemy || struck.Contains(unit)) continue;
            struck.Add(unit);
            foreach (var damage in allDamage)
            {
                if (damage == null) continue;
                // Each hit uses a clone, so setting the melee method leaves the shared damage list
                // unchanged.
                var d = damage.Clone();
                d.method = DamageMethod.Melee;
                unit.SetDamage(d, transform.position);
            }
        }
    }
}
