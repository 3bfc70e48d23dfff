/*
 * Extends the unit stat system for the player with a mind stat, its limit and its regeneration. It
 * routes incoming damage through resists, armor and trauma effects, and it blocks health loss
 * while the player is invulnerable. Mind values live in currentStatValues and each change path
 * refreshes their containers. When mind reaches zero, the death reason becomes Mental and the die
 * events fire. The reset and profile methods reload base stats and then refill or restore the main
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerStatsManager : UnitStatsManager {
    private TraumaSettings playerTraumaSettings;
    private UnitPlayer     player;
    public  UnitStatContainer mind;
    public  UnitStatContainer mindLimit;
    public  UnitStatContainer mindRegeneration;

    public event Action<float> OnArmorChanged;
    public event Action<float> OnOxygenChanged;
    public event Action        OnMindDamage;

    /// <summary>
    /// Mind starts full at its limit. The trauma settings are read from the current character once,
    /// here.
    /// </summary>
    public PlayerStatsManager(BasePlayerStats basePlayerStats, List<DamageResist> baseDamageResists,
        UnitPlayer playerHero) : base(basePlayerStats, baseDamageResists) {
        player = playerHero;
        playerTraumaSettings = PlayerManager.Inst.CurrentCharacterTraumaSettings;
        PushMindToLimit();
    }

    protected override void Update() {
        // Positive regeneration is added only while mind is below its limit. Negative regeneration
        // is always applied, so it can drain mind toward a mental death.
        float value = mindRegeneration.Value;
        if (value > 0 && mind.Value < mindLimit.Value || value < 0) {
            AddStatValue(UnitStat.Mind, value);
        }

        base.Update();
    }

    public override void SetStatValueModifiers(float[] newStatValueModifiers) {
        base.SetStatValueModifiers(newStatValueModifiers);
        // For each index whose stored modifier differs from the new one, the modifier is stored
        // and the matching mind container is refreshed. A lower Mind modifier checks for mental
        // death and raises OnMindDamage. A lower MindLimit modifier re-caps mind and raises
        // OnMindDamage only if mind actually fell.
        for (int i = 0; i < newStatValueModifiers.Length; i++) {
            float oldValue = statValueModifiers[i];
            float newValue = newStatValueModifiers[i];
            if (oldValue != newValue) {
                statValueModifiers[i] = newValue;
                switch ((UnitStat)i) {
                    case UnitStat.Mind:
                        mind.Refresh();
                        if (newValue < oldValue) {
                            CheckMind();
                            OnMindDamage?.Invoke();
                        }

                        break;
                    case UnitStat.MindLimit:
                        float oldMind = mind.Value;
                        mindLimit.Refresh();
                        if (newValue < oldValue) {
                            LimitMindValue();
                            if (mind.Value < oldMind) {
                                OnMindDamage?.Invoke();
                            }
                        }

                        break;
                    case UnitStat.MindRegeneration:
                        mindRegeneration.Refresh();
                        break;
                }
            }
        }
    }

    protected override void RefreshAllStats() {
        base.RefreshAllStats();
        mind.Refresh();
        mindLimit.Refresh();
        mindRegeneration.Refresh();
    }

    protected override void CreateStatsContainers() {
        base.CreateStatsContainers();
        mind = new UnitStatContainer(this, UnitStat.Mind);
        mindLimit = new UnitStatContainer(this, UnitStat.MindLimit);
        mindRegeneration = new UnitStatContainer(this, UnitStat.MindRegeneration);
    }


    public override void ResolveGetDamage(DamageType type, DamageMethod method, float value) {
        // Damage arrives as a negative number. Positive input, zero after resists, or a positive
        // result after resists applies nothing.
        if (value > 0) {
            Debug.LogError("Damage value is positive for unit");
            return;
        }

        float damageAfterResist = GetDamageValueUsingResists(type, method, value);
        if (damageAfterResist == 0) {
            return;
        }

        if (damageAfterResist > 0) {
            Debug.LogError("Resist gave positive damage value for unit");
            return;
        }

        // The death reason is recorded from the damage type before any stat changes.
        reasonDeath = new ReasonDeath(type);

        if (type == DamageType.Physical) InvokeOnGetPhysicalDamage();
        if (method == DamageMethod.Ranged) InvokeOnDamageFromRangedAttack();

        switch (type) {
            case DamageType.Physical:
                float armor = GetStatTotalValue(UnitStat.Armor, false);
                float unresisted = damageAfterResist;
                // Armor absorbs physical damage first. Damage -30 with armor 20 spends all 20
                // armor and passes -10 to health. With armor 30 the armor is spent and health is
                // untouched. With armor 50 the armor just drops to 20.
                if (armor > 0) {
                    if (armor > Mathf.Abs(damageAfterResist)) {
                        AddStatValue(UnitStat.Armor, damageAfterResist);
                        return;
                    }
                    else {
                        unresisted = (-damageAfterResist - armor) * -1;
                        AddStatValue(UnitStat.Armor, -armor);
                    }
                }

                if (unresisted != 0) {
                    AddStatValue(UnitStat.Health, unresisted);
                }

                break;
            case DamageType.Oxygen:
                AddStatValue(UnitStat.Oxygen, damageAfterResist);
                break;
            // Any type other than Physical and Oxygen hits health directly.
            default:
                AddStatValue(UnitStat.Health, damageAfterResist);
                break;
        }
    }

    public override void AddStatValue(UnitStat stat, float value) {
        // Zero changes are ignored. After the base class applies a change, the mind stats are
        // routed to their own change methods.
        if (value != 0) {
            base.AddStatValue(stat, value);
            switch (stat) {
                case UnitStat.Mind:
                    ChangeMindValue(value);
                    break;
                case UnitStat.MindLimit:
                    ChangeMindLimitValue(value);
                    break;
                case UnitStat.MindRegeneration:
                    ChangeMindRegenerationValue(value);
                    break;
            }
        }
    }

    protected override void SetPlayerBaseStatsDictionary() {
        base.SetPlayerBaseStatsDictionary();
        // Mind starts from the base stats, and regeneration starts at zero.
        currentStatValues[(int)UnitStat.Mind] = basePlayerStats.mind;
        currentStatValues[(int)UnitStat.MindLimit] = basePlayerStats.mindLimit;
        currentStatValues[(int)UnitStat.MindRegeneration] = 0;
    }

    protected override void ChangeHealthValue(float delta) {
        if (delta < 0) {
            // Health loss is ignored entirely, trauma rolls included, while the player is
            // invulnerable or debug invulnerability is on.
            if (player.IsInvulnerable || UnitPlayer.debugInvulnerability) {
                return;
            }
        }

        if (delta < 0) {
            // A hit can cause trauma only if it is at least minDamageThreshold percent of the
            // health limit; limit 200 with threshold 10 needs 20 damage. A traumaChance dice roll
            // then picks a random effect, which is copied and applied at the player's center.
            float thresholdDamage = healthLimit.Value * (playerTraumaSettings.minDamageThreshold / 100f);
            if (playerTraumaSettings.traumaEffects.Count > 0 &&
                -delta >= thresholdDamage &&
                RandomHelper.Dice(playerTraumaSettings.traumaChance)) {
                int index = UnityEngine.Random.Range(0, playerTraumaSettings.traumaEffects.Count);
                GlobalEffectsContainer effect = playerTraumaSettings.traumaEffects[index].GetCopy();
                player.SetEffect(effect, player.Center);
            }
        }

        base.ChangeHealthValue(delta);
    }

    protected override void ChangeArmorValue(float delta) {
        base.ChangeArmorValue(delta);
        OnArmorChanged?.Invoke(delta);
    }

    protected override void ChangeOxygenValue(float delta) {
        // With a positive OxygenLeak modifier, oxygen loss is not applied here but handed to
        // OnOxygenChanged. Gains always go through the base class.
        if (delta < 0 && statValueModifiers[(int)UnitStat.OxygenLeak] > 0) {
            OnOxygenChanged(delta);
        }
        else {
            base.ChangeOxygenValue(delta);
        }
    }

    protected override void ChangeHealthLimitValue(float delta) {
        if (delta < 0) {
            // Health limit reductions are blocked under invulnerability in the same way as health
            // loss.
            if (player.IsInvulnerable || UnitPlayer.debugInvulnerability) {
                return;
            }
        }

        base.ChangeHealthLimitValue(delta);
    }

    protected override float ClampValueOnStat(float v, UnitStat stat) {
        // Mind is capped only from above, by its limit. The limit is floored at zero, and
        // regeneration is not clamped.
        switch (stat) {
            case UnitStat.Mind:
                return ClampMind(v);
            case UnitStat.MindLimit:
                return ClampMindLimit(v);
            case UnitStat.MindRegeneration:
                return ClampMindRegeneration(v);
            default:
                v = base.ClampValueOnStat(v, stat);
                return v;
        }
    }

    protected override void LimitValues() {
        base.LimitValues();
        LimitMindValue();
    }

    public float GetStatBaseValue(UnitStat stat) {
        if (basePlayerStats != null) {
            return basePlayerStats.GetValueOfType(stat);
        }

        return 0;
    }

    public void ResetPlayerStats(BasePlayerStats basePlayerStats, List<DamageResist> baseDamageResists) {
        // The steps run in order: base values are reloaded, containers refreshed, values limited
        // and then refilled to their limits. Last, the death reason is reset to Wounds.
        this.basePlayerStats = basePlayerStats;
        allDamageResists = baseDamageResists;
        SetPlayerBaseStatsDictionary();
        RefreshAllStats();
        LimitValues();
        PushMainValuesToLimits();
        reasonDeath = new ReasonDeath(DeathReasons.Wounds);
    }

    public void PushMainValuesToLimits() {
        // Health is not refilled for the MummyPrologue character type.
        if (player.charType != CharacterType.MummyPrologue) {
            PushHealthToLimit();
        }

        PushEnergyToLimit();
        PushMindToLimit();
    }

    public void SetMainStatsValuesFromProfile() {
        Vector3 statValues = PlayerProfileController.CurrentCharacterData.mainStatsValues;
        // A zero vector counts as no saved values, so only the debug overrides apply.
        if (statValues == Vector3.zero) {
            SetDebugValues();
            return;
        }

        SetStatValue(UnitStat.Health, statValues.x);
        SetStatValue(UnitStat.Energy, statValues.y);
        SetStatValue(UnitStat.Mind,   statValues.z);
        // The mind container is refreshed after the new stored values are written.
        mind.Refresh();
        SetDebugValues();
    }

    private void SetDebugValues() {
        // Only positive debug start values override the current ones.
        if (Config.debug.StartHealth > 0) {
            SetStatValue(UnitStat.Health, Config.debug.StartHealth);
        }

        if (Config.debug.StartEnergy > 0) {
            SetStatValue(UnitStat.Energy, Config.debug.StartEnergy);
        }

        if (Config.debug.StartMind > 0) {
            SetStatValue(UnitStat.Mind, Config.debug.StartMind);
            mind.Refresh();
        }
    }



    /// <summary>
    /// Mind at or below zero sets a Mental death reason and fires the die events.
    /// </summary>
    protected void CheckMind() {
        if (mind.Value <= 0) {
            reasonDeath = new ReasonDeath(DeathReasons.Mental);
            InvokeOnDieEvents();
        }
    }

    protected void LimitMindValue() {
        // Compares the unclamped mind value against the limit. When the Mind modifier is negative,
        // the stored value becomes the limit minus the modifier, so limit 100 with modifier -20
        // gives 120.
        if (mind.ValueUnclamped > mindLimit.Value) {
            float current = statValueModifiers[(int)UnitStat.Mind];
            if (current >= 0) {
                currentStatValues[(int)UnitStat.Mind] = mindLimit.Value;
            }
            else {
                currentStatValues[(int)UnitStat.Mind] = mindLimit.Value - current;
            }

            mind.Refresh();
            CheckMind();
        }
    }

    protected void PushMindToLimit() {
        // Refills the stored mind to the limit's current value and refreshes its container.
        currentStatValues[(int)UnitStat.Mind] = mindLimit.Value;
        mind.Refresh();
    }

    private float ClampMind(float value) {
        if (value > mindLimit.Value) return mindLimit.Value;
        return value;
    }

    protected float ClampMindLimit(float value) {
        if (value < 0) return 0;
        return value;
    }

    protected float ClampMindRegeneration(float value) {
        return value;
    }

    protected void ChangeMindValue(float delta) {
        // Mind loss is ignored inside a safe zone, but gains still apply.
        if (delta < 0 && player.IsInSafeZone)
            return;
        float old = currentStatValues[(int)UnitStat.Mind];
        float res = old + delta;
        currentStatValues[(int)UnitStat.Mind] = res;
        // The new value is capped to the limit and checked for mental death before the comparison,
        // so OnMindDamage fires only when the stored value actually dropped.
        LimitMindValue();
        CheckMind();
        res = currentStatValues[(int)UnitStat.Mind];
        if (old != res) {
            mind.Refresh();
            if (res < old) {
                OnMindDamage?.Invoke();
            }
        }
    }

    protected void ChangeMindLimitValue(float delta) {
        if (delta < 0 && player.IsInSafeZone)
            return;
        float old = currentStatValues[(int)UnitStat.MindLimit];
        // The limit cannot fall below zero, and mind is re-capped to the new limit. A lower limit
        // also checks for mental death and raises OnMindDamage.
        float res = ClampMindLimit(old + delta);
        currentStatValues[(int)UnitStat.MindLimit] = res;
        LimitMindValue();

        if (res != old) {
            mindLimit.Refresh();
            if (res < old) {
                CheckMind();
                OnMindDamage?.Invoke();
            }
        }
    }

    protected void ChangeMindRegenerationValue(float delta) {
        // Regeneration has no bounds, and its container is refreshed only when the value actually
        // changes.
        float old = currentStatValues[(int)UnitStat.MindRegeneration];
        float res = ClampMindRegeneration(old + delta);
        currentStatValues[(int)UnitStat.MindRegeneration] = res;

        if (res != old) {
            mindRegeneration.Refresh();
        }
    }
}
