/*
 * A player-owned area effect that Use switches on or off, refusing for one second after each
 * switch. While it is on, Update ticks every updateTime seconds. Each tick applies every
 * configured special effect, once per game object, to units in a sphere around anchor, then
 * charges energyCost energy to the player. If energy is then at or below zero, the effect switches
 * itself off.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectorVolume : MonoBehaviour
{
    public UnitPlayer          player;
    public Animator            anim;
    
    public SpriteRenderer      sprite;
    public Transform           anchor;
    
    [Tooltip("Радиус сферы")]
    public float               radius;

    [Tooltip("Сколько энергии тратит за такт")]
    public float               energyCost = 1f;   

    [Tooltip("Интервал обновления")]
    public float               updateTime = 1f;

    [Tooltip("Маска юнитов попадающих под влияние")]
    public LayerMask           hitMask;

    [Tooltip("Эффекты, будут применяться раз в такт")]
    public List<EffectContainer> specialEffects = new List<EffectContainer>();

    [Tooltip("Не применять эффекты к владедьцу эффектора")]
    public bool                ignoreSelf;

    [Tooltip("Время минимальной задержки между переключением состояния")]
    public float               transitionTime = 1f;
    
    private bool                active;
    private float               timer;
    private float               transitionEndTime;
    /// <summary>
    /// A fixed buffer, so at most 32 colliders are considered per tick.
    /// </summary>
    private          readonly Collider[] hitResults = new Collider[32];
    /// <summary>
    /// Tracks the game objects affected this tick, so several colliders on one object apply the
    /// effects only once.
    /// </summary>
    private readonly List<GameObject> alreadyHit   = new List<GameObject>(32);

    private const string        startAnimKey   = "OnActivate";
    private const string        disableAnimKey = "OnDisable";

    public bool Active => active;

    public bool Transition => Time.time < transitionEndTime;

    /// <summary>
    /// During the transition window it returns false and changes nothing; otherwise it returns the
    /// new state.
    /// </summary>
    public bool Use()
    {
        if ( Transition )
        {
            return false;
        }

        // The assignment inside the argument updates the field; the same-named parameter of
        // SetActive only picks the animator trigger.
        SetActive( active = !active );
        return active;
    }

    private void Update()
    {
        if ( !active )
        {
            return;
        }

        timer += Time.deltaTime;

        // The timer resets to zero, so any time beyond the threshold is dropped.
        if ( timer >= updateTime )
        {
            timer = 0f;
            Tick();

            // Energy is checked only after a tick has charged it, not between ticks.
            if ( player.playerStatsManager.energy.Value <= 0f )
            {
                SetActive( active = false );
            }
        }
    }

    private void SetActive( bool active )
    {
        anim?.SetTrigger( active ? startAnimKey : disableAnimKey );
        transitionEndTime = Time.time + 1f;
    }

    private void Tick()
    {
        AffectUnits();
        
        player.playerStatsManager.AddStatValue( UnitStat.Energy, -energyCost );
    }

    private void AffectUnits()
    {
        int count = Physics.OverlapSphereNonAlloc( anchor.position, radius, hitResults, (int)hitMask );

        if ( count == 0 )
        {
            return;
        }

        alreadyHit.Clear();

        for ( int i = 0; i < count; i++ )
        {
            Collider col = hitResults[i];

            if ( ( col == null  )                                                ||
                 ( hitMask & ( 1 << col.gameObject.layer ) ) == 0                ||
                 ( alreadyHit.Contains( col.gameObject )   ) )
            {
                continue;
            }

            Unit unit = col.GetComponent<Unit>();

            if ( unit == null )
            {
                continue;
            }

            if ( ignoreSelf && unit == player )
            {
                continue;
            }

            Vector3 closestPoint = col.ClosestPoint( anchor.position );

            foreach ( EffectContainer container in specialEffects )
            {
                ISpecialEffect effect = container.effectFactory.GetEffect();

                // A push gets a direction from anchor to the unit and a strength that falls off
                // linearly with distance. With radius 4 and the closest point 1 away, distanceCoef
                // is 1 - 0.25 = 0.75; at or beyond the radius it is 0.
                if ( container.effectFactory.effectType == SpecialEffectType.Push && effect is Push push )
                {
                    push.vector         = ( unit.transform.position - anchor.position ).normalized;
                    push.useVector      = true;
                    push.distanceCoef   = 1f - Mathf.Clamp01( Vector3.Distance( closestPoint, anchor.position ) / radius );;

                    unit.SetEffect( push, closestPoint );

                    continue;
                }

                unit.SetEffect( effect, closestPoint );
            }

            alreadyHit.Add( col.gameObject );
        }
    }
}
