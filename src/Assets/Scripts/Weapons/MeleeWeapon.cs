/*
 * Performs the player's melee swing: AttackToDirection starts a cooldown, plays a sound, collects
 * colliders in a sphere around the player, keeps those inside a cone around the chosen direction,
 * and applies damage, special effects and the player's on-hit effects to each unit it reaches. The
 * AttackCooldown coroutine sets isCanAttack back to true after 1/AtkSpeed seconds, and CanAttack
 * reports that flag. hitResults and alreadyHit are reused across swings, so alreadyHit has to be
 * cleared before each damage pass. The player reference is fetched in Start, so attacks rely on
 * Start having already run on the same GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeleeWeapon : Weapon
{
    public PlayerMeleeParams parameters;
    public LayerMask hitMask;
    public bool drawGizmos;

    private Direction8 attackDirection;
    /// <summary>
    /// Capacity of hitResults; OverlapSphereNonAlloc fills at most this many colliders per swing,
    /// so colliders beyond the first 32 in range are not considered.
    /// </summary>
    private const int MaxHitCollisions = 32;
    
    /// <summary>
    /// Set to false at the start of each attack and set back to true only by AttackCooldown.
    /// </summary>
    bool isCanAttack = true;

    /// <summary>
    /// Read by AttackToDirection for Center, VisualCenter, the sound player and the effect manager.
    /// </summary>
    UnitPlayer player;

    // Массив, используемый для кэширования объектов, которые попали в область атаки.
    private Collider[] hitResults = new Collider[MaxHitCollisions];
    /// <summary>
    /// Objects already damaged in the current swing, so a unit with several colliders, or one
    /// reached through an AdditionalDamageCollider, is hit only once.
    /// </summary>
    private List<GameObject> alreadyHit = new List<GameObject>(MaxHitCollisions);

    public override bool CanAttack => this.isCanAttack;

    void Start()
    {
        player = GetComponent<UnitPlayer>();
    }

    /// <summary>
    /// Атака ближнего боя в направлении "_attack_direction"
    /// </summary>
    /// <param name="_attackDirection">Направление атаки.</param>
    public virtual void AttackToDirection(Direction8 _attackDirection)
    {
        // The cooldown starts before any hit is checked, so a swing that hits nothing still blocks
        // further attacks; with AtkSpeed 2 the wait is 1 / 2 = 0.5 seconds.
        this.isCanAttack = false;
        StartCoroutine(this.AttackCooldown(1.0f / parameters.AtkSpeed));
		
		this.attackDirection = _attackDirection;

		Vector2 directionVector = AngleHelper.Direction8ToVector(this.attackDirection);

        this.player.unitSfx.PlaySound(parameters.meleeSounds, Sounds.PlaybackType.Single, Sounds.AudioType.SFX);
        
        var attackRadius = this.parameters.hitRadius;
        // Half of the full cone: an atkAngle of 90 lets targets up to 45 degrees either side of
        // the attack direction through.
        var attackAngle = this.parameters.atkAngle / 2;

        // Draws the centre ray and the two cone edges for 5 seconds, each passed through Rotate60x
        // before drawing.
        if (this.drawGizmos)
        {
            var direction = directionVector * attackRadius;
            Debug.DrawLine(player.Center, player.Center + AngleHelper.Rotate60x(direction), Color.red, 5);
            Debug.DrawLine(player.Center, player.Center + AngleHelper.Rotate60x(AngleHelper.Rotate2DPoint(direction, -attackAngle)), Color.yellow, 5);
            Debug.DrawLine(player.Center, player.Center + AngleHelper.Rotate60x(AngleHelper.Rotate2DPoint(direction, attackAngle)), Color.yellow, 5);
        }

        // The sphere is centred on VisualCenter, while the cone test below measures from Center;
        // only the first hitCount entries of the reused array hold results from this swing.
        var hitCount = Physics.OverlapSphereNonAlloc(player.VisualCenter, attackRadius, hitResults, hitMask);
        if (hitCount == 0)
        {
            return;
        }
        
        // Через этот список проверяем, что один и тот же объект не получит урон дважды (такое может быть в случае если у него несколько колайдеров).
        // Очистка обязательна перед расчетом урона.
        alreadyHit.Clear();

        for (var i = 0; i < hitCount; i++)
        {
            var col = hitResults[i];
            if (col == null)
            {
                continue;
            }

            
            // Skips colliders whose layer bit is not set in hitMask, as well as objects already
            // damaged this swing.
            if ((hitMask.value & (1 << col.gameObject.layer)) == 0 || alreadyHit.Contains(col.gameObject))
            {
                continue;
            }
                
            // Получаем направление от юнита к объекту, с которым столкнулись.
            var objis = (Vector2)col.transform.position - (Vector2)player.Center;
            // Для изометрической перспективы.
            objis.y *= 2;
            
            // The stretched offset is compared with the attack direction using the half angle;
            // objects that fail this test lie outside the swing.
            if (!AngleHelper.IsVectorsClose(objis, directionVector, attackAngle))
            {
                continue;
            }

            var objUnit = col.GetComponent<Unit>();
                
            // Если на игровом объекте не оказалось компонента юнита, то мы проверяем компонент additional damage.
            if (objUnit == null)
            {
                AdditionalDamageCollider additional = col.GetComponent<AdditionalDamageCollider>();
                    
                if (additional == null)
                {
                    continue;
                }
                else
                {
                    // A collider without a Unit can still pass the hit on to the unit it
                    // references; colliders that have neither component are ignored.
                    objUnit = additional.unit;
                }
            }

            // Checked again against the resolved unit, so a hit through an extra collider and a
            // hit through the unit's own collider count only once.
            if (objUnit == null || alreadyHit.Contains(objUnit.gameObject))
            {
                continue;
            }
                
            // The point on the collider nearest the player's VisualCenter, used as the impact
            // position for all damage and effects on this target.
            Vector3 hitPoint = col.ClosestPoint(player.VisualCenter);

            // Основной урон
            foreach (Damage dmg in this.parameters.allDamage)
            {
                // Each configured entry becomes a new melee Damage whose value adds the general
                // melee bonus and the bonus for its type; a value of 10 with AtkBonus 2 and a fire
                // bonus of 3 gives 13 for a fire entry.
                Damage damage = new Damage
                {
                    type = dmg.type,
                    method = DamageMethod.Melee,
                    duration = dmg.duration,
                    value = dmg.value + this.parameters.AtkBonus +
                            this.parameters.DamageBonus(dmg.type),
                    isPeriodic = dmg.isPeriodic,
                    effectAnimType = dmg.effectAnimType,
                    race = dmg.race
                };
                damage.Initialize();
                objUnit.SetDamage(damage, hitPoint);
            }

            // Специальные эффекты
            if (this.parameters.specialEffects.Count > 0)
            {
                foreach (var specEffCont in this.parameters.specialEffects)
                {
                    // A fresh effect is requested from the factory for every target hit.
                    var effect = specEffCont.effectFactory.GetEffect(1);

                    if (specEffCont.effectFactory.effectType == SpecialEffectType.Push)
                    {
                        if (effect is Push push)
                        {
                            // The push points from the player's Center toward the target unit.
                            push.vector = (objUnit.transform.position - player.Center).normalized;
                            push.useVector = true;

                            // Чем дальше оказался юнит от центра выстрела (hitRadius),
                            // тем меньше значение интенсивности отталкивания
                            float unitDistance = Vector3.Distance(hitPoint, player.Center);
                            // With hitRadius 2 and a hit point 0.5 away, the coefficient is 1 -
                            // 0.25 = 0.75; at or beyond the radius it drops to 0.
                            push.distanceCoef = 1.0f - Mathf.Clamp01(unitDistance / this.parameters.hitRadius);
                            objUnit.SetEffect(push, hitPoint);
                            // Skips the generic SetEffect below, so the push is applied only once.
                            continue;
                        }
                    }

                    objUnit.SetEffect(effect, hitPoint);
                }
            }
            
            // Эффекты на время, которые накладывает юнит на противника атакой.
            List<Damage> effects = player.GetEffectManager().GetAllOnHitEffects();
            // Null means the player currently has no on-hit effects to apply.
            if (effects != null)
            {
                foreach (var onHitEffects in effects)
                {
                    if (objUnit.type == UnitType.Enemy)
                    {
                        UnitEnemy enemy = objUnit as UnitEnemy;

                        // For enemies, race works as a bit mask indexed by monsterRace: an enemy
                        // with monsterRace 3 is affected only when bit 8 is set in race, or when
                        // race is AnyRace. Units that are not enemies receive every on-hit effect.
                        if (enemy == null || (onHitEffects.race != EnemyRace.AnyRace &&
                                              ((int)onHitEffects.race & (1 << (int)enemy.monsterRace)) == 0)) continue;
                        
                        enemy.SetDamage(onHitEffects, hitPoint);
                        continue;
                    }
                    
                    objUnit.SetDamage(onHitEffects, hitPoint);
                }
            }

            // Запоминаем, что объект уже нанесли урон (могут быть ещё колайдеры на этом же объекте).
            alreadyHit.Add(objUnit.gameObject);
        }
    }

    /// <summary>
    /// Ограничитель частоты атак.
    /// </summary>
    /// <param name="cooldownTime">Время ожидания.</param>
    IEnumerator AttackCooldown(float cooldownTime)
    {
        // Attacks are allowed again once this wait has passed.
        yield return new WaitForSeconds(cooldownTime);
        
        this.isCanAttack = true;
    }
}
