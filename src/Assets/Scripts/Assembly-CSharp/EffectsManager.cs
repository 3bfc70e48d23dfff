/*
 * Keeps the list of special effects active on one unit and turns them, together with equipped-item
 * passives and unlocked perk multipliers, into per-stat modifiers pushed to the stat manager on
 * each GlobalTime update. New effects enter through SetEffect or inventory events and pass the
 * immunity and replacement checks in AddEffect. Accepted effects then get stop handlers that drop
 * them from the list and tear down their animation, sound and visual entries. Initialize must run
 * before Update, since it allocates the modifier array and fills the immunity tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Localization;
using Sounds;
using InventorySystem;
using GamePlayEvents;
using PaperDolls;
using static PlayerState;

public class EffectsManager {
	/// <summary>
	/// When true, Update returns at once, so the stat manager keeps the modifiers from the last
	/// unpaused frame.
	/// </summary>
	private bool isPause;

	public void SetPause(bool isPause) {
		this.isPause = isPause;
	}

	/// <summary>
	/// Unsubscribing before subscribing keeps Update registered once even if OnEnable runs
	/// repeatedly. Only player units touch the inventory here, so enemies may leave it null.
	/// </summary>
	public void OnEnable() {
		GlobalTime.onUpdate -= Update;
		GlobalTime.onUpdate += Update;
		if (unit.type == UnitType.Player) {
			AddListeners();
			inventory.ItemUseHandler = CheckEffect;
		}
	}

	/// <summary>
	/// Inventory hooks are removed only when an inventory is assigned; the ItemUseHandler set on
	/// enable is left in place.
	/// </summary>
	public void OnDisable() {
		if (inventory != null) {
			inventory.OnUseItem -= ResolveOnUseEffects;
			inventory.OnPickUpEffect -= ResolveOnPickUpEffects;
		}
		GlobalTime.onUpdate -= Update;
	}

	public void OnDestroy() {
		StopAllEffectsOnDestroy();
	}

	/// <summary>
	/// Rebuilds the per-frame modifiers from scratch. It zeroes every stat slot, adds each active
	/// effect's contribution, then adds equipped passives and perk bonuses, and hands the totals to
	/// the stat manager. Without the reset, the += steps below would make the modifiers grow every
	/// frame.
	/// </summary>
	public void Update() {
		if (isPause) return;
		for (int i = 0; i < UnitStatHelper.StatCount; i++)
			newStatValueModifiers[i] = 0;

		for (int i = 0; i < allEffects.Count; i++) {
			ISpecialEffect effect = allEffects[i];
			GlobalEffectsContainer container;
			// A global container is not resolved itself; each of its sub-effects is resolved as if
			// it were a top-level effect.
			if ((container = effect as GlobalEffectsContainer) != null) {
				foreach (ISpecialEffect subEffect in container.GetAllEffects())
					ResolveEffect(subEffect);
			} else {
				ResolveEffect(effect);
			}
		}

		ResolvePassiveEffects();
		ResolvePerksModifiersEffects();
		unitStatsManager.SetStatValueModifiers(newStatValueModifiers);
	}

	/// <summary>
	/// Effects without a simple container contribute nothing. A negative value on a player
	/// refreshes its last hit position before the value is applied. Damage goes to the stat
	/// manager's damage path, and periodic damage is damped by the unit first. Every other effect
	/// goes through ResolveSimpleEffectContainer.
	/// </summary>
	private void ResolveEffect(ISpecialEffect effect) {
		SimpleEffectContainer container = effect.GetSimpleEffectContainer();
		if (container == null)
			return;

		UnitPlayer player = unit as UnitPlayer;
		if ((player != null) && (container.value < 0))
			player.UpdateLastHitPositionForSpecialEffect();

		if (effect is Damage) {
			Damage damage = effect as Damage;
			if (damage.isPeriodic)
				unit.DampSimpleEffectContainerDamage(container);
			unitStatsManager.ResolveGetDamage(damage.type, damage.method, container.value);
		} else {
			ResolveSimpleEffectContainer(container);
		}
	}

	/// <summary>
	/// Returns the live list, not a copy, so callers that add or remove entries change what Update
	/// resolves.
	/// </summary>
	public List<ISpecialEffect> GetAllEffects() {
		return allEffects;
	}

	/// <summary>
	/// Returns null without an inventory. Otherwise it refills and returns the same shared list on
	/// each call, with one entry per OnHit effect on equipped clothes. The cast to Damage yields
	/// null for any other effect type, and that null is added as it is.
	/// </summary>
	public List<Damage> GetAllOnHitEffects() {
		if (inventory == null)
			return null;       
		onHitEffects.Clear();

		foreach (Slot slot in inventory.Equip.slots) {
			if ((slot == null) || (slot.Item == null) || (slot.Item.data == null))
				continue;

			ClothesData clothesData = slot.Item.data as ClothesData;
			if ((clothesData == null) || (clothesData.effectsCount == 0))
				continue;

			foreach (var effect in clothesData.effects) {
				if ((effect.activationType == EffectActivationType.OnHit) && (effect.effectFactory != null))
					onHitEffects.Add(effect.effectFactory.GetEffect(1) as Damage);
			}
		}
		return onHitEffects;
	}

	/// <summary>
	/// Includes only entries whose global name is not Common and that are GlobalEffectsContainer
	/// instances. Each one is added through GetCopy rather than as the live instance.
	/// </summary>
	public List<GlobalEffectsContainer> GetGlobalEffects() {
		List<GlobalEffectsContainer> globalEffects = new List<GlobalEffectsContainer>();
		foreach (ISpecialEffect effect in allEffects) {
			if (effect.GetGlobalEffectName() != GlobalEffectName.Common) {
				GlobalEffectsContainer container = effect as GlobalEffectsContainer;
				if (container != null)
					globalEffects.Add(container.GetCopy());
			}
		}
		return globalEffects;
	}

	/// <summary>
	/// Combines names with bitwise OR, treating GlobalEffectName as flags. For example, active
	/// containers named BrokenArm and Parasite yield BrokenArm | Parasite. The mask starts at 0, so
	/// with no such container the result is 0.
	/// </summary>
	public GlobalEffectName GetGlobalEffectsMask() {
		GlobalEffectName mask = 0;
		foreach (ISpecialEffect effect in allEffects) {
			if (effect.GetGlobalEffectName() != GlobalEffectName.Common) {
				GlobalEffectsContainer container = effect as GlobalEffectsContainer;
				if (container != null)
					mask = mask | container.name;
			}
		}
		return mask;
	}

	/// <summary>
	/// Rebuilds the shared allPassiveEffects list from the InEquip effects of every equipped
	/// IEquippable item whose passive type matches. Non-players get the shared empty list. A
	/// non-empty result is returned as a new list so the next call's Clear cannot empty it. An
	/// empty result is the shared list itself, which callers here only count.
	/// </summary>
	public List<IPassiveEffect> GetPassiveEffects(PassiveEffectType type) {
		if (allPassiveEffects == null) {
			allPassiveEffects = new List<IPassiveEffect>();
		} else {
			allPassiveEffects.Clear();
		}

		if (unit.type != UnitType.Player)
			return allPassiveEffects;

		foreach (Slot slot in inventory.Equip.slots) {
			if (slot.Item == null)
				continue;

			IEquippable equippable = slot.Item.data as IEquippable;
			if (equippable == null)
				continue;

			EffectContainer[] effects = equippable.GetAllEffects();
			// Only the first GetEffectsCount entries of the effects array are treated as active.
			int activeEffectsCount = equippable.GetEffectsCount();
			for (int i = 0; i < activeEffectsCount; i++) {
				EffectContainer effect = effects[i];
				if (effect.activationType == EffectActivationType.InEquip) {
					IPassiveEffect passiveEffect = effect.passiveEffectFactory.GetEffect();
					if ((passiveEffect != null) && (passiveEffect.GetPassiveEffectType() == type))
						allPassiveEffects.Add(passiveEffect);
				}
			}
		}

		if (allPassiveEffects.Count > 0) {
			return new List<IPassiveEffect>(allPassiveEffects);
		}
		else return allPassiveEffects;
	}

	/// <summary>
	/// Call this once per instance, because FillEffectImmunityDictionary uses Dictionary.Add, which
	/// throws on a key that is already present. The immediate Update call makes the stat modifiers
	/// valid before the first GlobalTime tick.
	/// </summary>
	public void Initialize() {
		newStatValueModifiers = new float[UnitStatHelper.StatCount];
		if (unit.type == UnitType.Player) {
			ResolvePassiveEffects();
			ResolvePerksModifiersEffects();
			inventory.ItemUseHandler = CheckEffect;
		} else if (unit.type == UnitType.Enemy) {
			unitEnemy = unit as UnitEnemy;
			if (unitEnemy != null) {
				enemyTransform = unit.transform;
			}
		}
		FillEffectImmunityDictionary();
		Update();
		GlobalTime.onUpdate += Update;
		if (unit.type == UnitType.Player) {
			AddListeners();
		}
	}

	/// <summary>
	/// A coroutine cannot be started on an inactive GameObject, so inactive units are cleared at
	/// once. Active units are cleared after WaitExecuteRemoveAll waits one frame. Effects that
	/// cannot be cancelled stay in either case.
	/// </summary>
	public void RemoveAll() {
		if (unit == null)
			return;
		if (!unit.gameObject.activeInHierarchy) {
			HardRemoveAllEffects();
            return;
        }
		unit.StartCoroutine(WaitExecuteRemoveAll());
	}

	/// <summary>
	/// Works like RemoveAll, but GlobalEffectsContainer entries are kept.
	/// </summary>
	public void RemoveAllExceptGlobal() {
		if (unit == null)
			return;
		if (!unit.gameObject.activeInHierarchy) {
			HardRemoveAllEffects(true);
			return;
		}
		unit.StartCoroutine(WaitExecuteRemoveAll(true));
	}

	/// <summary>
	/// Common is never stopped through here. Only the first active effect with the given global
	/// name is stopped, and its removal from allEffects is left to its stop handlers.
	/// </summary>
	public void RemoveGlobalEffect(GlobalEffectName globalEffectName) {
		if (globalEffectName == GlobalEffectName.Common)
			return;
		ISpecialEffect effect = allEffects.Find(x => x.GetGlobalEffectName() == globalEffectName);
		if (effect != null)
			effect.Stop();
	}

	/// <summary>
	/// Walks a snapshot backwards, stopping and removing every global container whose name is not
	/// in exceptions. Effects that are not containers are kept. An empty exceptions array removes
	/// every container.
	/// </summary>
	public void RemoveGlobalEffectsExceptListed(GlobalEffectName[] exceptions) {
		ISpecialEffect[] effects = allEffects.ToArray();
		for (int i = effects.Length - 1; i >= 0; i--) {
			ISpecialEffect effect = effects[i];
			if (effect == null)
				continue;
			GlobalEffectsContainer container = effect as GlobalEffectsContainer;
			if (container != null && Array.IndexOf(exceptions, container.GetGlobalEffectName()) <= -1) {
				container.Stop();
				allEffects.Remove(container);
			}
		}
	}

	/// <summary>
	/// None and Improvement types are ignored. Without removeAll, only the first match is stopped.
	/// With removeAll, every match is stopped, iterating a snapshot because stop handlers edit
	/// allEffects.
	/// </summary>
	public void RemoveCommonEffect(EffectVisualType type, bool removeAll = false) {
		if ((type == EffectVisualType.None) || (type == EffectVisualType.Improvement))
			return;
		if (!removeAll) {
			ISpecialEffect effect = allEffects.Find(x => x.GetEffectVisualType() == type);
			if (effect != null) {
				effect.Stop();
			}
		} else {
			foreach (ISpecialEffect effect in allEffects.ToArray()) {
				if (effect.GetEffectVisualType() == type)
					effect.Stop();
			}
		}
	}

	/// <summary>
	/// Stops at most one effect of each damaging type and one Debuff, since RemoveCommonEffect is
	/// called without removeAll.
	/// </summary>
	public void RemoveNegativeEffects() {
		foreach (EffectVisualType type in damagingEffects)
			RemoveCommonEffect(type);
		RemoveCommonEffect(EffectVisualType.Debuff);
	}

	/// <summary>
	/// AddEffect runs first and may reject the effect or stop the one it replaces. Only accepted
	/// effects get stop handlers and are then begun, announced, animated, voiced and registered
	/// with the visual system. The list-removal handler is attached before Begin, so it is in place
	/// whenever the effect stops.
	/// </summary>
	public void SetEffect(ISpecialEffect effect) {
		if (unit == null)
			return;
		if (effect == null) {
			Debug.LogError("Прошёл пустой специальный эффект. На ком то из " + ZoneManager.Instance.actualLocation.Name + " комнаты забыли настроить.");
			return;
		}
		if (!AddEffect(effect))
			return;
		effect.OnEffectStop = (Action<ISpecialEffect>)Delegate.Combine(effect.OnEffectStop, new Action<ISpecialEffect>(RemoveEffectFromActiveList));
		if (vfxSystem != null)
			effect.OnEffectStop = (Action<ISpecialEffect>)Delegate.Combine(effect.OnEffectStop, new Action<ISpecialEffect>(vfxSystem.RemoveEffect));
		effect.Begin(unit, effect is GlobalEffectsContainer);
		CallAddSpecialEffect(effect);
		AddEffectAnimation(effect);
		PlayEffectSound(effect);
		if (vfxSystem != null)
			vfxSystem.AddEffect(effect);
	}

	/// <summary>
	/// Returns -1 when no parasite effect is present. The cached parasite is reused while it
	/// reports itself active. Otherwise the list is scanned again, and the first ParasiteEffect
	/// found replaces the cache.
	/// </summary>
	public int GetRemainingParasiteTime() {
		if ((currentParasiteEffect != null) && currentParasiteEffect.IsActive())
			return currentParasiteEffect.GetRemainingTime();

		foreach (ISpecialEffect effect in allEffects) {
			ParasiteEffect parasite = effect as ParasiteEffect;
			if (parasite != null) {
				currentParasiteEffect = parasite;
				return parasite.GetRemainingTime();
			}
		}
		return -1;
	}

	/// <summary>
	/// Only GlobalEffectsContainer entries are checked, so a non-container effect that reports the
	/// same global name does not count.
	/// </summary>
	public bool IsGlobalEffect(GlobalEffectName gen) {
		foreach (ISpecialEffect effect in allEffects) {
			GlobalEffectsContainer container = effect as GlobalEffectsContainer;
			if (container != null && container.GetGlobalEffectName() == gen)
				return true;
		}
		return false;
	}

	/// <summary>
	/// True if any active container's name appears in list; an empty list gives false.
	/// </summary>
	public bool IsGlobalEffects(GlobalEffectName[] list) {
		foreach (ISpecialEffect effect in allEffects) {
			GlobalEffectsContainer container = effect as GlobalEffectsContainer;
			if (container != null && Array.IndexOf(list, container.GetGlobalEffectName()) > -1)
				return true;
		}
		return false;
	}

	/// <summary>
	/// A null effect logs an error and counts as not damaging.
	/// </summary>
	public static bool IsDamaging(ISpecialEffect effect) {
		if (effect == null) {
			Debug.LogError("Effect is null");
			return false;
		}
		EffectVisualType effectType = effect.GetEffectVisualType();
		foreach (EffectVisualType type in damagingEffects) {
			if (effectType == type)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Uses the same unsubscribe-then-subscribe pattern as OnEnable, so repeated calls never double
	/// the inventory handlers.
	/// </summary>
	private void AddListeners() {
		inventory.OnUseItem -= ResolveOnUseEffects;
		inventory.OnUseItem += ResolveOnUseEffects;
		inventory.OnPickUpEffect -= ResolveOnPickUpEffects;
		inventory.OnPickUpEffect += ResolveOnPickUpEffects;
	}

	/// <summary>
	/// Decides whether newEffect may be added and, if so, adds it, possibly stopping an effect it
	/// replaces. Dead units take nothing. The checks run in order: passive immunity, character
	/// immunity flags with a throttled message, amulet immunity, then trauma immunity from amulets.
	/// Any hit rejects the effect.
	/// </summary>
	private bool AddEffect(ISpecialEffect newEffect) {
		if (unit.isDead) {
			return false;
		}
		// Не добавляем негативные эффекты неподходящим юнитам
		EffectVisualType effectType = newEffect.GetEffectVisualType();
		if (IsImmuneToHarmEffectsFromPassiveImmunity(effectType)) {
			return false;
		}
		if (IsImmuneToHarmEffectsFromCharacterResists(effectType)) {
			IVFXTextColor container = VFXTextHelper.GetVFXColorTextContainer(effectType);
			if (container.IdTextDecl != 0) {
				string text = LocalizationManager.GetText(ImmuneToStrId) + " " + LocalizationManager.GetText(container.IdTextDecl);
				ShowImmunityMessage(text, container.TextColor, effectToImmunity[effectType]);				
			}
			return false;
		}
		if (IsImmuneToHarmEffectsFromAmulets(effectType)) {
			return false;
		}
		if (IsImmuneToTraumaEffectsFromAmulets(newEffect.GetGlobalEffectName())) {
			return false;
		}
		// For damage, character immunity or a total resist of 100 rejects it. Damage with duration
		// below 1 is added without looking at existing effects. Longer damage stops the first
		// cancellable same-type effect with durationTime above 1 and takes its place. If none
		// qualifies, it is added alongside the others.
		Damage damage = newEffect as Damage;
		if (damage != null) {
			if (IsImmuneToDamageFromCharacterResists(damage)) {
				IVFXTextColor container = VFXTextHelper.GetVFXColorTextContainer(DamageToEffectHelper.GetEffectType(damage.type));
				if (container.IdTextDecl != 0) {
					string text = LocalizationManager.GetText(ImmuneToStrId) + " " + LocalizationManager.GetText(container.IdTextDecl);
					ShowImmunityMessage(text, container.TextColor, damageToImmunity[damage.type]);					
				}
				return false;
            }
			if (IsImmuneToDamageFromAmulets(damage)) {
				return false;
			}
			if (damage.duration < 1) {
				allEffects.Add(damage);
				return true;
			}
            // FindAll returns a new list, so stopping an effect inside this loop does not disturb
            // the iteration.
            foreach (ISpecialEffect effect in allEffects.FindAll(x => x.GetEffectVisualType() == effectType)) {
				IDurationEffect durationEff = effect as IDurationEffect;
				if (durationEff == null) {
					Debug.LogError("Effect with duration >= 1 is not an IDurationEffect");
					return false;
				}
                if ((durationEff.durationTime > 1) && (effect.CanBeCancelled())) {
                    effect.Stop();
					allEffects.Add(newEffect);
					return true;
                }
            }
			allEffects.Add(newEffect);
			return true;
		}
		// For improvements, an active non-equip ModifyStat on the same stat is stopped and
		// replaced. If only buffs on other stats exist, the new one is added next to them. With no
		// active non-equip ModifyStat at all, control falls through to the general rule below.
		if (effectType == EffectVisualType.Improvement) {
			// Еще раз проверить эффект на наличие усиления статов
			bool hasOtherBuff = false;
			foreach (ISpecialEffect effect in allEffects) {
				if ((((effect as ModifyStat) != null) && ((effect as ModifyStat).GetSimpleEffectContainer().activationType != EffectActivationType.InEquip))) {
					ModifyStat buff = newEffect as ModifyStat;
					if (buff == null) {
						Debug.LogError("Improvement effect is not ModifyStat");
						return false;
					}
					if ((effect as ModifyStat).stat == buff.stat) {
						effect.Stop();
						allEffects.Add(newEffect);
						return true;
					} else {
						hasOtherBuff = true;
					}
				}
			}
			if (hasOtherBuff) {
				allEffects.Add(newEffect);
				return true;
			}
		} 
		// Если это эффект времени, пытаемся снять предыдущий активный эффект
		ISpecialEffect previousEffect = null;
		if (newEffect is GlobalEffectsContainer) {
			GlobalEffectName effectName = newEffect.GetGlobalEffectName();
			previousEffect = allEffects.Find(x => x.GetGlobalEffectName() == effectName);
		} else {
			previousEffect = allEffects.Find(x => x.GetEffectVisualType() == effectType);
		}
		ModifyStat previousModifyStat = null;
		if (previousEffect != null) {
			previousModifyStat = previousEffect as ModifyStat;
		}

		if ((previousEffect == null) || ((previousModifyStat != null) && previousModifyStat.isInstant)) {
			allEffects.Add(newEffect);
			IDurationEffect durationNewEff = newEffect as IDurationEffect;
			ModifyStat modifStatNewEff = newEffect as ModifyStat;
			// UI text is shown only for effects with durationTime above 1 or for stat modifiers.
			if (((durationNewEff != null) && (durationNewEff.durationTime > 1)) || (modifStatNewEff != null)) {
				ShowUITextOnNewEffect(newEffect);
			}
			if (newEffect is GlobalEffectsContainer) {
				ResolveAddGlobalEffectForAchievement(newEffect);
			}
			return true;
		}
		if (!previousEffect.CanBeCancelled()){
			return false;
		}
		previousEffect.Stop();
		allEffects.Add(newEffect);
		if (newEffect is GlobalEffectsContainer) {
			ResolveAddGlobalEffectForAchievement(newEffect);
		}
		return true;
	}

	/// <summary>
	/// Only InitAndLoop and LoopOnly animations are tied to the effect's lifetime through a stop
	/// hook; other animation types get no hook here.
	/// </summary>
	private void AddEffectAnimation(ISpecialEffect specEffect) {
		EffectAnim anim = EffectSpawner.Instance.SpawnEffect(unit, specEffect);
		if (anim == null)
			return;
		EffectAnimType animType = specEffect.GetEffectAnimType();
		if ((animType == EffectAnimType.InitAndLoop) || (animType == EffectAnimType.LoopOnly))
			specEffect.OnEffectStop = (Action<ISpecialEffect>)Delegate.Combine(specEffect.OnEffectStop, new Action<ISpecialEffect>(anim.RemoveAnim));
	}

	/// <summary>
	/// Chooses which event announces the new effect. Global containers without a duration whose
	/// name's integer value exceeds 1 raise OnAddSpecialEffect and show UI text. Effects with
	/// durationTime above 1 raise OnAddSpecialEffect. Everything else raises OnSimpleEffect.
	/// </summary>
	private void CallAddSpecialEffect(ISpecialEffect effect) {
		GlobalEffectsContainer glove = effect as GlobalEffectsContainer;
		IDurationEffect duration = effect as IDurationEffect;
		if ((glove != null) && ((int)glove.GetGlobalEffectName() > 1) && (duration == null)) {
			OnAddSpecialEffect?.Invoke(effect);
			ShowUITextOnNewEffect(effect);
			return;
		}
		if ((duration != null) && (duration.durationTime > 1f)) {
			OnAddSpecialEffect?.Invoke(effect);
			return;
		}
		OnSimpleEffect?.Invoke(effect);
	}

	private void CallRemoveSpecialEffect(ISpecialEffect effect) {
		OnRemoveSpecialEffect?.Invoke(effect);
	}

	/// <summary>
	/// True when an event on the item would still do something at full health. That means removing
	/// a trauma the unit currently has, or removing a damaging common effect that is present. A
	/// null or empty array gives false.
	/// </summary>
	private bool CanUseHealingEvent(GamePlayEvent[] events) {
		if ((events == null) || (events.Length == 0))
			return false;
		foreach (GamePlayEvent gamePlayEvent in events) {
			RemoveGlobalEffectEvent globalEffectEvent = gamePlayEvent as RemoveGlobalEffectEvent;
			if (globalEffectEvent != null) {
				foreach (GlobalEffectName trauma in traumas) {
					if ((globalEffectEvent.Name == trauma) && (IsGlobalEffect(trauma)))
						return true;
				}
			}
			RemoveCommonEffectEvent commonEffectEvent = gamePlayEvent as RemoveCommonEffectEvent;
			if (commonEffectEvent != null) {
				foreach (EffectVisualType damageEffect in damagingEffects) {
					if ((damageEffect == commonEffectEvent.Type) && (allEffects.Exists(x => x.GetEffectVisualType() == damageEffect)))
						return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Installed as the inventory's ItemUseHandler; returning false refuses the use after showing a
	/// bubble message. Healing is refused at full health unless a cure event would still help. Map
	/// reveal is refused when the minimap already shows everything. Teleport is refused when no
	/// visited room other than the current one is free of live monsters. Non-usable items always
	/// pass.
	/// </summary>
	private bool CheckEffect(ItemData item) {
		if (item is UsableItemData) {
			UsableItemData usable = item as UsableItemData;
			for (int i = 0; i < usable.effectsCount; i++) {
				ISpecialEffect effect = usable.effects[i].effectFactory.GetEffect(1);
				if (effect != null) {
					ZoneManager zoneManager;
					switch (effect.GetEffectVisualType()) {
						case EffectVisualType.Heal:
							if ((unitStatsManager.health.Value >= unitStatsManager.healthLimit.Value) && (!CanUseHealingEvent(usable.onUseEvents.ToArray()))) {
								GameUIMessages.DisplayBubbleText(LocalizationManager.GetText(115), unit.transform.position + UnitHeight, null);
								return false;
							}
							break;
						case EffectVisualType.OpenMap:
							if (MiniMap.Instance.isShowingAll) {
								GameUIMessages.DisplayBubbleText(LocalizationManager.GetText(465), unit.transform.position + UnitHeight, null);
								return false;
							}
							break;
						case EffectVisualType.Teleport:
							zoneManager = ZoneManager.Instance;
							Room[] rooms = zoneManager.roomCatalog.Where(x => x.IsVisited).ToArray().
								Where(x => !x.IsLiveMonsters && !(zoneManager.actualLocation.IsSame(x))).ToArray();
							if (rooms.Length == 0) {
								GameUIMessages.DisplayBubbleText(LocalizationManager.GetText(116), unit.transform.position + UnitHeight, null);
								return false;
							}
							break;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Maps damage types and visual types to the EffectImmunity flag that blocks them. Types absent
	/// from these maps can never be blocked by the unit's immunity flags.
	/// </summary>
	private void FillEffectImmunityDictionary() {
		damageToImmunity.Add(DamageType.Acid, EffectImmunity.Acid);
		damageToImmunity.Add(DamageType.Fire, EffectImmunity.Fire);
		damageToImmunity.Add(DamageType.Poison, EffectImmunity.Poison);
		damageToImmunity.Add(DamageType.Mental, EffectImmunity.Mental);
		damageToImmunity.Add(DamageType.Electrical, EffectImmunity.Electrical);
		damageToImmunity.Add(DamageType.Ice, EffectImmunity.Ice);
		damageToImmunity.Add(DamageType.Bio, EffectImmunity.Biohazard);
		damageToImmunity.Add(DamageType.Oxygen, EffectImmunity.Anoxia);
		damageToImmunity.Add(DamageType.Radiation, EffectImmunity.Radiation);
		
		effectToImmunity.Add(EffectVisualType.Bleeding, EffectImmunity.Bleeding);
		effectToImmunity.Add(EffectVisualType.Debuff, EffectImmunity.Debuff);
		effectToImmunity.Add(EffectVisualType.Stun, EffectImmunity.Stun);
		effectToImmunity.Add(EffectVisualType.Freeze, EffectImmunity.Freeze);
	}

	/// <summary>
	/// Iterates a snapshot backwards, skipping null entries, effects that cannot be cancelled and,
	/// when exceptGlobal is set, global containers. Each remaining effect is stopped and removed.
	/// </summary>
	private void HardRemoveAllEffects(bool exceptGlobal = false) {
		ISpecialEffect[] curEffects = allEffects.ToArray();
		for (int i = curEffects.Length - 1; i >= 0; i--) {
			ISpecialEffect effect = curEffects[i];
			if (effect == null)
				continue;
			if (!effect.CanBeCancelled())
				continue;
			if (exceptGlobal && (effect as GlobalEffectsContainer != null))
				continue;
			effect.Stop();
			allEffects.Remove(effect);
		}
	}

	/// <summary>
	/// Immunity requires the total resist to equal exactly 100, so a value of 99 still lets damage
	/// through.
	/// </summary>
	private bool IsImmuneToDamageFromAmulets(Damage damage) {
		if (unitStatsManager.GetTotalResistValue(damage.type) == 100)
			return true;
		return false;
	}

	/// <summary>
	/// DamageType.None is never blocked. Other damage is blocked when the unit's immunity flags
	/// contain the whole flag mapped to the damage type, or when its character resist alone is
	/// exactly 100. For example, a unit with Fire | Poison immunity rejects Fire damage, while Acid
	/// damage goes on to the resist check.
	/// </summary>
	private bool IsImmuneToDamageFromCharacterResists(Damage damage) {
		if (damage.type == DamageType.None)
			return false;
		if (unit.effectImmunity != EffectImmunity.None && (damageToImmunity.ContainsKey(damage.type) && (unit.effectImmunity & damageToImmunity[damage.type]) == damageToImmunity[damage.type])) {
			return true;
		}
		if (unitStatsManager.GetCharacterResistValue(damage.type) == 100) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Without an inventory nothing is blocked. Only Bleeding, Stun and Freeze can be blocked here,
	/// each by an equipped passive of the matching immune type.
	/// </summary>
	private bool IsImmuneToHarmEffectsFromAmulets(EffectVisualType effectType) {
		if (inventory == null)
			return false;
		switch (effectType) {
			case EffectVisualType.Bleeding:
				if (GetPassiveEffects(PassiveEffectType.BleedingImmune).Count > 0) {
					return true;
				}
				break;
			case EffectVisualType.Stun:
				if (GetPassiveEffects(PassiveEffectType.StunImmune).Count > 0)
					return true;
				break;
			case EffectVisualType.Freeze:
				if (GetPassiveEffects(PassiveEffectType.FreezeImmune).Count > 0)
					return true;
				break;
			default:
				return false;
		}
		return false;
	}

	/// <summary>
	/// Covers Poison, Fire, Acid and Electrical. For non-players GetPassiveEffects returns an empty
	/// list, so this check never blocks them.
	/// </summary>
	private bool IsImmuneToHarmEffectsFromPassiveImmunity(EffectVisualType effectType) {
		if (effectType == EffectVisualType.Poison) {
			return GetPassiveEffects(PassiveEffectType.PoisonImmune).Count > 0;
		}
		else if (effectType == EffectVisualType.Fire) {
			return GetPassiveEffects(PassiveEffectType.FireImmune).Count > 0;
		} else if (effectType == EffectVisualType.Acid) {
			return GetPassiveEffects(PassiveEffectType.AcidImmune).Count > 0;
		} else if (effectType == EffectVisualType.Electrical) {
			return GetPassiveEffects(PassiveEffectType.ElectricityImmune).Count > 0;
		} 
		return false;
	}

	/// <summary>
	/// True only if the unit has some immunity, the type is mapped, and every bit of the mapped
	/// flag is set in the unit's immunity.
	/// </summary>
	private bool IsImmuneToHarmEffectsFromCharacterResists(EffectVisualType effectType) {
		return ((unit.effectImmunity != EffectImmunity.None) && (effectType != EffectVisualType.None) && (effectToImmunity.ContainsKey(effectType)) && ((unit.effectImmunity & effectToImmunity[effectType]) == effectToImmunity[effectType]));
	}

	/// <summary>
	/// Each trauma and curse name maps to a matching immune passive. Any other name leaves
	/// curEffects null and yields false.
	/// </summary>
	private bool IsImmuneToTraumaEffectsFromAmulets(GlobalEffectName effectType) {
		List<IPassiveEffect> curEffects = null;
		switch (effectType) {
			case GlobalEffectName.BrokenLeg:
				curEffects = GetPassiveEffects(PassiveEffectType.BrokenLegImmune);
				break;
			case GlobalEffectName.BrokenArm:
				curEffects = GetPassiveEffects(PassiveEffectType.BrokenArmImmune);
				break;
			case GlobalEffectName.InnerBleeding:
				curEffects = GetPassiveEffects(PassiveEffectType.InnerBleedingImmune);
				break;
			case GlobalEffectName.Parasite:
				curEffects = GetPassiveEffects(PassiveEffectType.ParasiteImmune);
				break;
			case GlobalEffectName.AtlachNachaCurse:
				curEffects = GetPassiveEffects(PassiveEffectType.AtlachNachaCurseImmune);
				break;
			case GlobalEffectName.AzathothCurse:
				curEffects = GetPassiveEffects(PassiveEffectType.AzathothCurseImmune);
				break;
			case GlobalEffectName.CthulhuCurse:
				curEffects = GetPassiveEffects(PassiveEffectType.CthulhuCurseImmune);
				break;
			case GlobalEffectName.DagonCurse:
				curEffects = GetPassiveEffects(PassiveEffectType.DagonCurseImmune);
				break;
			case GlobalEffectName.NodensCurse:
				curEffects = GetPassiveEffects(PassiveEffectType.NodensCurseImmune);
				break;
			case GlobalEffectName.NyarlahothepCurse:
				curEffects = GetPassiveEffects(PassiveEffectType.NyarlahothepCurseImmune);
				break;
			case GlobalEffectName.UbboSatthlaCurse:
				curEffects = GetPassiveEffects(PassiveEffectType.UbboSatthlaCurseImmune);
				break;
			case GlobalEffectName.ShubNigghurathCurse:
				curEffects = GetPassiveEffects(PassiveEffectType.ShubNigghurathCurseImmune);
				break;
		}
		return (curEffects != null) && (curEffects.Count > 0);
	}

	/// <summary>
	/// The lambda captures this particular sound object, so stopping the effect stops the sound
	/// that was started for it.
	/// </summary>
	private void PlayEffectSound(ISpecialEffect effect) {
		AudioSourceObject sound = EffectSpawner.Instance.PlayEffectSound(unit, effect);
		if (sound == null)
			return;
		effect.OnEffectStop = (Action<ISpecialEffect>)Delegate.Combine(effect.OnEffectStop, new Action<ISpecialEffect>((ISpecialEffect e) => sound.Stop()));
	}

	private void ResolveAddGlobalEffectForAchievement(ISpecialEffect effect) {
		GlobalEffectsContainer handler = effect as GlobalEffectsContainer;
		if (handler == null)
			return;
	}

	/// <summary>
	/// Stop handler attached in SetEffect and on pick-up. It drops the effect, raises
	/// OnRemoveSpecialEffect, then clears every stop handler on the effect, including the
	/// animation, sound and visual-system ones.
	/// </summary>
	private void RemoveEffectFromActiveList(ISpecialEffect effect) {
		if (allEffects.Contains(effect))
			allEffects.Remove(effect);
		allEffects.TrimExcess();
		CallRemoveSpecialEffect(effect);
		effect.OnEffectStop = null;
	}

	/// <summary>
	/// Pick-up effects pass through AddEffect like others, but they receive only the list-removal
	/// handler and an add event; they are not begun, animated or voiced here. The first rejected
	/// effect ends the loop, so later OnPickUp effects on the item are skipped.
	/// </summary>
	private void ResolveOnPickUpEffects(ItemData itemData) {
		UsableItemData usable = itemData as UsableItemData;
		if (usable == null) {
			Debug.LogError("Предмет отмечен как активируемый при поднятии, однако таковым не является. " + itemData.Id);
			return;
		}
		if (usable.effects.Length == 0) 
			return;
		for (int i = 0; i < usable.effectsCount; i++) {
			EffectContainer container = usable.effects[i];
			if (container.activationType == EffectActivationType.OnPickUp) {
				ISpecialEffect effect = container.effectFactory.GetEffect(1);
				if (!AddEffect(effect))
					return;
				(effect as SpecialEffect).OnEffectStop = (Action<ISpecialEffect>)Delegate.Combine((effect as SpecialEffect).OnEffectStop, new Action<ISpecialEffect>(RemoveEffectFromActiveList));
				CallAddSpecialEffect(effect);
			}
		}
	}

	/// <summary>
	/// Works in two passes. First every OnUse effect is checked, and a single failure shows a
	/// message and returns before anything is applied or the item is consumed. Then all OnUse
	/// effects are set. Gameplay events and the bubble text follow, and one item is removed from
	/// the slot unless it is marked as not destroyed on use.
	/// </summary>
	private void ResolveOnUseEffects(Slot slot) {
		ItemData itemData = slot.Item.data;
		if (!itemData.isUsable)
			return;
		UsableItemData usable = itemData as UsableItemData;
		if (usable == null) {
			return;
		}
		if (usable.effects.Length > 0) {
			for (int i = 0; i < usable.effectsCount; i++) {
				EffectContainer container = usable.effects[i];
				UnitStat interruptedStat;
				if ((container.activationType == EffectActivationType.OnUse) && (!CheckCanRunEffect(container, out interruptedStat))) {
					HandleEffectCantBeUsed(interruptedStat);
					return;
				}
			}
			for (int i2 = 0; i2 < usable.effectsCount; i2++) {
				EffectContainer container2 = usable.effects[i2];
				if (container2.activationType == EffectActivationType.OnUse) {
					ISpecialEffect effect = container2.effectFactory.GetEffect(1);
					SetEffect(effect);
				}
			}
		}
		if ((usable.onUseEvents != null) && (usable.onUseEvents.Count > 0)) {
			foreach (GamePlayEvent gamePlayEvent in usable.onUseEvents)
				gamePlayEvent.Run(this);
		}
		if (usable.bubbleTextID > 0) {
			string bubbleText = LocalizationManager.GetText(usable.bubbleTextID);
			if (bubbleText != string.Empty) {
				GameUIMessages.DisplayBubbleText(bubbleText, unit.transform.position + UnitHeight, null);
			}
		}
		if ((usable != null) && (!usable.isNotDestroyOfUse)) {
			slot.RemoveOneItemInSlot();
		}
	}

	/// <summary>
	/// Only stat-modifying effects on Health or Armor can fail, and only when the current total
	/// already reaches its limit. The stat out-parameter reports which stat blocked use, or None.
	/// </summary>
	private bool CheckCanRunEffect(EffectContainer eff, out UnitStat stat) {
		stat = UnitStat.None;
		if (eff.type == SpecialEffectType.ModifyStat) {
			stat = eff.effectFactory.stat;
			switch (eff.effectFactory.stat) {
				case UnitStat.Health:
					return unitStatsManager.GetStatTotalValue(UnitStat.Health) < unitStatsManager.GetStatTotalValue(UnitStat.HealthLimit);
				case UnitStat.Armor:
					return unitStatsManager.GetStatTotalValue(UnitStat.Armor) < unitStatsManager.GetStatTotalValue(UnitStat.ArmorLimit);
				default:
					return true;
			}
		}
		return true;
	}

	/// <summary>
	/// Stats other than Health and Armor show no message.
	/// </summary>
	private void HandleEffectCantBeUsed(UnitStat stat) {
		int msgTextId = 0;
		switch (stat) {
			case UnitStat.Health:
				msgTextId = 674;
				break;
			case UnitStat.Armor:
				msgTextId = 673;
				break;
		}
		if (msgTextId == 0)
			return;
		GameUIMessages.DisplayText(LocalizationManager.GetText(msgTextId), Color.white);
	}

	/// <summary>
	/// Adds the passive modifiers of each occupied slot holding an equippable item into the current
	/// frame's modifiers.
	/// </summary>
	private void ResolvePassiveEffects() {
		if (inventory == null)
			return;
		int nowCount = 0;
		List<Slot> equipSlots = inventory.Equip.slots;
		foreach (Slot slot in equipSlots) {
			if (!slot.IsBusy || !(slot.Item.data is IEquippable))
				continue;
			AddPassiveEffects(slot.Item);
		}
		if (nowCount > lastItemCount) {
			EffectSpawner.Instance.SpawnEffect(unit, new ModifyStat {
				effectAnimType = EffectAnimType.InitOnly
			});
		}
		lastItemCount = nowCount;
	}

	/// <summary>
	/// For each unlocked perk with a multiplier, adds the extra amount over the stat's main value.
	/// For example, a main value of 50 and a multiplier of 1.2 give 50*1.2-50 = 10 added to that
	/// stat's modifier. Exits early without an inventory.
	/// </summary>
	private void ResolvePerksModifiersEffects() {
		if (inventory == null)
			return;
		PerksSaveData perksData = PlayerProfileController.Profile.perksSaveData;
		foreach (PerksSaveData.PerkSaveData perkSaveData in perksData.unlockedPerks) {
			UnitStat unitStat = perkSaveData.stat;
			float curMultiplier;
			if (!perksData.TryGetPerkMultiplier(unitStat, out curMultiplier)) continue;
			float curStatValue = unitStatsManager.GetStatMainValue(unitStat);
			float incValue = curStatValue * curMultiplier - curStatValue;
			newStatValueModifiers[(int)unitStat] += incValue;
		}
	}

	/// <summary>
	/// A non-negative value from the item's saved state overrides the passive's own value, and a
	/// negative one keeps it. For example, a state of -1 with a passive of 5 adds 5, while a state
	/// of 3 adds 3.
	/// </summary>
	private void AddPassiveEffects(SlotItem item) {
		IEquippable equippable = item.data as IEquippable;
		EffectContainer[] effects = equippable.GetAllEffects();
		int activeEffectsCount = equippable.GetEffectsCount();
		for (int i = 0; i < activeEffectsCount; i++) {
			EffectContainer container = effects[i];
			if (container.activationType == EffectActivationType.InEquip) {
				PassiveModifyStat passiveStatModifier = container.passiveEffectFactory.GetEffect() as PassiveModifyStat;
				if (passiveStatModifier != null) {					
					float widgetStateOverride = item.state.GetPassiveEffectState(passiveStatModifier.stat);
					float originalValue = passiveStatModifier.value;
					float valueToApply = (widgetStateOverride >= 0) ? widgetStateOverride : originalValue;
					newStatValueModifiers[(int)passiveStatModifier.stat] += valueToApply;
				}
			}
		}
	}

	/// <summary>
	/// Missing or zero-valued containers are skipped. OnBegin values are added straight to the
	/// stat, so they persist. All other values go into the per-frame modifiers, which Update
	/// rebuilds every frame.
	/// </summary>
	private void ResolveSimpleEffectContainer(SimpleEffectContainer container) {
		if ((container == null) || (container.value == 0))
			return;
		unit.DampSimpleEffectContainerDamage(container);
		if (container.activationType == EffectActivationType.OnBegin) {
			unitStatsManager.AddStatValue(container.stat, container.value);
		} else {
			newStatValueModifiers[(int)container.stat] += container.value;
		}
	}

	/// <summary>
	/// Only character units show the text. A type already on screen is suppressed, as is Ice while
	/// Freeze is showing and the reverse. The type then stays blocked for MinImmunityMsgTime
	/// seconds through ShowImmunityMessageTimer.
	/// </summary>
	private void ShowImmunityMessage(string msgTxt, Color textColor, EffectImmunity immunityType) {
		if (!unit.isCharacter)
			return;
		if (showingImmunityMessage.Contains(immunityType))
			return;
		if ((immunityType == EffectImmunity.Freeze && showingImmunityMessage.Contains(EffectImmunity.Ice)) ||
			(immunityType == EffectImmunity.Ice && showingImmunityMessage.Contains(EffectImmunity.Freeze)))
			return;

		showingImmunityMessage.Add(immunityType);
		GameUIMessages.DisplayVFXText(msgTxt, textColor, unit.transform.position + UnitHeight, null);
		unit.StartCoroutine(ShowImmunityMessageTimer(immunityType));
	}

	private IEnumerator ShowImmunityMessageTimer(EffectImmunity immunityType) {
		yield return new WaitForSeconds(MinImmunityMsgTime);
		showingImmunityMessage.Remove(immunityType);
	}

	/// <summary>
	/// Runs for players only. The text comes from the stat and its sign for ModifyStat, from the
	/// global name for containers, and from the visual type otherwise. A container IdText of 0
	/// shows nothing.
	/// </summary>
	private void ShowUITextOnNewEffect(ISpecialEffect newEffect) {
		if (unit.type != UnitType.Player) {
			return;
		}
		IVFXTextColor container;
		ModifyStat modifStatNewEff = newEffect as ModifyStat;
		if (modifStatNewEff != null) {
			container = VFXTextHelper.GetVFXColorTextContainer(modifStatNewEff.stat, modifStatNewEff.value >= 0);
		} else if (newEffect is GlobalEffectsContainer) {
			container = VFXTextHelper.GetVFXColorTextContainer(newEffect.GetGlobalEffectName());
		} else {
			container = VFXTextHelper.GetVFXColorTextContainer(newEffect.GetEffectVisualType());
		}
		if (container.IdText != 0) {
			GameUIMessages.DisplayVFXText(LocalizationManager.GetText(container.IdText), container.TextColor, unit.transform.position + UnitHeight, null);
		}
	}

	/// <summary>
	/// Stops every effect over a snapshot, then swaps its stop handlers for an empty one.
	/// </summary>
	private void StopAllEffectsOnDestroy() {
		foreach (ISpecialEffect effect in allEffects.ToArray()) {
			effect.Stop();
			effect.OnEffectStop = obj => {};
		}
	}

	/// <summary>
	/// Waits one frame before removing.
	/// </summary>
	private IEnumerator WaitExecuteRemoveAll(bool exceptGlobal = false) {
		yield return null;
		HardRemoveAllEffects(exceptGlobal);
    }

    #region Fields

    /// <summary>
    /// Localized text ID placed before the effect name in immunity messages.
    /// </summary>
    private const int ImmuneToStrId = 380;
	/// <summary>
	/// Seconds during which the same immunity message is not repeated.
	/// </summary>
	private const float MinImmunityMsgTime = 2f;

	public Unit unit;
	public UnitStatsManager unitStatsManager;
	public FXEventSystem vfxSystem;
	public PlayerInventorySystem inventory;	

	public Action<ISpecialEffect> OnAddSpecialEffect;
	public Action<ISpecialEffect> OnRemoveSpecialEffect;
	public Action<ISpecialEffect> OnSimpleEffect;

	/// <summary>
	/// Every effect currently active on the unit, including global containers; Update resolves this
	/// list each frame.
	/// </summary>
	private List<ISpecialEffect> allEffects = new List<ISpecialEffect>();
	/// <summary>
	/// Reused and refilled by GetAllOnHitEffects on every call.
	/// </summary>
	private List<Damage> onHitEffects = new List<Damage>();
	private Dictionary<EffectVisualType, EffectImmunity> effectToImmunity = new Dictionary<EffectVisualType, EffectImmunity>();
	private Dictionary<DamageType, EffectImmunity> damageToImmunity = new Dictionary<DamageType, EffectImmunity>();
	/// <summary>
	/// Immunity types whose message is currently on screen.
	/// </summary>
	private List<EffectImmunity> showingImmunityMessage = new List<EffectImmunity>();
	/// <summary>
	/// Offset above the unit's position where bubble and floating texts appear.
	/// </summary>
	private Vector3 UnitHeight = new Vector3(0, 0.6f, 0);
	public UnitEnemy unitEnemy;
	public Transform enemyTransform;

	/// <summary>
	/// Visual types treated as harmful by IsDamaging, RemoveNegativeEffects and CanUseHealingEvent.
	/// </summary>
	public static readonly EffectVisualType[] damagingEffects = new EffectVisualType[] {
		EffectVisualType.Bleeding,
		EffectVisualType.Acid,
		EffectVisualType.Electrical,
		EffectVisualType.Fire,
		EffectVisualType.Freeze,
		EffectVisualType.Ice,
		EffectVisualType.Mental,
		EffectVisualType.Poison,
		EffectVisualType.Stun
	};
	/// <summary>
	/// Global effects that CanUseHealingEvent counts as curable by a remove event.
	/// </summary>
	private readonly GlobalEffectName[] traumas = new GlobalEffectName[] {
		GlobalEffectName.Parasite,
		GlobalEffectName.BrokenArm,
		GlobalEffectName.BrokenLeg,
		GlobalEffectName.InnerBleeding
	};

	public static readonly GlobalEffectName[] altarCurses = new GlobalEffectName[] {
		GlobalEffectName.AtlachNachaCurse,
		GlobalEffectName.AzathothCurse,
		GlobalEffectName.CthulhuCurse,
		GlobalEffectName.DagonCurse,
		GlobalEffectName.NodensCurse,
		GlobalEffectName.NyarlahothepCurse,
		GlobalEffectName.ShubNigghurathCurse,
		GlobalEffectName.UbboSatthlaCurse
	};

	private int lastItemCount;

	/// <summary>
	/// One summed modifier per stat, indexed by (int)UnitStat. Initialize allocates it with
	/// UnitStatHelper.StatCount slots, and Update rebuilds it every frame.
	/// </summary>
	private float[] newStatValueModifiers;

	/// <summary>
	/// Reused by every GetPassiveEffects call.
	/// </summary>
	private List<IPassiveEffect> allPassiveEffects = new List<IPassiveEffect>();

	/// <summary>
	/// Cache for GetRemainingParasiteTime, replaced once the cached parasite is no longer active.
	/// </summary>
	private ParasiteEffect currentParasiteEffect;

	#endregion
}
