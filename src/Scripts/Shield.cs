/*
 * Energy-powered player shield that ShieldUse toggles. While on, it lowers energy regeneration,
 * kills parasites, drains energyCost each full second and absorbs incoming damage with energy. It
 * turns off when energy reaches zero or cannot cover a hit. Each toggle sets isTransitionAnim,
 * which blocks IsCanUseShield until OnTransitionAnimEnd clears it.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{
    public UnitPlayer              player;
    public Animator                anim;
    public SpriteRenderer          sprite;
    [Tooltip("Ослабление регенерации энергии")]
    public                         float                      decreaseEnergyRegen     = 2f;
    [Tooltip("Сколько энергии тратит за секунду")]
    public                         float                      energyCost              = 1f;
    [HideInInspector] public       bool                       isActive                = false;
    public                         bool                       IsCanUseShield          => !isTransitionAnim;

    private const     string  startAnimKey          = "OnActivate";
    private const     string  disableAnimKey        = "OnDisable";
    private const     string  hitAnimKey            = "Hit";
    private           bool    isTransitionAnim      = false;
    private           float   timer                 = 0f;

    private void Awake()
    {
        sprite.enabled = false;
    }

    /// <summary>
    /// Re-enabling the component resets the flags, timer and sprite, so the shield starts off with
    /// no transition pending.
    /// </summary>
    public void OnEnable()
    {
        isTransitionAnim = false;
        isActive         = false;
        sprite.enabled   = false;
        timer            = 0f;
    }

    private void Update()
    {
        if ( !isActive )
        {
            return;
        }

        timer += Time.deltaTime;

        // The drain is per whole second, not per frame, but the zero-energy check runs every
        // frame.
        if ( timer >= 1f )
        {
            timer = 0f;
            player.playerStatsManager.AddStatValue(UnitStat.Energy, -energyCost );
        }
        
        if ( player.playerStatsManager.energy.Value <= 0 )
        {
            ShieldDisable();
        }
    }

    public void ShieldUse()
    {
        // ShieldUse does not consult IsCanUseShield itself.
        if (isActive) {
            ShieldDisable();
            return;
        }
        ShieldEnable();
    }

    private void ShieldEnable()
    {
        isActive   = true;
        timer      = 0f;
        
        anim.enabled = true;
        isTransitionAnim = true;
        anim.SetTrigger(startAnimKey);
        
        sprite.enabled = true;

        // Subtracts decreaseEnergyRegen from the regeneration stat; ShieldDisable undoes this.
        player.playerStatsManager.AddStatValue( UnitStat.EnergyRegeneration, -decreaseEnergyRegen );
        
        player.KillAllParasites();
        player.isKillsParasites = true;
    }

    private void ShieldDisable()
    {
        isActive = false;
        anim.SetTrigger(disableAnimKey);
        isTransitionAnim = true;
        
        // Restores regeneration to base plus modifier by adding the gap from the current value.
        // With base 5, modifier 1 and current 4, it adds 2.
        float statValue = player.playerStatsManager.GetStatModifier( UnitStat.EnergyRegeneration );
        statValue      += player.playerStatsManager.GetStatBaseValue( UnitStat.EnergyRegeneration );
        statValue      -= player.playerStatsManager.energyRegeneration.Value;

        player.playerStatsManager.AddStatValue( UnitStat.EnergyRegeneration, statValue );
        player.isKillsParasites = false;
    }

    public void ResolveDamage(Damage damage)
    {
        if (!isActive)
        {
            return;
        }
        
        // Damage that is already damped is logged as an error but still absorbed.
        if (damage.isDamped)
        {
            Debug.LogError("Attempting to damp already damped effect");
        }
        
        anim.SetTrigger(hitAnimKey);

        var energy = player.playerStatsManager.energy.Value;
        
        // Energy either covers the hit fully or is spent to zero. With energy 5 and damage 8,
        // energy drops by 5, damage becomes 3 and the shield turns off.
        if (energy >= damage.value)
        {
            player.playerStatsManager.AddStatValue(UnitStat.Energy, -damage.value);
            damage.value = 0;
        }
        else 
        {
            player.playerStatsManager.AddStatValue(UnitStat.Energy, -energy);
            damage.value -= energy;
            
            ShieldDisable();
        }

        damage.isDamped = true;
    }

    /// <summary>
    /// Uses the same energy absorption as ResolveDamage, without the hit animation or setting
    /// isDamped.
    /// </summary>
    public void DampSimpleEffectContainerDamage( SimpleEffectContainer damage )
    {
        if ( !isActive )
        {
            return;
        }
        
        if (damage.isDamped)
        {
            Debug.LogError("Attempting to damp already damped effect");
        }

        var energy = player.playerStatsManager.energy.Value;
        
        if (energy >= damage.value)
        {
            player.playerStatsManager.AddStatValue(UnitStat.Energy, -damage.value);
            damage.value = 0;
            return;
        }

        player.playerStatsManager.AddStatValue(UnitStat.Energy, -energy);
        damage.value -= energy;

        ShieldDisable();
    }
    
    public void OnTransitionAnimEnd()
    {
        isTransitionAnim = false;
    }
}
