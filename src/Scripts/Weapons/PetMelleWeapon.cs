/*
 * Applies a pet's melee hit to a given unit using only the first entry of its attacks list. The
 * attack bonus is added to each damage entry and the result is clamped at zero. Every special
 * effect is then applied from the pet's position, and empty effect entries are logged and skipped.
 * The parameters are taken from the pet once, in the constructor.
 */
using UnityEngine;

public class PetMeleeWeapon
{
    public UnitPet pet;
    private EnemyMeleeParams parameters;

    public PetMeleeWeapon(UnitPet pet)
    {
        this.pet = pet;
        parameters = pet.meleeParams;
    }

    public void AttackUnit(Unit unit)
    {
        foreach (Damage dmg in parameters.attacks[0].allDamage)
        {
            // A value of 5 with a bonus of -8 gives -3, which is sent as 0.
            float calcedDamage = dmg.value + parameters.AtkBonus;

            if (calcedDamage < 0)
            {
                calcedDamage = 0;
            }

            Damage damage = new Damage
            {
                type = dmg.type,
                method = DamageMethod.Melee,
                value = calcedDamage,
                duration = dmg.duration,
                isPeriodic = dmg.isPeriodic,
                race = EnemyRace.AnyRace,
                effectAnimType = dmg.effectAnimType
            };
            damage.Initialize();
            // Damage lands at the target's own position, while effects use the pet's position.
            unit.SetDamage(damage, unit.transform.position);
        }

        if (parameters.attacks[0].specialEffects.Count > 0)
        {
            foreach (EffectContainer effC in parameters.attacks[0].specialEffects)
            {
                if (effC == null)
                {
                    Debug.LogError("Прошёл пустой специальный эффект от монстра " +
                                   pet.gameObject.name);
                    continue;
                }

                unit.SetEffect(effC.effectFactory.GetEffect(1), pet.transform.position);
            }
        }
    }
}
