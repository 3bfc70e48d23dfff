/*
 * Keeps each numeric stat of a unit as a base value plus a summed modifier, in two float arrays
 * indexed by UnitStat. Each stat is read through a UnitStatContainer, which this manager refreshes
 * after it changes those arrays. Deltas go through AddStatValue to a per-stat Change method, which
 * clamps the base value, re-caps it against its limit and raises events. SetStatValueModifiers
 * replaces the modifier sums and reacts to drops in the same way. Damage enters ResolveGetDamage,
 * is scaled down by percentage resists and lands on health, where a value at or below zero raises
 * OnDie. Only the BasePlayerStats constructor loads every base stat, fills health and energy, and
 * hooks Update to the once-per-second tick.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every container is built with a reference back to this manager, so all stat numbers live in the
/// two arrays here and the containers only expose them.
/// </summary>
[System.Serializable]
public class UnitStatsManager
{
    /// <summary>
    /// Raised when health drops: through ChangeHealthValue, through a lowered health modifier, or
    /// through a lowered health-limit modifier that forces current health down.
    /// </summary>
    public event System.Action OnGetDamage;
    /// <summary>
    /// Raised by ResolveGetDamage for each accepted physical hit before resists are applied, so a
    /// hit that is fully resisted still raises it.
    /// </summary>
    public event System.Action OnGetPhysicalDamage;
    /// <summary>
    /// Raised when armor's base value falls in ChangeArmorValue, or when the armor modifier is
    /// lowered.
    /// </summary>
    public event System.Action OnGetArmorDamage;
    /// <summary>
    /// Raised when oxygen's base value falls in ChangeOxygenValue, or when the oxygen modifier is
    /// lowered.
    /// </summary>
    public event System.Action OnGetOxygenDamage;
    /// <summary>
    /// Raised by ResolveGetDamage for ranged hits. Like the physical event it fires before resists,
    /// so it fires even when the hit ends up as zero.
    /// </summary>
    public event System.Action OnDamageFromRangedAttack;
    /// <summary>
    /// Raised through InvokeOnDieEvents whenever CheckHealth or CheckOxygen finds a value at or
    /// below zero. Each further check in that state raises it again, so subscribers can receive it
    /// more than once.
    /// </summary>
    public event System.Action OnDie;

    /// <summary>
    /// Used in this class only to name the unit in the error logs of ResolveGetDamage.
    /// </summary>
    public string unitName = "";

    /// <summary>
    /// Written only when a hit in ResolveGetDamage would bring health to zero or below. It is set
    /// to whether the resisted damage is at least the health limit, and non-lethal hits leave the
    /// previous value in place.
    /// </summary>
    public bool GibsFlag { get; protected set; }

    /// <summary>
    /// Non-null only when the BasePlayerStats constructor built this manager. ClampMovementSpeed
    /// tests it to choose a speed floor of 1 instead of 0.
    /// </summary>
    protected BasePlayerStats basePlayerStats;
    /// <summary>
    /// Each constructor stores only the source it receives, so in any instance three of these four
    /// source fields stay null.
    /// </summary>
    private EnemyStats baseEnemyStats;
    private ItemStats itemStats;
    private PetStats petStats;
    
    /// <summary>
    /// The Change methods refresh the matching container after they write the arrays. SetIniHealth
    /// and SetStatValue write without refreshing.
    /// </summary>
    public UnitStatContainer health;
    public UnitStatContainer healthLimit;
    public UnitStatContainer healthRegeneration;
    public UnitStatContainer energy;
    public UnitStatContainer energyLimit;
    public UnitStatContainer energyRegeneration;
    public UnitStatContainer movementSpeed;
    public UnitStatContainer movementSpeedCoefficient;
    public UnitStatContainer slowdownCoefficient;
    public UnitStatContainer sight;
    public UnitStatContainer armor;
    public UnitStatContainer armorLimit;
    public UnitStatContainer dodgeSpeed;
    public UnitStatContainer dodgeDistance;
    public UnitStatContainer dodgeCooldown;
    public UnitStatContainer oxygen;
    public UnitStatContainer oxygenLimit;
    public UnitStatContainer timeToLive;
    public UnitStatContainer moneyInfoBonus;
    public UnitStatContainer meleeAtkDamageBonus;
    public UnitStatContainer meleeAtkSpeedBonus;
    public UnitStatContainer meleeAtkRangeBonus;
    public UnitStatContainer rangedAtkDamageBonus;
    public UnitStatContainer rangedAtkSpeedBonus;
    public UnitStatContainer rangedAtkRangeBonus;
    public UnitStatContainer rangedReloadSpeedBonus;
    public UnitStatContainer rangedMagazineBonus;
    public UnitStatContainer rangedAccuracyBonus;
    public UnitStatContainer physicalDamageBonus;
    public UnitStatContainer acidDamageBonus;
    public UnitStatContainer fireDamageBonus;
    public UnitStatContainer electricalDamageBonus;
    public UnitStatContainer poisonDamageBonus;
    public UnitStatContainer mentalDamageBonus;
    public UnitStatContainer iceDamageBonus;

    public ReasonDeath reasonDeath;

    /// <summary>
    /// This is the caller's list itself, not a copy, so AddResistValue and the override methods
    /// change the caller's DamageResist objects. Values are percentages, and those methods keep
    /// them within -100..100.
    /// </summary>
    protected List<DamageResist> allDamageResists;

    /// <summary>
    /// Snapshot of the resist values taken by OverrideDamageResists, in the same order as
    /// allDamageResists. It stays null until the first override.
    /// </summary>
    protected List<DamageResist> savedDamageResists;

    /// <summary>
    /// Base value per stat, indexed by (int)UnitStat and sized to UnitStatHelper.StatCount. The
    /// Change methods clamp it and write it.
    /// </summary>
    protected float[] currentStatValues;
    /// <summary>
    /// Summed modifier per stat, with the same indexing. It is replaced only through
    /// SetStatValueModifiers and is added to the base in GetStatTotalValue.
    /// </summary>
    protected float[] statValueModifiers;

    /// <summary>
    /// Percentage reduction for melee damage, applied after the type resist. Only the ItemStats
    /// constructor sets it; for every other unit it is zero.
    /// </summary>
    protected int meleeResist;

    /// <summary>
    /// The order of steps matters. Containers and arrays are created first, then base values are
    /// loaded, then every container is refreshed, so that limits hold real numbers before current
    /// values are capped and filled.
    /// </summary>
    public UnitStatsManager(BasePlayerStats basePlayerStats, List<DamageResist> baseDamageResists)
    {
        this.basePlayerStats = basePlayerStats;
        allDamageResists = baseDamageResists;
        
        CreateStatsContainers();
        CreateDictionaries();
        
        // This replaces the array that CreateDictionaries just made, so any stat it does not
        // assign starts at zero.
        SetPlayerBaseStatsDictionary();
        // LimitValues and the two Push methods read limits such as healthLimit.Value from the
        // containers, so the refresh has to come before them.
        RefreshAllStats();
        
        LimitValues();
        // Health and energy start at their limits whatever base health and energy were loaded.
        // Armor and oxygen keep their loaded values, capped by LimitValues.
        PushHealthToLimit();
        PushEnergyToLimit();

        // Only this constructor subscribes to the per-second tick, so only player-built managers
        // regenerate health and energy.
        GlobalTime.onSecondPassed += Update;
    }

    /// <summary>
    /// Loads only health (with the health limit set equal to it), movement speed and sight, plus a
    /// movement coefficient of 1. Every other stat stays zero, and no per-second Update is hooked.
    /// </summary>
    public UnitStatsManager(EnemyStats baseEnemyStats, List<DamageResist> baseDamageResists)
    {
        this.baseEnemyStats = baseEnemyStats;
        this.allDamageResists = baseDamageResists;

        CreateStatsContainers();
        CreateDictionaries();

        this.currentStatValues[(int) UnitStat.Health] = this.baseEnemyStats.health;
        this.currentStatValues[(int) UnitStat.HealthLimit] = this.baseEnemyStats.health;
        this.currentStatValues[(int) UnitStat.MovementSpeed] = this.baseEnemyStats.movementSpeed;
        this.currentStatValues[(int) UnitStat.Sight] = this.baseEnemyStats.sight;
        this.currentStatValues[(int) UnitStat.MovementSpeedCoefficient] = 1;
    }
    
    /// <summary>
    /// Only health and its limit come from ItemStats. meleeResist later shrinks melee hits, e.g. a
    /// value of 40 turns a -50 melee hit into -30 after the type resists.
    /// </summary>
    public UnitStatsManager(ItemStats itemStats, List<DamageResist> baseDamageResists, int meleeResist)
    {
        this.itemStats = itemStats;
        this.allDamageResists = baseDamageResists;
        this.meleeResist = meleeResist;
        
        CreateStatsContainers();
        CreateDictionaries();
        
        this.currentStatValues[(int) UnitStat.Health] = this.itemStats.health;
        this.currentStatValues[(int) UnitStat.HealthLimit] = this.itemStats.health;
    }

    /// <summary>
    /// Loads the same stats as the EnemyStats constructor and adds time to live. No per-second
    /// Update is hooked here either.
    /// </summary>
    public UnitStatsManager(PetStats basePetStats, List<DamageResist> baseDamageResists)
    {
        this.petStats = basePetStats;
        this.allDamageResists = baseDamageResists;
        
        CreateStatsContainers();
        CreateDictionaries();

        this.currentStatValues[(int) UnitStat.Health] = petStats.health;
        this.currentStatValues[(int) UnitStat.HealthLimit] = petStats.health;
        this.currentStatValues[(int) UnitStat.MovementSpeed] = petStats.movementSpeed;
        this.currentStatValues[(int) UnitStat.Sight] = petStats.sight;
        this.currentStatValues[(int) UnitStat.TimeToLive] = petStats.timeToLive;
        this.currentStatValues[(int) UnitStat.MovementSpeedCoefficient] = 1;
    }


    #region Setters

    public void SetIniHealth(float value)
    {
        // Writes base health directly, with no clamp, limit check, container refresh or event.
        currentStatValues[(int)UnitStat.Health] = value;
    }

    public void AddResistValue(DamageResist resist)
    {
        // The type must already be in the list, because Find returns null when no resist matches.
        var targetResist = allDamageResists.Find(x => x.type == resist.type);
        targetResist.value += resist.value;
        // The sum is clamped to -100..100, e.g. a resist of 80 plus 30 stores 100.
        targetResist.value = Mathf.Clamp(targetResist.value, -100, 100);
    }

    public void OverrideDamageResists(int value)
    {
        // The copies are new DamageResist objects, so the snapshot keeps the old numbers after the
        // loop overwrites the originals. A second override before a reset replaces the snapshot
        // with the already overridden values.
        savedDamageResists = new List<DamageResist>(allDamageResists.Count);
        
        for (int i = 0; i < allDamageResists.Count; i++)
        {
            var resist = allDamageResists[i];
            savedDamageResists.Add(new DamageResist() { type = resist.type, value = resist.value });

            // Every resist type gets the same value, clamped to -100..100.
            resist.value = Mathf.Clamp(value, -100, 100);
        }
    }
    
    public void ResetDamageResistsOverride()
    {
        // Restores by index, so it needs an earlier OverrideDamageResists call and the same list
        // order and count as when the snapshot was taken.
        for (int i = 0; i < allDamageResists.Count; i++)
        {
            allDamageResists[i].value = savedDamageResists[i].value;
        }
    }

    /// <summary>
    /// Damages value should be negative
    /// </summary>
    public virtual void ResolveGetDamage(DamageType type, DamageMethod method, float value)
    {
        // Damage must arrive as a negative delta. A positive value is logged and ignored, while
        // zero passes this check.
        if (value > 0)
        {
            Debug.LogError("Damage value is positive for unit " + this.unitName);
            return;
        }
        
        // Both events fire before resists are applied, so they fire even when the hit is later
        // reduced to zero.
        if (type == DamageType.Physical) InvokeOnGetPhysicalDamage();
        if (method == DamageMethod.Ranged) InvokeOnDamageFromRangedAttack();
        
        // Applies the total type resist and then meleeResist, e.g. -40 fire damage against a 25%
        // total resist becomes -30.
        var damageValue = GetDamageValueUsingResists(type, method, value);

        // A 100% resist yields zero. Returning here skips the health change, OnGetDamage and the
        // gibs decision.
        if (damageValue == 0)
        {
            return;
        }

        // The type resist is capped at 100, so its factor never goes below zero. This branch is
        // reached only when meleeResist is above 100, which turns the melee factor negative.
        if (damageValue > 0)
        {
            Debug.LogError("Resist gave positive damage value for unit " + this.unitName);
            return;
        }
        
        // The gibs decision uses the resisted value before it is applied. With health 30 and limit
        // 100, a hit of -120 leaves -90 and 120 is at least 100, so the flag becomes true. A hit
        // of -50 leaves -20 and sets it false.
        if (health.Value + damageValue <= 0)
        {
            GibsFlag = Mathf.Abs(damageValue) >= healthLimit.Value;
        }

        // Routed through AddStatValue, so a subclass that overrides it also sees damage.
        AddStatValue(UnitStat.Health, damageValue);
    }

    public void SetStatValue(UnitStat stat, float value)
    {
        // Raw write of a base value. Unlike AddStatValue it applies no clamp, limit, container
        // refresh or event.
        currentStatValues[(int)stat] = value;
    }

    public virtual void AddStatValue(UnitStat stat, float value)
    {
        // A zero delta returns before dispatch, so no Change method runs.
        if (value == 0)
        {
            return;
        }

        // Each filled case forwards the delta to a Change method that clamps, re-limits and
        // refreshes. Cases with only a break, such as HealthRegeneration, Mind, TimeToLive and the
        // resist stats, leave the arrays untouched.
        switch (stat)
        {
            case UnitStat.Health:
                ChangeHealthValue(value);
                break;
            case UnitStat.HealthLimit:
                ChangeHealthLimitValue(value);
                break;
            case UnitStat.HealthRegeneration:
                break;
            case UnitStat.Energy:
                ChangeEnergyValue(value);
                break;
            case UnitStat.EnergyLimit:
                ChangeEnergyLimitValue(value);
                break;
            case UnitStat.EnergyRegeneration:
                ChangeEnergyRegenerationValue(value);
                break;
            case UnitStat.MovementSpeed:
                ChangeMovementSpeedValue(value);
                break;
            case UnitStat.MovementSpeedCoefficient:
                ChangeMovementSpeedCoefficientValue(value);
                break;
            case UnitStat.SlowdownCoefficient:
                ChangeSlowdownCoefficientValue(value);
                break;
            case UnitStat.Sight:
                ChangeSightValue(value);
                break;
            case UnitStat.Armor:
                ChangeArmorValue(value);
                break;
            case UnitStat.ArmorLimit:
                ChangeArmorLimitValue(value);
                break;
            case UnitStat.Mind:
                break;
            case UnitStat.MindLimit:
                break;
            case UnitStat.MeleeAtkDamage:
                ChangeMeleeAtkDamageValue(value);
                break;
            case UnitStat.MeleeAtkSpeed:
                ChangeMeleeAtkSpeedValue(value);
                break;
            case UnitStat.MeleeAtkRange:
                ChangeMeleeAtkRangeValue(value);
                break;
            case UnitStat.RangedAtkDamage:
                ChangeRangedAtkDamageValue(value);
                break;
            case UnitStat.RangedAtkSpeed:
                ChangeRangedAtkSpeedValue(value);
                break;
            case UnitStat.RangedAtkRange:
                ChangeRangedAtkRangeValue(value);
                break;
            case UnitStat.RangedReloadSpeed:
                ChangeRangedReloadSpeedValue(value);
                break;
            case UnitStat.RangedMagazineSize:
                ChangeRangedMagazineSizeValue(value);
                break;
            case UnitStat.RangedAccuracy:
                ChangeRangedAccuracyValue(value);
                break;
            case UnitStat.DodgeSpeed:
                ChangeDodgeSpeedValue(value);
                break;
            case UnitStat.DodgeDistance:
                ChangeDodgeDistanceValue(value);
                break;
            case UnitStat.DodgeCooldownTime:
                ChangeDodgeCooldownTimeValue(value);
                break;
            case UnitStat.Oxygen:
                ChangeOxygenValue(value);
                break;
            case UnitStat.OxygenLimit:
                ChangeOxygenLimitValue(value);
                break;
            // The seven damage-type stats share one method. It floors the value at zero and picks
            // the container by stat.
            case UnitStat.PhysicalDamage:
            case UnitStat.AcidDamage:
            case UnitStat.FireDamage:
            case UnitStat.ElectricDamage:
            case UnitStat.PoisonDamage:
            case UnitStat.MentalDamage:
            case UnitStat.IceDamage:
                ChangeDamageBonusValue(stat, value);
                break;
            case UnitStat.MoneyAndIntelligenceDropBonus:
                ChangeMoneyInfoBonusValue(value);
                break;
            case UnitStat.ProjectileSpeed:
                break;
            case UnitStat.AOEDamage:
                break;
            case UnitStat.PhysicalResist:
                break;
            case UnitStat.AcidResist:
                break;
            case UnitStat.FireResist:
                break;
            case UnitStat.PoisonResist:
                break;
            case UnitStat.MentalResist:
                break;
            case UnitStat.ElectricalResist:
                break;
            case UnitStat.FrostResist:
                break;
            case UnitStat.AnoxiaResist:
                break;
            case UnitStat.BioResist:
                break;
            case UnitStat.RadiationResist:
                break;
            case UnitStat.MindRegeneration:
                break;
            case UnitStat.TimeToLive:
                break;
            case UnitStat.IntelligenceDropMultiplayer:
                break;
            case UnitStat.MoneyDropMultiplayer:
                break;
            case UnitStat.ResourcesDropMultiplayer:
                break;
        }
    }

    /**
     * <summary>
     * Gets the final value of a stat after being added to the modifier sum
     * </summary>
     */
    public float GetStatTotalValue(UnitStat stat, bool unclamped = false)
    {
        // The total is the base plus the modifier. For example, base health 80, modifier 30 and
        // limit 100 give 110.
        float statValue = currentStatValues[(int)stat];
        float valueModifier = statValueModifiers[(int)stat];

        float totalValue = statValue + valueModifier;

        // With unclamped set, the raw 110 from the health example is returned.
        if (unclamped)
        {
            return totalValue;
        }
        
        // ClampHealth turns that 110 into 100. Stats with no case in ClampValueOnStat, such as
        // armor, oxygen and the resist stats, come back unchanged either way.
        return ClampValueOnStat(totalValue, stat);
    }
    
    /**
     * <summary>
     * Gets the value of a stat, defined as a numeric attribute (like maximum health, movement speed, etc)
     * </summary>
     */
    public float GetStatMainValue(UnitStat stat)
    {
        // Returns the base value only, without the modifier sum or any clamp.
        return currentStatValues[(int)stat];
    }

    public float GetStatModifier(UnitStat stat)
    {
        return statValueModifiers[(int)stat];
    }

    /**
     * <summary>
     * Sets value modifiers for each stat, resetting the current value if the new modifier is different form the old one
     * </summary>
     */
    public virtual void SetStatValueModifiers(float[] newStatValueModifiers)
    {
        // Loops over the new array's length, so that array must be no longer than StatCount.
        // Entries past its end keep their old modifiers.
        for (int i = 0; i < newStatValueModifiers.Length; i++)
        {
            var oldValue = statValueModifiers[i];
            var newValue = newStatValueModifiers[i];

            // Unchanged entries are skipped, so an equal value never refreshes a container or
            // raises an event.
            if (oldValue != newValue)
            {
                statValueModifiers[i] = newValue;

                switch ((UnitStat)i)
                {
                    // A lowered health modifier counts as damage: OnGetDamage fires and
                    // CheckHealth may raise OnDie. A raised modifier only refreshes the container.
                    case UnitStat.Health:
                        health.Refresh();
                        if (newValue < oldValue)
                        {
                            OnGetDamage?.Invoke();
                            CheckHealth();
                        }
                        break;
                    case UnitStat.HealthLimit:
                        // Health is read before the limit container refreshes so that a drop
                        // caused by LimitHealthValue can be detected. For example, health at 100
                        // with a limit modifier falling by 20 ends at 80 and fires OnGetDamage.
                        var oldTotalHealth = health.Value;
                        healthLimit.Refresh();
                        if (newValue < oldValue)
                        {
                            LimitHealthValue();
                            if (health.Value < oldTotalHealth)
                            {
                                OnGetDamage?.Invoke();
                            }
                        }
                        break;
                    case UnitStat.HealthRegeneration:
                        healthRegeneration.Refresh();
                        break;
                    case UnitStat.Energy:
                        energy.Refresh();
                        break;
                    case UnitStat.EnergyLimit:
                        energyLimit.Refresh();
                        // Lowering a limit modifier re-caps the current value. Raising one leaves
                        // the current value where it was; the same holds for health, armor and
                        // oxygen.
                        if (newValue < oldValue)
                        {
                            LimitEnergyValue();
                        }
                        break;
                    case UnitStat.EnergyRegeneration:
                        energyRegeneration.Refresh();
                        break;
                    case UnitStat.MovementSpeed:
                        movementSpeed.Refresh();
                        break;
                    case UnitStat.MovementSpeedCoefficient:
                        movementSpeedCoefficient.Refresh();
                        break;
                    case UnitStat.SlowdownCoefficient:
                        slowdownCoefficient.Refresh();
                        break;
                    case UnitStat.Sight:
                        sight.Refresh();
                        break;
                    case UnitStat.Armor:
                        armor.Refresh();
                        // Only a decrease raises OnGetArmorDamage, and it needs no further check.
                        if (newValue < oldValue)
                        {
                            OnGetArmorDamage?.Invoke();
                        }
                        break;
                    case UnitStat.ArmorLimit:
                        armorLimit.Refresh();
                        if (newValue < oldValue)
                        {
                            LimitArmorValue();
                        }
                        break;
                    case UnitStat.Mind:
                        break;
                    case UnitStat.MindLimit:
                        break;
                    case UnitStat.MeleeAtkDamage:
                        meleeAtkDamageBonus.Refresh();
                        break;
                    case UnitStat.MeleeAtkSpeed:
                        meleeAtkSpeedBonus.Refresh();
                        break;
                    case UnitStat.MeleeAtkRange:
                        meleeAtkRangeBonus.Refresh();
                        break;
                    case UnitStat.RangedAtkDamage:
                        rangedAtkDamageBonus.Refresh();
                        break;
                    case UnitStat.RangedAtkSpeed:
                        rangedAtkSpeedBonus.Refresh();
                        break;
                    case UnitStat.RangedAtkRange:
                        rangedAtkRangeBonus.Refresh();
                        break;
                    case UnitStat.RangedReloadSpeed:
                        rangedReloadSpeedBonus.Refresh();
                        break;
                    case UnitStat.DodgeSpeed:
                        dodgeSpeed.Refresh();
                        break;
                    case UnitStat.DodgeDistance:
                        dodgeDistance.Refresh();
                        break;
                    case UnitStat.DodgeCooldownTime:
                        dodgeCooldown.Refresh();
                        break;
                    case UnitStat.Oxygen:
                        oxygen.Refresh();
                        // A lowered oxygen modifier raises OnGetOxygenDamage without running
                        // CheckOxygen.
                        if (newValue < oldValue)
                        {
                            OnGetOxygenDamage?.Invoke();
                        }
                        break;
                    case UnitStat.OxygenLimit:
                        oxygenLimit.Refresh();
                        if (newValue < oldValue)
                        {
                            LimitOxygenValue();
                        }
                        break;
                    case UnitStat.PhysicalDamage:
                        physicalDamageBonus.Refresh();
                        break;
                    case UnitStat.AcidDamage:
                        acidDamageBonus.Refresh();
                        break;
                    case UnitStat.FireDamage:
                        fireDamageBonus.Refresh();
                        break;
                    case UnitStat.ElectricDamage:
                        electricalDamageBonus.Refresh();
                        break;
                    case UnitStat.PoisonDamage:
                        poisonDamageBonus.Refresh();
                        break;
                    case UnitStat.MentalDamage:
                        mentalDamageBonus.Refresh();
                        break;
                    case UnitStat.IceDamage:
                        iceDamageBonus.Refresh();
                        break;
                    case UnitStat.RangedMagazineSize:
                        rangedMagazineBonus.Refresh();
                        break;
                    case UnitStat.RangedAccuracy:
                        rangedAccuracyBonus.Refresh();
                        break;
                    case UnitStat.MoneyAndIntelligenceDropBonus:
                        moneyInfoBonus.Refresh();
                        break;
                    case UnitStat.ProjectileSpeed:
                        break;
                    case UnitStat.AOEDamage:
                        break;
                    case UnitStat.PhysicalResist:
                        break;
                    case UnitStat.AcidResist:
                        break;
                    case UnitStat.FireResist:
                        break;
                    case UnitStat.PoisonResist:
                        break;
                    case UnitStat.MentalResist:
                        break;
                    case UnitStat.ElectricalResist:
                        break;
                    case UnitStat.FrostResist:
                        break;
                    case UnitStat.AnoxiaResist:
                        break;
                    case UnitStat.BioResist:
                        break;
                    case UnitStat.RadiationResist:
                        break;
                    case UnitStat.MindRegeneration:
                        break;
                    case UnitStat.TimeToLive:
                        break;
                    case UnitStat.IntelligenceDropMultiplayer:
                        break;
                    case UnitStat.MoneyDropMultiplayer:
                        break;
                    case UnitStat.ResourcesDropMultiplayer:
                        break;
                }
            }
        }
    }

    public int GetCharacterResistValue(DamageType type)
    {
        // Returns the list's own resist for the type, or 0 when that type is absent from the list.
        var typeResist = allDamageResists.Find(x => x.type == type);
        
        if (typeResist == null) return 0;

        var damageValue = typeResist.value;

        return damageValue;
    }

    public int GetTotalResistValue(DamageType type)
    {
        var res = GetCharacterResistValue(type);
        
        // Adds the resist stat that DamageToResist maps from this damage type. The int cast
        // truncates it, e.g. list 30 plus stat 12.7 gives 42.
        res += (int)GetStatTotalValue(DamageToResist.GetUnitResistStat(type));

        // The sum is capped only from above, so list 90 plus stat 25 gives 100, while negative
        // totals pass through unchanged.
        if (res > 100) res = 100;

        return res;
    }
    
    #endregion

    #region Protected
    
    protected virtual void Update()
    {
        // Runs once per second for player-built managers. The test groups as (regen above zero and
        // health below its limit) or regen below zero. Positive regeneration therefore stops at
        // the limit, while negative regeneration always applies and can kill through
        // ChangeHealthValue.
        var healthRegenerationValue = healthRegeneration.Value;

        if (healthRegenerationValue > 0 && health.Value < healthLimit.Value || healthRegenerationValue < 0)
        {
            // An overshoot is capped inside ChangeHealthValue, e.g. health 98, limit 100 and regen
            // 5 end at 100.
            AddStatValue(UnitStat.Health, healthRegenerationValue);
        }

        var energyRegenerationValue = energyRegeneration.Value;

        // Energy follows the same rule. LimitEnergyValue floors a draining energy base at zero, so
        // energy never drains below it.
        if (energyRegenerationValue > 0 && energy.Value < energyLimit.Value || energyRegenerationValue < 0)
        {
            AddStatValue(UnitStat.Energy, energyRegenerationValue);
        }
    }

    /**
     * <summary>
     * Recalculates all of the stat containers.
     * Used to update values after modifier change.
     * </summary>
     */
    protected virtual void RefreshAllStats()
    {
        // Called from the player constructor after the base values are loaded and before any limit
        // is applied.
        health.Refresh();
        healthLimit.Refresh();
        energy.Refresh();
        energyLimit.Refresh();
        energyRegeneration.Refresh();
        movementSpeed.Refresh();
        movementSpeedCoefficient.Refresh();
        slowdownCoefficient.Refresh();
        sight.Refresh();
        armor.Refresh();
        armorLimit.Refresh();
        oxygen.Refresh();
        oxygenLimit.Refresh();
        timeToLive.Refresh();
        moneyInfoBonus.Refresh();
        meleeAtkDamageBonus.Refresh();
        meleeAtkSpeedBonus.Refresh();
        meleeAtkRangeBonus.Refresh();
        rangedAtkDamageBonus.Refresh();
        rangedAtkSpeedBonus.Refresh();
        rangedAtkRangeBonus.Refresh();
        rangedReloadSpeedBonus.Refresh();
        rangedMagazineBonus.Refresh();
        rangedAccuracyBonus.Refresh();
        physicalDamageBonus.Refresh();
        acidDamageBonus.Refresh();
        electricalDamageBonus.Refresh();
        fireDamageBonus.Refresh();
        poisonDamageBonus.Refresh();
        mentalDamageBonus.Refresh();
        iceDamageBonus.Refresh();
    }

    protected virtual void LimitValues()
    {
        // Caps health, armor, energy and oxygen at their limits. Energy and oxygen base values are
        // also floored at zero.
        LimitHealthValue();
        LimitArmorValue();
        LimitEnergyValue();
        LimitOxygenValue();
    }

    /**
     * <summary>
     * Creates stat dictionaries following UnitStatHelper.StatCount
     * </summary>
     */
    void CreateDictionaries()
    {
        // Both arrays are indexed by (int)UnitStat, so every enum value used must be below
        // StatCount.
        currentStatValues = new float[UnitStatHelper.StatCount];
        statValueModifiers = new float[UnitStatHelper.StatCount];
    }

    /**
     * <summary>
     * Sets the base values in CurrentStatValues dictionary using values from BasePlayerStats
     * </summary>
     */
    protected virtual void SetPlayerBaseStatsDictionary()
    {
        // Allocates a fresh base array, dropping the zeros set by CreateDictionaries. The modifier
        // array is kept.
        currentStatValues = new float[UnitStatHelper.StatCount];
        currentStatValues[(int)UnitStat.Health] = basePlayerStats.health;
        currentStatValues[(int)UnitStat.HealthLimit] = basePlayerStats.healthLimit;
        currentStatValues[(int)UnitStat.HealthRegeneration] = basePlayerStats.healthRegenration;
        currentStatValues[(int)UnitStat.Energy] = basePlayerStats.energy;
        currentStatValues[(int)UnitStat.EnergyLimit] = basePlayerStats.energyLimit;
        currentStatValues[(int)UnitStat.EnergyRegeneration] = basePlayerStats.energyRegenration;
        currentStatValues[(int)UnitStat.Armor] = basePlayerStats.armor;
        currentStatValues[(int)UnitStat.ArmorLimit] = basePlayerStats.armorLimit;
        currentStatValues[(int)UnitStat.MovementSpeed] = basePlayerStats.movementSpeed;
        currentStatValues[(int)UnitStat.MovementSpeedCoefficient] = basePlayerStats.movementSpeedCoefficient;
        currentStatValues[(int)UnitStat.SlowdownCoefficient] = basePlayerStats.slowdownCoefficient;
        currentStatValues[(int)UnitStat.Sight] = basePlayerStats.sight;
        // One damage-bonus value seeds both the melee and the ranged damage stats.
        currentStatValues[(int)UnitStat.MeleeAtkDamage] = basePlayerStats.damageBonus;
        currentStatValues[(int)UnitStat.RangedAtkDamage] = basePlayerStats.damageBonus;
        currentStatValues[(int)UnitStat.DodgeSpeed] = basePlayerStats.dodgeSpeed;
        currentStatValues[(int)UnitStat.DodgeDistance] = basePlayerStats.dodgeDistance;
        currentStatValues[(int) UnitStat.DodgeCooldownTime] = basePlayerStats.dodgeCooldown;
        currentStatValues[(int)UnitStat.Oxygen] = basePlayerStats.oxygen;
        currentStatValues[(int)UnitStat.OxygenLimit] = basePlayerStats.oxygenLimit;
    }
    
    /**
     * <summary>
     * Creates all stat containers required for the calculations to work
     * </summary>
     */
    protected virtual void CreateStatsContainers()
    {
        // Each container is bound to this manager and to one UnitStat. This has to run before
        // anything refreshes or reads a container.
        health = new UnitStatContainer(this, UnitStat.Health);
        healthLimit = new UnitStatContainer(this, UnitStat.HealthLimit);
        healthRegeneration = new UnitStatContainer(this, UnitStat.HealthRegeneration);
        energy = new UnitStatContainer(this, UnitStat.Energy);
        energyLimit = new UnitStatContainer(this, UnitStat.EnergyLimit);
        energyRegeneration = new UnitStatContainer(this, UnitStat.EnergyRegeneration);
        movementSpeed = new UnitStatContainer(this, UnitStat.MovementSpeed);
        movementSpeedCoefficient = new UnitStatContainer(this, UnitStat.MovementSpeedCoefficient);
        slowdownCoefficient = new UnitStatContainer(this, UnitStat.SlowdownCoefficient);
        sight = new UnitStatContainer(this, UnitStat.Sight);
        armor = new UnitStatContainer(this, UnitStat.Armor);
        armorLimit = new UnitStatContainer(this, UnitStat.ArmorLimit);
        dodgeSpeed = new UnitStatContainer(this, UnitStat.DodgeSpeed);
        dodgeDistance = new UnitStatContainer(this, UnitStat.DodgeDistance);
        dodgeCooldown = new UnitStatContainer(this, UnitStat.DodgeCooldownTime);
        oxygen = new UnitStatContainer(this, UnitStat.Oxygen);
        oxygenLimit = new UnitStatContainer(this, UnitStat.OxygenLimit);
        timeToLive = new UnitStatContainer(this, UnitStat.TimeToLive);
        moneyInfoBonus = new UnitStatContainer(this, UnitStat.MoneyAndIntelligenceDropBonus);
        meleeAtkDamageBonus = new UnitStatContainer(this, UnitStat.MeleeAtkDamage);
        meleeAtkSpeedBonus = new UnitStatContainer(this, UnitStat.MeleeAtkSpeed);
        meleeAtkRangeBonus = new UnitStatContainer(this, UnitStat.MeleeAtkRange);
        rangedAtkDamageBonus = new UnitStatContainer(this, UnitStat.RangedAtkDamage);
        rangedAtkSpeedBonus = new UnitStatContainer(this, UnitStat.RangedAtkSpeed);
        rangedAtkRangeBonus = new UnitStatContainer(this, UnitStat.RangedAtkRange);
        rangedReloadSpeedBonus = new UnitStatContainer(this, UnitStat.RangedReloadSpeed);
        rangedMagazineBonus = new UnitStatContainer(this, UnitStat.RangedMagazineSize);
        rangedAccuracyBonus = new UnitStatContainer(this, UnitStat.RangedAccuracy);
        physicalDamageBonus = new UnitStatContainer(this, UnitStat.PhysicalDamage);
        acidDamageBonus = new UnitStatContainer(this, UnitStat.AcidDamage);
        fireDamageBonus = new UnitStatContainer(this, UnitStat.FireDamage);
        electricalDamageBonus = new UnitStatContainer(this, UnitStat.ElectricDamage);
        poisonDamageBonus = new UnitStatContainer(this, UnitStat.PoisonDamage);
        mentalDamageBonus = new UnitStatContainer(this, UnitStat.MentalDamage);
        iceDamageBonus = new UnitStatContainer(this, UnitStat.IceDamage);
    }
    
    protected float GetDamageValueUsingResists(DamageType type, DamageMethod method, float value)
    {
        // Only a positive total resist reduces damage. Zero or negative totals leave the value
        // unchanged, so a negative resist never amplifies a hit.
        var characterResist = GetTotalResistValue(type);
        
        // A resist of 25 multiplies -40 by 0.75, giving -30. A resist of 100 gives zero.
        if (characterResist > 0) value *= 1 - ((float)characterResist / 100);
        
        // The melee reduction stacks multiplicatively on the type reduction, e.g. -30 with
        // meleeResist 50 becomes -15.
        if (method == DamageMethod.Melee && meleeResist > 0) value *= 1 - ((float)meleeResist / 100);

        return value;
    }

    protected void CheckHealth()
    {
        // Reads the clamped container value. ClampHealth caps only from above, so negative health
        // still triggers OnDie.
        if (health.Value <= 0)
        {
            InvokeOnDieEvents();
        }
    }

    protected void CheckOxygen()
    {
        // Uses ValueUnmodified, whereas CheckHealth uses Value.
        if (oxygen.ValueUnmodified <= 0)
        {
            InvokeOnDieEvents();
        }
    }

    protected virtual void ChangeHealthValue(float delta)
    {
        // Base health has no lower bound here, so it may go negative. LimitHealthValue only caps
        // it from above.
        var old = currentStatValues[(int) UnitStat.Health];
        var newValue = old + delta;
        
        currentStatValues[(int) UnitStat.Health] = newValue;
        LimitHealthValue();

        var current = currentStatValues[(int) UnitStat.Health];

        // The comparison uses the capped value, so healing while already at the limit refreshes
        // nothing and raises nothing.
        if (old != current)
        {
            health.Refresh();

            // Only decreases count as damage. For example, base 40 with delta -50 becomes -10, so
            // OnGetDamage fires and CheckHealth raises OnDie.
            if (current < old)
            {
                OnGetDamage?.Invoke();
                CheckHealth();
            }
        }
    }
    
    protected virtual void ChangeArmorValue(float delta)
    {
        // Works like health but without a death check. Armor has no lower bound, so its base can
        // go below zero.
        var old = currentStatValues[(int) UnitStat.Armor];
        var newValue = old + delta;
        
        currentStatValues[(int) UnitStat.Armor] = newValue;
        LimitArmorValue();
        
        var current = currentStatValues[(int) UnitStat.Armor];

        if (old != current)
        {
            armor.Refresh();
            
            if (current < old)
            {
                OnGetArmorDamage?.Invoke();
            }
        }
    }
    
    protected virtual void ChangeArmorLimitValue(float delta)
    {
        var old = currentStatValues[(int) UnitStat.ArmorLimit];
        // The limit is floored at zero, e.g. a limit of 50 with delta -80 stores 0. Current armor
        // is then re-capped against the limit.
        var newValue = Mathf.Clamp(old + delta, 0, float.PositiveInfinity);
        
        currentStatValues[(int) UnitStat.ArmorLimit] = newValue;
        LimitArmorValue();
        
        if (old != newValue)
        {
            armorLimit.Refresh();
        }
    }
    
    protected virtual void ChangeOxygenValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.Oxygen];
        // LimitOxygenValue floors the base at zero and caps it, so oxygen 3 with delta -5 ends at
        // 0. That drop raises OnGetOxygenDamage, and CheckOxygen then raises OnDie.
        var newValue = old + delta;
        
        currentStatValues[(int) UnitStat.Oxygen] = newValue;
        LimitOxygenValue();

        var current = currentStatValues[(int)UnitStat.Oxygen];

        if (old != current)
        {
            oxygen.Refresh();

            if (current < old)
            {
                OnGetOxygenDamage?.Invoke();
                CheckOxygen();
            }
        }
    }
    
    protected virtual void ChangeOxygenLimitValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.OxygenLimit];
        // Floored at zero with no upper bound, then current oxygen is re-capped against the new
        // limit.
        var newValue = Mathf.Clamp(old + delta, 0, float.PositiveInfinity);
        
        currentStatValues[(int) UnitStat.OxygenLimit] = newValue;
        LimitOxygenValue();
        
        if (old != newValue)
        {
            oxygenLimit.Refresh();
        }
    }

    protected virtual void ChangeHealthLimitValue(float delta)
    {
        var old = currentStatValues[(int) UnitStat.HealthLimit];
        // ClampHealthLimit floors the limit at zero. LimitHealthValue then re-caps health and may
        // raise OnDie if the cap brings health to zero.
        var newValue = ClampHealthLimit(old + delta);
        
        currentStatValues[(int) UnitStat.HealthLimit] = newValue;
        LimitHealthValue();
        
        if (old != newValue)
        {
            healthLimit.Refresh();
        }
    }

    protected virtual void ChangeHealthRegenerationValue(float delta)
    {
        var old = currentStatValues[(int) UnitStat.HealthRegeneration];
        // ClampHealthRegeneration returns its input, so any value is stored, negative included.
        var newValue = ClampHealthRegeneration(old + delta);
        
        currentStatValues[(int) UnitStat.HealthRegeneration] = newValue;
        
        if (old != newValue)
        {
            healthRegeneration.Refresh();
        }
    }
    
    void ChangeEnergyValue(float delta)
    {
        // Energy raises no event. LimitEnergyValue floors and caps it, so energy 10 with delta -25
        // stores 0.
        var old = currentStatValues[(int)UnitStat.Energy];
        var newValue = old + delta;
        currentStatValues[(int)UnitStat.Energy] = newValue;
        LimitEnergyValue();

        if (old != currentStatValues[(int)UnitStat.Energy])
        {
            energy.Refresh();
        }
    }
    
    void ChangeEnergyLimitValue(float delta)
    {
        var old = currentStatValues[(int) UnitStat.EnergyLimit];
        // Floored at zero, then current energy is re-capped against the new limit.
        var newValue = ClampEnergyLimit(old + delta);
        
        currentStatValues[(int) UnitStat.EnergyLimit] = newValue;
        LimitEnergyValue();
        
        if (old != newValue)
        {
            energyLimit.Refresh();
        }
    }

    void ChangeEnergyRegenerationValue(float delta)
    {
        var old = currentStatValues[(int) UnitStat.EnergyRegeneration];
        // ClampEnergyRegeneration returns its input, so any value is stored, including negatives
        // that drain energy in Update.
        var newValue = ClampEnergyRegeneration(old + delta);
        
        currentStatValues[(int) UnitStat.EnergyRegeneration] = newValue;
        
        if (old != newValue)
        {
            energyRegeneration.Refresh();
        }
    }
    
    void ChangeMovementSpeedValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.MovementSpeed];
        // ClampMovementSpeed floors at 1 when the manager was built from BasePlayerStats and at 0
        // otherwise. Speed 3 with delta -5 ends at 1 for a player and at 0 for any other unit.
        var newValue = ClampMovementSpeed(old + delta);
        
        currentStatValues[(int) UnitStat.MovementSpeed] = newValue;
        
        if (old != newValue) 
        {
            movementSpeed.Refresh();
        }
    }
    
    void ChangeMovementSpeedCoefficientValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.MovementSpeedCoefficient];
        // Clamped to 0..1, e.g. 0.8 plus 0.5 stores 1.
        var newValue = ClampMovementSpeedCoefficient(old + delta);
        
        currentStatValues[(int) UnitStat.MovementSpeedCoefficient] = newValue;
        
        if (old != newValue)
        {
            movementSpeedCoefficient.Refresh();
        }
    }
    
    void ChangeSlowdownCoefficientValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.SlowdownCoefficient];
        // Clamped to 0..1 like the movement coefficient, e.g. 0.3 minus 0.6 stores 0.
        var newValue = ClampSlowdownCoefficient(old + delta);
        
        currentStatValues[(int) UnitStat.SlowdownCoefficient] = newValue;
        
        if (old != newValue)
        {
            slowdownCoefficient.Refresh();
        }
    }
    
    void ChangeMeleeAtkDamageValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.MeleeAtkDamage];
        // The melee and ranged attack bonus clamps all return their input, so these six stats
        // accept any value, including negatives.
        var newValue = ClampMeleeAtkDamageBonus(old + delta);
        
        currentStatValues[(int) UnitStat.MeleeAtkDamage] = newValue;
        
        if (old != newValue)
        {
            meleeAtkDamageBonus.Refresh();
        }
    }
    
    void ChangeMeleeAtkSpeedValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.MeleeAtkSpeed];
        var newValue = ClampMeleeAtkSpeedBonus(old + delta);
        
        currentStatValues[(int) UnitStat.MeleeAtkSpeed] = newValue;
        
        if (old != newValue)
        {
            meleeAtkSpeedBonus.Refresh();
        }
    }
    
    void ChangeMeleeAtkRangeValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.MeleeAtkRange];
        var newValue = ClampMeleeAtkRangeBonus(old + delta);
        
        currentStatValues[(int) UnitStat.MeleeAtkRange] = newValue;
        
        if (old != newValue)
        {
            meleeAtkRangeBonus.Refresh();
        }
    }
    
    void ChangeRangedAtkDamageValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.RangedAtkDamage];
        var newValue = ClampRangedAtkDamageBonus(old + delta);
        
        currentStatValues[(int) UnitStat.RangedAtkDamage] = newValue;
        
        if (old != newValue)
        {
            rangedAtkDamageBonus.Refresh();
        }
    }
    
    void ChangeRangedAtkSpeedValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.RangedAtkSpeed];
        var newValue = ClampRangedAtkSpeedBonus(old + delta);
        
        currentStatValues[(int) UnitStat.RangedAtkSpeed] = newValue;
        
        if (old != newValue)
        {
            rangedAtkSpeedBonus.Refresh();
        }
    }
    
    void ChangeRangedAtkRangeValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.RangedAtkRange];
        var newValue = ClampRangedAtkRangeBonus(old + delta);
        
        currentStatValues[(int) UnitStat.RangedAtkRange] = newValue;
        
        if (old != newValue)
        {
            rangedAtkRangeBonus.Refresh();
        }
    }
    
    void ChangeRangedReloadSpeedValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.RangedReloadSpeed];
        var newValue = ClampRangedReloadSpeedBonus(old + delta);
        
        currentStatValues[(int) UnitStat.RangedReloadSpeed] = newValue;
        
        if (old != newValue)
        {
            rangedReloadSpeedBonus.Refresh();
        }
    }
    
    void ChangeRangedMagazineSizeValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.RangedMagazineSize];
        // Floored at zero with no upper bound; accuracy below uses the same rule.
        var newValue = Mathf.Max(0f, old + delta);
        
        currentStatValues[(int) UnitStat.RangedMagazineSize] = newValue;
        
        if (old != newValue)
        {
            rangedMagazineBonus.Refresh();
        }
    }
    
    void ChangeRangedAccuracyValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.RangedAccuracy];
        var newValue = Mathf.Max(0f, old + delta);
        
        currentStatValues[(int) UnitStat.RangedAccuracy] = newValue;
        
        if (old != newValue)
        {
            rangedAccuracyBonus.Refresh();
        }
    }
    
    void ChangeDamageBonusValue(UnitStat stat, float delta)
    {
        var old = currentStatValues[(int) stat];
        // Floored at zero with no upper bound. The switch below only chooses which container to
        // refresh.
        var newValue = Mathf.Max(0f, old + delta);

        currentStatValues[(int) stat] = newValue;

        UnitStatContainer statContainer;
        
        switch (stat)
        {
            case UnitStat.PhysicalDamage:
                statContainer = physicalDamageBonus;
                break;
            case UnitStat.AcidDamage:
                statContainer =  acidDamageBonus;
                break;
            case UnitStat.ElectricDamage:
                statContainer = electricalDamageBonus;
                break;
            case UnitStat.FireDamage:
                statContainer = fireDamageBonus;
                break;
            case UnitStat.PoisonDamage:
                statContainer = poisonDamageBonus;
                break;
            case UnitStat.MentalDamage:
                statContainer = mentalDamageBonus;
                break;
            case UnitStat.IceDamage:
                statContainer = iceDamageBonus;
                break;
            // Used for any stat outside the seven damage types, which AddStatValue never passes
            // here.
            default:
                statContainer = physicalDamageBonus;
                break;
        }
        
        if (old != newValue)
        {
            statContainer.Refresh();
        }
    }
    
    void ChangeSightValue(float delta)
    {
        var old = currentStatValues[(int)UnitStat.Sight];
        // ClampSight floors sight at zero, e.g. sight 4 with delta -6 stores 0.
        var newValue = ClampSight(old + delta);
        
        currentStatValues[(int) UnitStat.Sight] = newValue;
        
        if (old != newValue)
        {
            sight.Refresh();
        }
    }
    
    void ChangeDodgeSpeedValue(float delta)
    {
        var old = currentStatValues[(int) UnitStat.DodgeSpeed];
        // The dodge stats and the money bonus are all floored at zero with no upper limit.
        var newValue = Mathf.Clamp(old + delta, 0, float.PositiveInfinity);
        
        currentStatValues[(int) UnitStat.DodgeSpeed] = newValue;
        
        if (old != newValue)
        {
            dodgeSpeed.Refresh();
        }
    }
    
    void ChangeDodgeDistanceValue(float delta)
    {
        var old = currentStatValues[(int) UnitStat.DodgeDistance];
        var newValue = Mathf.Clamp(old + delta, 0, float.PositiveInfinity);
        
        currentStatValues[(int) UnitStat.DodgeDistance] = newValue;
        
        if (old != newValue)
        {
            dodgeDistance.Refresh();
        }
    }
    
    void ChangeDodgeCooldownTimeValue(float delta)
    {
        var old = currentStatValues[(int) UnitStat.DodgeCooldownTime];
        var newValue = Mathf.Clamp(old + delta, 0, float.PositiveInfinity);
        
        currentStatValues[(int) UnitStat.DodgeCooldownTime] = newValue;
        
        if (old != newValue)
        {
            dodgeCooldown.Refresh();
        }
    }
    
    void ChangeMoneyInfoBonusValue(float delta)
    {
        var old = currentStatValues[(int) UnitStat.MoneyAndIntelligenceDropBonus];
        var newValue = Mathf.Clamp(old + delta, 0, float.PositiveInfinity);
        
        currentStatValues[(int) UnitStat.MoneyAndIntelligenceDropBonus] = newValue;
        
        if (old != newValue)
        {
            moneyInfoBonus.Refresh();
        }
    }

    /**
     * <summary>
     * Limits health if it's above health limit value.
     * Considers the delta of the last modifier. Should be refreshed if modifiers change
     * </summary>
     */
    void LimitHealthValue()
    {
        // Acts only when base plus modifier exceeds the limit. A non-negative modifier sets the
        // base to the limit. A negative one sets it to the limit minus the modifier, so the sum
        // lands on the limit: limit 100 with modifier -20 stores 120, which sums to 100.
        if (health.ValueUnclamped > healthLimit.Value)
        {
            var modifier = statValueModifiers[(int) UnitStat.Health];

            if (modifier >= 0)
            {
                currentStatValues[(int) UnitStat.Health] = healthLimit.Value;
            }
            else
            {
                currentStatValues[(int) UnitStat.Health] = healthLimit.Value - modifier;
            }

            // The refresh and CheckHealth run only when capping happened. CheckHealth here catches
            // a limit at or below zero.
            health.Refresh();
            
            CheckHealth();
        }
    }
    
    void LimitArmorValue()
    {
        // Uses the same capping rule as health. Armor is refreshed on every call, even when
        // nothing changed.
        if (armor.ValueUnclamped > armorLimit.Value)
        {
            var modifier = statValueModifiers[(int) UnitStat.Armor];

            if (modifier >= 0)
            {
                currentStatValues[(int) UnitStat.Armor] = armorLimit.Value;
            }
            else
            {
                currentStatValues[(int) UnitStat.Armor] = armorLimit.Value - modifier;
            }
        }

        armor.Refresh();
    }
    
    void LimitOxygenValue()
    {
        // Floors the base, not the total, at zero before the cap test. This step alone neither
        // refreshes nor checks; ChangeOxygenValue refreshes afterwards when the value changed.
        if(currentStatValues[(int) UnitStat.Oxygen] < 0)
        {
            currentStatValues[(int) UnitStat.Oxygen] = 0;
        }
         
         // Uses the same capping rule as health. CheckOxygen runs only after a cap.
         if(oxygen.ValueUnclamped > oxygenLimit.Value)
         {
             var modifier = statValueModifiers[(int) UnitStat.Oxygen];
 
             if(modifier >= 0)
             {
                 currentStatValues[(int) UnitStat.Oxygen] = oxygenLimit.Value;
             }
             else
             {
                 currentStatValues[(int) UnitStat.Oxygen] = oxygenLimit.Value - modifier;
             }
 
             oxygen.Refresh();
             
             CheckOxygen();
         }
    }
    
    void LimitEnergyValue()
    {
        // Floors the energy base at zero first, then applies the same cap rule as health,
        // refreshing only when capping happened.
        if(currentStatValues[(int) UnitStat.Energy] < 0)
        {
            currentStatValues[(int) UnitStat.Energy] = 0;
        }
        
        if (energy.ValueUnclamped > energyLimit.Value)
        {
            var modifier = statValueModifiers[(int) UnitStat.Energy];

            if (modifier >= 0)
            {
                currentStatValues[(int) UnitStat.Energy] = energyLimit.Value;
            }
            else
            {
                currentStatValues[(int) UnitStat.Energy] = energyLimit.Value - modifier;
            }

            energy.Refresh();
        }
    }
    
    /// <summary>
    /// Limits health below maximum
    /// </summary>
    float ClampHealth(float value)
    {
        // Caps only from above. Negative totals pass through so that CheckHealth can see them.
        if (value > healthLimit.Value)
        {
            return healthLimit.Value;
        }

        return value;
    }
    
    /// <summary>
    /// Limits maximum health at 0
    /// </summary>
    float ClampHealthLimit(float value)
    {
        // A health limit below zero reads as zero.
        if (value < 0)
        {
            return 0;
        }

        return value;
    }
    
    /// <summary>
    /// Does not limit health regeneration
    /// </summary>
    float ClampHealthRegeneration(float value)
    {
        // Health regeneration passes through unchanged in both directions.
        return value;
    }
    
    float ClampEnergy(float value)
    {
        // Caps at the limit and floors at zero, so a negative modifier never shows negative
        // energy.
        if (value > energyLimit.Value)
        {
            return energyLimit.Value;
        }
        
        if (value < 0)
        {
            return 0;
        }

        return value;
    }
    
    float ClampEnergyLimit(float value)
    {
        if (value < 0)
        {
            return 0;
        }

        return value;
    }
    
    float ClampEnergyRegeneration(float value)
    {
        return value;
    }
    
    float ClampMovementSpeed(float value)
    {
        // This floor is chosen by whether the manager was built from BasePlayerStats: 1 for that
        // case, 0 for all others.
        var limit = basePlayerStats != null ? 1f : 0;

        if (value < limit)
        {
            return limit;
        }

        return value;
    }
    
    float ClampMovementSpeedCoefficient(float value)
    {
        // Caps at 1 and floors at 0, so the coefficient always reads within 0..1.
        if (value > 1)
        {
            return 1;
        }

        if (value < 0)
        {
            return 0;
        }

        return value;
    }
    
    float ClampSlowdownCoefficient(float value)
    {
        if (value > 1)
        {
            return 1;
        }

        if (value < 0)
        {
            return 0;
        }

        return value;
    }
    
    protected float ClampSight(float value)
    {
        if (value < 0)
        {
            return 0;
        }

        return value;
    }
    
    float ClampMeleeAtkDamageBonus(float value)
    {
        return value;
    }
    
    float ClampMeleeAtkSpeedBonus(float value)
    {
        return value;
    }
    
    float ClampMeleeAtkRangeBonus(float value)
    {
        return value;
    }
    
    float ClampRangedAtkDamageBonus(float value)
    {
        return value;
    }
    
    float ClampRangedAtkSpeedBonus(float value)
    {
        return value;
    }
    
    float ClampRangedAtkRangeBonus(float value)
    {
        return value;
    }
    
    float ClampRangedReloadSpeedBonus(float value)
    {
        return value;
    }
    
    protected virtual float ClampValueOnStat(float v, UnitStat stat)
    {
        // In this class only GetStatTotalValue calls this. Stats with no case, such as armor,
        // oxygen, dodge and the damage bonuses, are returned unchanged.
        switch (stat)
        {
            case UnitStat.Health:
                return ClampHealth(v);
            case UnitStat.HealthLimit:
                return ClampHealthLimit(v);
            case UnitStat.HealthRegeneration:
                return ClampHealthRegeneration(v);
            case UnitStat.Energy:
                return ClampEnergy(v);
            case UnitStat.EnergyLimit:
                return ClampEnergyLimit(v);
            case UnitStat.EnergyRegeneration:
                return ClampEnergyRegeneration(v);
            case UnitStat.MovementSpeed:
                return ClampMovementSpeed(v);
            case UnitStat.MovementSpeedCoefficient:
                return ClampMovementSpeedCoefficient(v);
            case UnitStat.SlowdownCoefficient:
                return ClampSlowdownCoefficient(v);
            case UnitStat.Sight:
                return ClampSight(v);
            case UnitStat.MeleeAtkDamage:
                return ClampMeleeAtkDamageBonus(v);
            case UnitStat.MeleeAtkSpeed:
                return ClampMeleeAtkSpeedBonus(v);
            case UnitStat.MeleeAtkRange:
                return ClampMeleeAtkRangeBonus(v);
            case UnitStat.RangedAtkDamage:
                return ClampRangedAtkDamageBonus(v);
            case UnitStat.RangedAtkSpeed:
                return ClampRangedAtkSpeedBonus(v);
            case UnitStat.RangedAtkRange:
                return ClampRangedAtkRangeBonus(v);
            case UnitStat.RangedReloadSpeed:
                return ClampRangedReloadSpeedBonus(v);
            default:
                return v;
        }
    }

    protected void PushHealthToLimit()
    {
        // Sets base health to the limit container's value and ignores the health modifier.
        // healthLimit must be refreshed first, as the player constructor does.
        currentStatValues[(int)UnitStat.Health] = healthLimit.Value;
        health.Refresh();
    }

    protected void PushEnergyToLimit()
    {
        // Sets base energy to the refreshed energy limit, ignoring the energy modifier, just as
        // the health push does.
        currentStatValues[(int)UnitStat.Energy] = energyLimit.Value;
        energy.Refresh();
    }

    #endregion

    #region Public

    public UnitStatContainer GetStatContainerByType(UnitStat type)
    {
        // Returns null for stats without a case, including the two coefficients, time to live and
        // every bonus container, so callers need a null check.
        switch (type)
        {
            case UnitStat.Health:
                return health;
            case UnitStat.HealthLimit:
                return healthLimit;
            case UnitStat.HealthRegeneration:
                return healthRegeneration;
            case UnitStat.Energy:
                return energy;
            case UnitStat.EnergyLimit:
                return energyLimit;
            case UnitStat.EnergyRegeneration:
                return energyRegeneration;
            case UnitStat.MovementSpeed:
                return movementSpeed;
            case UnitStat.Sight:
                return sight;
            case UnitStat.Armor:
                return armor;
            case UnitStat.ArmorLimit:
                return armorLimit;
            case UnitStat.DodgeSpeed:
                return dodgeSpeed;
            case UnitStat.DodgeDistance:
                return dodgeDistance;
            case UnitStat.DodgeCooldownTime:
                return dodgeCooldown;
            case UnitStat.Oxygen:
                return oxygen;
            case UnitStat.OxygenLimit:
                return oxygenLimit;
            default:
                return null;
        }
    }

    #endregion

    #region Events

    protected void InvokeOnGetPhysicalDamage()
    {
        // C# lets only the declaring class raise an event, so these protected wrappers let
        // subclasses raise the damage and death events.
        OnGetPhysicalDamage?.Invoke();
    }

    protected void InvokeOnDamageFromRangedAttack()
    {
        OnDamageFromRangedAttack?.Invoke();
    }
    
    protected void InvokeOnDieEvents()
    {
        OnDie?.Invoke();
    }
    #endregion
}
