/*
 * Summon state for the medium. It is allowed when its slot is pressed, the cooldown has passed and
 * fewer than petsLimit pets live. It charges energy only when a pet was actually raised, then
 * checks for transitions each frame.
 */
using UnityEngine;

public class MediumSummonGhostSpell : UnitState, ISpellIndex
{
    private MediumPC player;
    private float cooldownTime;

    public int SpellIndex { get; set; }

    public MediumSummonGhostSpell(MediumPC player, float cooldownTime)
    {
        this.player = player;
        this.cooldownTime = cooldownTime;
        changerState = player;
    }

    public override bool isCanTransition
    {
        get
        {
            // With petsLimit 10, a tenth living pet blocks further summons.
            if (SpellIndex != player.input.spell || Time.time < player.NextPetTime || player.PetCount >= player.petsLimit)
                return false;

            if (player.playerStatsManager.energy.Value < player.petSummonEnergyCost)
            {
                LowEnergyMessage.Send();
                return false;
            }
            return true;
        }
    }

    public override void Start()
    {
        if (player.TrySpawnPet())
            player.playerStatsManager.AddStatValue(UnitStat.Energy, -player.petSummonEnergyCost);
    }

    public override void Update()
    {
        CheckChangeState();
    }

    public override void Finish()
    {
    }
}
