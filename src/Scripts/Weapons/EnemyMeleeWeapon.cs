using UnityEngine;

/// <summary>
/// Melee strike of an enemy: the damage and effects of one of its attacks go to the player it fights
/// when he is within reach.
/// </summary>
public class EnemyMeleeWeapon
{
    private readonly UnitEnemy enemy;

    public EnemyMeleeWeapon(UnitEnemy enemy)
    {
        this.enemy = enemy;
    }

    private EnemyMeleeParams Parameters => enemy.meleeParams;

    /// <summary>
    /// Strikes the closest player if he is within the attack range. Returns whether he was hit.
    /// </summary>
    public bool AttackPlayer(int attackIndex = 0)
    {
        UnitPlayer player = enemy.closestPlayer;
        if (player == null || player.isDead)
        {
            return false;
        }

        float reach = Parameters.AtkRange + 0.25f;
        if (Vector2.Distance(enemy.Center, player.Center) > reach)
        {
            return false;
        }

        AttackUnit(player, attackIndex);
        return true;
    }

    public void AttackUnit(Unit unit, int attackIndex = 0)
    {
        if (unit == null || unit.isDead)
        {
            return;
        }

        var attack = Parameters.GetAttack(attackIndex);
        if (attack == null)
        {
            return;
        }

        Vector3 hitPoint = unit.transform.position;
        if (unit is UnitPlayer player)
        {
            hitPoint = player.VisualCenter;
        }

        foreach (Damage dmg in attack.allDamage)
        {
            if (dmg == null) continue;
            float value = dmg.value + Parameters.AtkBonus;
            if (value < 0)
            {
                value = 0;
            }

            Damage damage = new Damage
            {
                type = dmg.type,
                method = DamageMethod.Melee,
                value = value,
                duration = dmg.duration,
                isPeriodic = dmg.isPeriodic,
                race = EnemyRace.AnyRace,
                effectAnimType = dmg.effectAnimType
            };
            damage.Initialize();
            unit.SetDamage(damage, hitPoint);
        }

        foreach (EffectContainer effC in attack.specialEffects)
        {
            if (effC == null || effC.effectFactory == null)
            {
                Debug.LogError("Прошёл пустой специальный эффект от монстра " + enemy.gameObject.name);
                continue;
            }
            unit.SetEffect(effC.effectFactory.GetEffect(1), enemy.transform.position);
        }
    }
}
