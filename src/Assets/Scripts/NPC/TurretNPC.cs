/*
 * A turret enemy that starts hidden and is driven from outside. Spawn plays its emerge state,
 * Attack starts randomized ranged sequences from idle, and Idle returns it to idle. Hits only
 * flash it and never switch to a hit state. An inspector button rebalances the sequence chances.
 */
using System;
using UnityEngine;

public class TurretNPC : UnitEnemy
{
    [Header("Свойства Turret")]
    public ShootingSequencesGroup[] sequences;
    [Range(0, 100)] public int attackChance = 100;

    [InspectorButton("WeighOutChances")]
    public bool weighOutChances;

    private UnitState hidden;
    private TurretNPCSpawn spawn;
    private UnitState idle;
    private UnitState attack;

    private int rem;
    
    protected override void InitStates()
    {
        hidden = new TurretNPCHidden(this);
        spawn = new TurretNPCSpawn(this);
        
        idle = new CommonIdleStandStill(this);
        attack = new RandomSequenceRangedAttack(this, sequences, attackChance, false, 0f, "Ranged");
        
        death = new CommonDeath(this);
        endGame = new CommonIdleStandStill(this);

        spawn.AddLinks(idle);
        idle.AddLinks(idle);
        attack.AddLinks(attack);
        death.AddLinks();
        endGame.AddLinks(idle);

        currentState = hidden;
        currentState.Start();

        base.InitStates();
    }

    public void Spawn(System.Action callback)
    {
        // Works only from the hidden state; calls made at any other time are ignored, along with
        // their callbacks.
        if (currentState != hidden) return;

        spawn.onSpawnEnd = callback;
        ChangeState(spawn);
    }

    public void Attack()
    {
        if (currentState != idle) return;
        ChangeState(attack);
    }

    public void Idle()
    {
        ChangeState(idle);
    }

    protected override void DisplayDamage()
    {
        if (isDead) return;

        VisualizeHit();
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
    }

    public void WeighOutChances()
    {
        // Trims the sequence chances so their running total stays within 100. With chances 50, 40
        // and 30, rem goes 50, 10, -20, and the third chance becomes 10. The first entry is never
        // adjusted.
        rem = 100;
        
        for (int i = 0; i < sequences.Length; i++)
        {
            rem -= sequences[i].chance;
            
            if (i != 0 && rem < 0)
            {
                sequences[i].chance += rem;
            }
        }
    }
}
