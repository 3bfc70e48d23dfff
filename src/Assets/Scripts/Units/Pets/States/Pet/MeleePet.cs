/*
 * A melee pet that starts in idle and moves among idle, chase, melee attack and hit states, with
 * death and end-game states as well. SetDamage can weaken a hit with a shield facing the movement
 * direction before handing it to the effect manager. DisplayDamage flashes the pet and may enter
 * the hit state by chance, and disabling outside death returns it to idle.
 */
using System;
using UnityEngine;

public class MeleePet : UnitPet
{
    [Tooltip("Имеет ли щит")]
    public bool hasShield;
    [Tooltip("Угол защиты щитом. Биссектрисой угла является вектор движения юнита. Урон, пришедший внутри угла, будет ослаблен"),Range(0f, 359f)]
    public float shieldAngle;
    [Tooltip("Ослабление урона, в процентах"), Range(0f, 100f)]
    public float shieldProtection;
    
    private UnitState idle;
    private UnitState chase;
    private UnitState meleeAttack;
    private UnitState hit;

    protected override void InitStates()
    {
        idle = new PetIdleState(this, -1);
        chase = new PetMeleeChase(this);
        meleeAttack = new PetMeleeAttack(this, 100, "Melee");
        hit = new PetHitState(this);
        death = new PetDeathState(this);
        endGame = new PetIdleState(this, -1);
        
        idle.AddLinks(chase, meleeAttack, idle);
        chase.AddLinks(meleeAttack, chase, idle);
        meleeAttack.AddLinks(chase, meleeAttack, idle);
        hit.AddLinks(chase, meleeAttack, idle);
        death.AddLinks();
        endGame.AddLinks();
        
        AddStatesToDic(idle, chase, meleeAttack, hit, death, endGame);
        ChangeState(idle);

        base.InitStates();
    }
    
    public override void SetDamage(Damage effect, Vector3 hitPoint)
    {
        effect = effect.Clone();

        lastHitPoint = hitPoint;

        // Without hasShield, the damage passes through unchanged.
        if(hasShield)
            ShieldHandleDamage(effect, hitPoint);

        effectManager.SetEffect(effect);        
    }
    
    protected override void DisplayDamage()
    {
        if (isDead) return;

        VisualizeHit();

        if (RandomHelper.Dice(hitAnimationChance))
        {
            ChangeState(hit);
        }
    }

    protected override void OnDisable()
    {
        if (currentState != death)
        {
            ChangeState(idle);
        }

        base.OnDisable();
    }
    
    protected virtual void ShieldHandleDamage(Damage damage, Vector3 hitPoint)
    {
        float angleDamage = AngleHelper.Vector2Angle((Vector2)hitPoint - (Vector2)Center);
        float angleMove = AngleHelper.Direction2EulerZ(MoveDirection);
        
        // The sector is shieldAngle wide, split evenly around the movement angle. Moving at 90
        // with shieldAngle 120 gives 30..150, and neither wrap branch runs.
        float angleMin = angleMove - shieldAngle / 2f;
        float angleMax =  angleMove + shieldAngle / 2f;

        // Wrap near 0: moving at 20 with shieldAngle 60 gives -10..50, shifted to 350..410. A hit
        // at 5 becomes 365 and counts; a hit at 355 counts unchanged.
        if (angleMin < 0)
        {
            if (angleDamage <= angleMax)
                angleDamage += 360;
            angleMin += 360;
            angleMax += 360;
        }
        else if (angleMax > 360 && angleDamage <= angleMax - 360)
        {
            angleDamage += 360;
        }

        if (angleDamage >= angleMin && angleDamage <= angleMax)
        {
            // shieldProtection 50 halves the hit, so 12 becomes 6; 100 cancels it entirely.
            damage.value -= damage.value * (shieldProtection * 0.01f);
        }
    }
}
