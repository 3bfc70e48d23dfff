/*
 * Base for damageable game units. Its virtual hooks for damage, effects, death, state changes and
 * cursor tests are empty here or default to false or null. It also supplies a short
 * damage-combining window, opened by DamageCombiner and closed by CombineDamageTimer. States are
 * kept in a dictionary keyed by each state's runtime type name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour
{
    /// <summary>
    /// "Оружейная" юнита, куда крепятся визуальные эффекты от аплоада
    /// </summary>
    public                  GameObject effectsPivot;
    
    [HideInInspector]       public  UnitType type;
    
    /// <summary>
    /// The getter is auto-implemented with no setter, so it returns null unless overridden.
    /// </summary>
    public     virtual      Renderer Renderer   { get; }
    
    /// <summary>
    /// Сигнал о смерти юнита
    /// </summary>
    public virtual event     Action OnDie;

    [HideInInspector]   public      bool          isFrozen = false;
    
    protected               float         damageTime;
    protected               bool          combiningDamage = false;
    protected const         float         timeToCombineDamage = 0.25f;

    [Header("Неуязвимости от эффектов:")] 
    [Space(5f)]
    [EnumMask]
    public EffectImmunity effectImmunity = EffectImmunity.None;

    public virtual EffectsManager GetEffectManager()
    {
        return null;
    }
    
    public virtual void SetDamage( Damage damage, Vector3 hitPoint)
    {

    }
    
    public virtual void SetEffect( ISpecialEffect effect, Vector3 hitPoint )
    {

    }

    public virtual void DampSimpleEffectContainerDamage( SimpleEffectContainer effect )
    {
        
    }

    public virtual bool isDead => false;
    
    public virtual bool IsInvulnerable => false;

    public virtual void Die()
    {
        Debug.Log("Unit: " + gameObject.name + "has died");
    }

    public virtual void ChangeState( UnitState state )
    {
    }
    
    /// <summary>
    /// True for enemies and players only.
    /// </summary>
    public bool isCharacter { get => type == UnitType.Enemy || type == UnitType.Player; }
    
    public virtual bool IsPointOverRenderer(Vector3 point)
    {
        return false;
    }

    [Tooltip("На этапе загрузки уровня, нужно создать и заполнить пуллы объектов, чтобы не вызывать икоты в рантайме, тут ссылка на всякие пули их")]
    public GameObject[] poolSourceObject;
    
    protected Dictionary<string, UnitState> stateDic;

    /// <summary>
    /// The first hit shows damage at once and opens a 0.25 s window, and later hits in that window
    /// display nothing here. Hits at 0, 0.1 and 0.2 s give one DisplayDamage, then
    /// DisplayCombinedDamage once the window closes.
    /// </summary>
    protected virtual void DamageCombiner()
    {
        if (combiningDamage)
        {
            return;
        }
        
        combiningDamage = true;
        damageTime = 0f;
        
        DisplayDamage();
    }

    /// <summary>
    /// Adds Time.deltaTime on each call, so the window measures real time only if this is called
    /// once per frame.
    /// </summary>
    protected void CombineDamageTimer()
    {
        if (!combiningDamage)
        {
            return;
        }

        damageTime += Time.deltaTime;

        if (damageTime >= timeToCombineDamage)
        {
            combiningDamage = false;
            damageTime = 0f;
            
            DisplayCombinedDamage();
        }
    }
    
    protected virtual void DisplayDamage()
    {
        // do nothing
    }

    protected virtual void DisplayCombinedDamage()
    {
        // do nothing
    }

    /// <summary>
    /// Creates the dictionary on first use. When type names repeat, the first state is kept, and
    /// null states share the key null.
    /// </summary>
    protected void AddStatesToDic( params UnitState[] states )
    {
        if ( stateDic == null )
        {
            stateDic = new Dictionary<string, UnitState>();
        }
        foreach ( UnitState state in states )
        {
            string keyName = GetStateName( state );
            if ( !stateDic.ContainsKey( keyName ) )
            {
                stateDic.Add( keyName, state );
            }
        }
    }
    
    public string GetStateName(UnitState state)
    {
        var name = "null";
        // UnderlyingSystemType of a runtime type is that type itself, so the key is the class name
        // without its namespace.
        if ( state != null ) name = state.GetType().UnderlyingSystemType.Name;

        return name;
    }
}
