/*
 * Picks and spawns status-effect animations and sounds for a unit, keyed by the effect's visual
 * type. Initialize must run once first: it fills seven lookup tables from the inspector-assigned
 * holders and registers the effect prefab with the zone object pool. SpawnEffect then takes a
 * pooled effect object, chooses the player, enemy or object tables from the unit's type, picks one
 * random intro clip and one random loop clip, and applies only the clips the effect's animation
 * type calls for. PlayEffectSound works the same way on the sound table and plays the clip through
 * the sound manager at the unit's position.
 */
using System.Collections.Generic;

using UnityEngine;

using Sounds;

public class EffectSpawner : MonoBehaviour
{
	/// <summary>
	/// Cached reference filled on first access to Instance.
	/// </summary>
	private static EffectSpawner instance;

	/// <summary>
	/// Looks the spawner up in the scene only when no cached reference exists, so repeated accesses
	/// skip the search.
	/// </summary>
	public static EffectSpawner Instance
	{
		get {
			// Unity's overloaded null check also treats a destroyed component as null, so a
			// destroyed spawner triggers a fresh search instead of returning a dead reference.
			if (instance == null) {
				instance = GameObjectHelper.FindAny<EffectSpawner>();
			}

			return instance;
		}
	}

	/// <summary>
	/// Serves as the pool key: InitializePool registers it, and both SpawnEffect overloads request
	/// objects by this same reference, so they must match.
	/// </summary>
	[SerializeField] private GameObject effectPrefab;

	/// <summary>
	/// Each holder's arrays are stored into the matching dictionary by PrepareDictionaries; an
	/// unassigned holder makes that method throw a NullReferenceException.
	/// </summary>
	[Header("Анимации входящих эффектов на игроке")]
	[SerializeField] private AnimationClipHolder playerInitialEffectsHolder;
	[Header("Эффекты, остающиеся висеть после входящего на игроке")]
	[SerializeField] private AnimationClipHolder playerLoopEffectsHolder;
	[Header("Анимации входящих эффектов на врагах")]
	[SerializeField] private AnimationClipHolder enemyInitialEffectsHolder;
	[Header("Эффекты остающиеся висеть после входящего на врагах")]
	[SerializeField] private AnimationClipHolder enemyLoopEffectsHolder;
	[Header("Анимации входящих эффектов на объектах")]
	[SerializeField] private AnimationClipHolder objectInitialEffectsHolder;
	[Header("Эффекты остающиеся висеть после входящего на объектах")]
	[SerializeField] private AnimationClipHolder objectLoopEffectsHolder;

	[Header("Звуки эффектов")]
	[SerializeField] private EffectSoundHolder effectSoundHolder;

	/// <summary>
	/// Number of effect objects the pool is set up with for effectPrefab.
	/// </summary>
	private const int PoolSize = 50;

	/// <summary>
	/// The arrays are stored by reference, so later edits to a holder's arrays show up in these
	/// lookups. An empty array is allowed and makes RandomizeClip return null for that slot.
	/// </summary>
	private Dictionary<EffectVisualType, AnimationClip[]> playerInitialEffects = new Dictionary<EffectVisualType, AnimationClip[]>();
	private Dictionary<EffectVisualType, AnimationClip[]> playerLoopEffects = new Dictionary<EffectVisualType, AnimationClip[]>();

	private Dictionary<EffectVisualType, AnimationClip[]> enemyInitialEffects = new Dictionary<EffectVisualType, AnimationClip[]>();
	private Dictionary<EffectVisualType, AnimationClip[]> enemyLoopEffects = new Dictionary<EffectVisualType, AnimationClip[]>();

	private Dictionary<EffectVisualType, AnimationClip[]> objectInitialEffects = new Dictionary<EffectVisualType, AnimationClip[]>();
	private Dictionary<EffectVisualType, AnimationClip[]> objectLoopEffects = new Dictionary<EffectVisualType, AnimationClip[]>();

	/// <summary>
	/// Holds two more keys than the animation tables (Freeze and Invisibility), so those types can
	/// have a sound but never an animation.
	/// </summary>
	private Dictionary<EffectVisualType, AudioClip[]> effectSounds = new Dictionary<EffectVisualType, AudioClip[]>();

	/// <summary>
	/// Guards against a second run; Dictionary.Add throws on a duplicate key, so filling the tables
	/// twice would fail.
	/// </summary>
	private bool isInitialized = false;

	public void Initialize()
	{
		if (isInitialized) { return; }

		// Set before the setup calls run.
		isInitialized = true;

		PrepareDictionaries();
		InitializePool();
	}

	/// <summary>
	/// Every call pairs an initial entry with a loop entry for the same key. This keeps the two
	/// tables of each target group in step, which SpawnEffect relies on when it indexes both after
	/// checking either one.
	/// </summary>
	void PrepareDictionaries()
	{
		playerInitialEffects.Add(EffectVisualType.Acid, playerInitialEffectsHolder.acidEffects);
		playerLoopEffects.Add(EffectVisualType.Acid, playerLoopEffectsHolder.acidEffects);

		playerInitialEffects.Add(EffectVisualType.Fire, playerInitialEffectsHolder.fireEffects);
		playerLoopEffects.Add(EffectVisualType.Fire, playerLoopEffectsHolder.fireEffects);

		playerInitialEffects.Add(EffectVisualType.Poison, playerInitialEffectsHolder.posionEffects);
		playerLoopEffects.Add(EffectVisualType.Poison, playerLoopEffectsHolder.posionEffects);

		playerInitialEffects.Add(EffectVisualType.Mental, playerInitialEffectsHolder.mentalEffects);
		playerLoopEffects.Add(EffectVisualType.Mental, playerLoopEffectsHolder.mentalEffects);

		playerInitialEffects.Add(EffectVisualType.Electrical, playerInitialEffectsHolder.electricalEffects);
		playerLoopEffects.Add(EffectVisualType.Electrical, playerLoopEffectsHolder.electricalEffects);

		playerInitialEffects.Add(EffectVisualType.Ice, playerInitialEffectsHolder.iceEffects);
		playerLoopEffects.Add(EffectVisualType.Ice, playerLoopEffectsHolder.iceEffects);

		playerInitialEffects.Add(EffectVisualType.Debuff, playerInitialEffectsHolder.debuffEffects);
		playerLoopEffects.Add(EffectVisualType.Debuff, playerLoopEffectsHolder.debuffEffects);

		playerInitialEffects.Add(EffectVisualType.Bleeding, playerInitialEffectsHolder.bleedingEffects);
		playerLoopEffects.Add(EffectVisualType.Bleeding, playerLoopEffectsHolder.bleedingEffects);

		playerInitialEffects.Add(EffectVisualType.Stun, playerInitialEffectsHolder.stunEffects);
		playerLoopEffects.Add(EffectVisualType.Stun, playerLoopEffectsHolder.stunEffects);

		playerInitialEffects.Add(EffectVisualType.Heal, playerInitialEffectsHolder.healEffects);
		playerLoopEffects.Add(EffectVisualType.Heal, playerLoopEffectsHolder.healEffects);

		playerInitialEffects.Add(EffectVisualType.Improvement, playerInitialEffectsHolder.improvementEffects);
		playerLoopEffects.Add(EffectVisualType.Improvement, playerLoopEffectsHolder.improvementEffects);

		playerInitialEffects.Add(EffectVisualType.Invulnerability, playerInitialEffectsHolder.invulnerableEffects);
		playerLoopEffects.Add(EffectVisualType.Invulnerability, playerLoopEffectsHolder.invulnerableEffects);

		playerInitialEffects.Add(EffectVisualType.Teleport, playerInitialEffectsHolder.teleportEffects);
		playerLoopEffects.Add(EffectVisualType.Teleport, playerLoopEffectsHolder.teleportEffects);

		enemyInitialEffects.Add(EffectVisualType.Acid, enemyInitialEffectsHolder.acidEffects);
		enemyLoopEffects.Add(EffectVisualType.Acid, enemyLoopEffectsHolder.acidEffects);

		enemyInitialEffects.Add(EffectVisualType.Fire, enemyInitialEffectsHolder.fireEffects);
		enemyLoopEffects.Add(EffectVisualType.Fire, enemyLoopEffectsHolder.fireEffects);

		enemyInitialEffects.Add(EffectVisualType.Poison, enemyInitialEffectsHolder.posionEffects);
		enemyLoopEffects.Add(EffectVisualType.Poison, enemyLoopEffectsHolder.posionEffects);

		enemyInitialEffects.Add(EffectVisualType.Mental, enemyInitialEffectsHolder.mentalEffects);
		enemyLoopEffects.Add(EffectVisualType.Mental, enemyLoopEffectsHolder.mentalEffects);

		enemyInitialEffects.Add(EffectVisualType.Electrical, enemyInitialEffectsHolder.electricalEffects);
		enemyLoopEffects.Add(EffectVisualType.Electrical, enemyLoopEffectsHolder.electricalEffects);

		enemyInitialEffects.Add(EffectVisualType.Ice, enemyInitialEffectsHolder.iceEffects);
		enemyLoopEffects.Add(EffectVisualType.Ice, enemyLoopEffectsHolder.iceEffects);

		enemyInitialEffects.Add(EffectVisualType.Debuff, enemyInitialEffectsHolder.debuffEffects);
		enemyLoopEffects.Add(EffectVisualType.Debuff, enemyLoopEffectsHolder.debuffEffects);

		enemyInitialEffects.Add(EffectVisualType.Bleeding, enemyInitialEffectsHolder.bleedingEffects);
		enemyLoopEffects.Add(EffectVisualType.Bleeding, enemyLoopEffectsHolder.bleedingEffects);

		enemyInitialEffects.Add(EffectVisualType.Stun, enemyInitialEffectsHolder.stunEffects);
		enemyLoopEffects.Add(EffectVisualType.Stun, enemyLoopEffectsHolder.stunEffects);

		enemyInitialEffects.Add(EffectVisualType.Heal, enemyInitialEffectsHolder.healEffects);
		enemyLoopEffects.Add(EffectVisualType.Heal, enemyLoopEffectsHolder.healEffects);

		enemyInitialEffects.Add(EffectVisualType.Improvement, enemyInitialEffectsHolder.improvementEffects);
		enemyLoopEffects.Add(EffectVisualType.Improvement, enemyLoopEffectsHolder.improvementEffects);

		enemyInitialEffects.Add(EffectVisualType.Invulnerability, enemyInitialEffectsHolder.invulnerableEffects);
		enemyLoopEffects.Add(EffectVisualType.Invulnerability, enemyLoopEffectsHolder.invulnerableEffects);

		enemyInitialEffects.Add(EffectVisualType.Teleport, enemyInitialEffectsHolder.teleportEffects);
		enemyLoopEffects.Add(EffectVisualType.Teleport, enemyLoopEffectsHolder.teleportEffects);

		objectInitialEffects.Add(EffectVisualType.Acid, objectInitialEffectsHolder.acidEffects);
		objectLoopEffects.Add(EffectVisualType.Acid, objectLoopEffectsHolder.acidEffects);

		objectInitialEffects.Add(EffectVisualType.Fire, objectInitialEffectsHolder.fireEffects);
		objectLoopEffects.Add(EffectVisualType.Fire, objectLoopEffectsHolder.fireEffects);

		objectInitialEffects.Add(EffectVisualType.Poison, objectInitialEffectsHolder.posionEffects);
		objectLoopEffects.Add(EffectVisualType.Poison, objectLoopEffectsHolder.posionEffects);

		objectInitialEffects.Add(EffectVisualType.Mental, objectInitialEffectsHolder.mentalEffects);
		objectLoopEffects.Add(EffectVisualType.Mental, objectLoopEffectsHolder.mentalEffects);

		objectInitialEffects.Add(EffectVisualType.Electrical, objectInitialEffectsHolder.electricalEffects);
		objectLoopEffects.Add(EffectVisualType.Electrical, objectLoopEffectsHolder.electricalEffects);

		objectInitialEffects.Add(EffectVisualType.Ice, objectInitialEffectsHolder.iceEffects);
		objectLoopEffects.Add(EffectVisualType.Ice, objectLoopEffectsHolder.iceEffects);

		objectInitialEffects.Add(EffectVisualType.Debuff, objectInitialEffectsHolder.debuffEffects);
		objectLoopEffects.Add(EffectVisualType.Debuff, objectLoopEffectsHolder.debuffEffects);

		objectInitialEffects.Add(EffectVisualType.Bleeding, objectInitialEffectsHolder.bleedingEffects);
		objectLoopEffects.Add(EffectVisualType.Bleeding, objectLoopEffectsHolder.bleedingEffects);

		objectInitialEffects.Add(EffectVisualType.Stun, objectInitialEffectsHolder.stunEffects);
		objectLoopEffects.Add(EffectVisualType.Stun, objectLoopEffectsHolder.stunEffects);

		objectInitialEffects.Add(EffectVisualType.Heal, objectInitialEffectsHolder.healEffects);
		objectLoopEffects.Add(EffectVisualType.Heal, objectLoopEffectsHolder.healEffects);

		objectInitialEffects.Add(EffectVisualType.Improvement, objectInitialEffectsHolder.improvementEffects);
		objectLoopEffects.Add(EffectVisualType.Improvement, objectLoopEffectsHolder.improvementEffects);

		objectInitialEffects.Add(EffectVisualType.Invulnerability, objectInitialEffectsHolder.invulnerableEffects);
		objectLoopEffects.Add(EffectVisualType.Invulnerability, objectLoopEffectsHolder.invulnerableEffects);

		objectInitialEffects.Add(EffectVisualType.Teleport, objectInitialEffectsHolder.teleportEffects);
		objectLoopEffects.Add(EffectVisualType.Teleport, objectLoopEffectsHolder.teleportEffects);

		// Sound keys are independent of the animation tables; a type missing here makes
		// PlayEffectSound return null.
		effectSounds.Add(EffectVisualType.Acid, effectSoundHolder.acidEffects);
		effectSounds.Add(EffectVisualType.Fire, effectSoundHolder.fireEffects);
		effectSounds.Add(EffectVisualType.Poison, effectSoundHolder.poisonEffects);
		effectSounds.Add(EffectVisualType.Mental, effectSoundHolder.mentalEffects);
		effectSounds.Add(EffectVisualType.Electrical, effectSoundHolder.electricalEffects);
		effectSounds.Add(EffectVisualType.Ice, effectSoundHolder.iceEffects);
		effectSounds.Add(EffectVisualType.Debuff, effectSoundHolder.debuffEffects);
		effectSounds.Add(EffectVisualType.Bleeding, effectSoundHolder.bleedingEffects);
		effectSounds.Add(EffectVisualType.Stun, effectSoundHolder.stunEffects);
		effectSounds.Add(EffectVisualType.Freeze, effectSoundHolder.freezeEffects);
		effectSounds.Add(EffectVisualType.Heal, effectSoundHolder.healEffects);
		effectSounds.Add(EffectVisualType.Improvement, effectSoundHolder.improvementEffects);
		effectSounds.Add(EffectVisualType.Invulnerability, effectSoundHolder.invulnerableEffects);
		effectSounds.Add(EffectVisualType.Invisibility, effectSoundHolder.invisibilityEffects);
		effectSounds.Add(EffectVisualType.Teleport, effectSoundHolder.teleportEffects);
	}

	/// <summary>
	/// Requires ZoneManager.Instance and its pool to exist when Initialize is called.
	/// </summary>
	void InitializePool()
	{
		ZoneManager.Instance.ZoneObjectPool.InitializeNewPool(effectPrefab, PoolSize);
	}

	/// <summary>
	/// Returns null when the effect has no visual type or its type is absent from the chosen
	/// tables. Otherwise it returns the configured, positioned effect object.
	/// </summary>
	public EffectAnim SpawnEffect(Unit unit, ISpecialEffect effect, bool reverse = false)
	{
		EffectVisualType effectVisualType = effect.GetEffectVisualType();
		EffectAnimType effectAnimType = effect.GetEffectAnimType();
		// This check comes before the pool request, so effects with no visuals never take an
		// object from the pool.
		if (EffectVisualType.None == effectVisualType) {
			return null;
		}

		GameObject go = ZoneManager.Instance.ZoneObjectPool.GetObject(effectPrefab);
		EffectAnim effectAnim = go.GetComponent<EffectAnim>();
		// The pooled object is reset through Initialize before any clip or position is applied,
		// because objects from the pool may have been used before.
		effectAnim.Initialize();

		// Players and pets share the player tables, enemies use the enemy tables, and any other
		// unit type falls through to the object tables.
		if (unit.type == UnitType.Player || UnitType.Pet == unit.type) {
			if (!playerInitialEffects.ContainsKey(effectVisualType)
				&& !playerLoopEffects.ContainsKey(effectVisualType)) {
				return null;
			}

			// Both clips are always picked, even if the anim type later discards one. For example,
			// with three fire intro clips, Random.Range(0, 3) picks index 0, 1 or 2.
			AnimationClip initial = RandomizeClip(playerInitialEffects[effectVisualType]);
			AnimationClip loop = RandomizeClip(playerLoopEffects[effectVisualType]);

			SetEffectAnimInstance(effectAnim, effectAnimType, initial, loop);
		} else if (unit.type == UnitType.Enemy) {
			if (!enemyInitialEffects.ContainsKey(effectVisualType)
				&& !enemyLoopEffects.ContainsKey(effectVisualType)) {
				return null;
			}

			AnimationClip initial = RandomizeClip(enemyInitialEffects[effectVisualType]);
			AnimationClip loop = RandomizeClip(enemyLoopEffects[effectVisualType]);

			SetEffectAnimInstance(effectAnim, effectAnimType, initial, loop);
		} else {
			if (!objectInitialEffects.ContainsKey(effectVisualType)
				&& !objectLoopEffects.ContainsKey(effectVisualType)) {
				return null;
			}

			AnimationClip initial = RandomizeClip(objectInitialEffects[effectVisualType]);
			AnimationClip loop = RandomizeClip(objectLoopEffects[effectVisualType]);

			SetEffectAnimInstance(effectAnim, effectAnimType, initial, loop);
		}

		// Reverse and position are applied after the clips are set, for all three unit branches.
		effectAnim.SetReverse(reverse);
		effectAnim.SetPosition(unit);

		return effectAnim;
	}

	/// <summary>
	/// Maps the animation type onto the two clip slots, passing null for the unused slot. InitOnly
	/// uses only the intro clip, InitAndLoop uses both, and LoopOnly uses only the loop clip. Any
	/// other value leaves the instance's clips as Initialize left them.
	/// </summary>
	void SetEffectAnimInstance(EffectAnim instance, EffectAnimType animType, AnimationClip initial, AnimationClip loop)
	{
		if (animType == EffectAnimType.InitOnly) {
			instance.SetClip(initial, null);
			return;
		}
		if (animType == EffectAnimType.InitAndLoop) {
			instance.SetClip(initial, loop);
			return;
		}
		if (animType == EffectAnimType.LoopOnly) {
			instance.SetClip(null, loop);
			return;
		}
	}

	/// <summary>
	/// Spawns an effect from explicit clips and bypasses the tables, so it works for any clip pair.
	/// Unlike the other overload, it never sets the reverse flag.
	/// </summary>
	public EffectAnim SpawnEffect(Unit unit, AnimationClip initialClip, AnimationClip loopClip)
	{
		// One null clip is accepted and passed through as is; only when both are null is no pooled
		// object taken.
		if (null == initialClip && null == loopClip) {
			return null;
		}

		GameObject go = ZoneManager.Instance.ZoneObjectPool.GetObject(effectPrefab);
		EffectAnim effectAnim = go.GetComponent<EffectAnim>();
		effectAnim.Initialize();

		effectAnim.SetClip(initialClip, loopClip);

		effectAnim.SetPosition(unit);

		return effectAnim;
	}

	/// <summary>
	/// Returns the playing audio source object, or null when the effect's visual type has no entry
	/// or its sound array is empty.
	/// </summary>
	public AudioSourceObject PlayEffectSound(Unit unit, ISpecialEffect effect)
	{
		EffectVisualType effectVisualType = effect.GetEffectVisualType();
		if (!effectSounds.ContainsKey(effectVisualType)) {
			return null;
		}

		// A None visual type resolves here only if it was added to effectSounds, and
		// PrepareDictionaries never adds it, so it returns null at the lookup above.
		var clip = RandomizeSound(effectSounds[effectVisualType]);
		if (clip == null)
		{
			return null;
		}

		// The calls run in a fixed chain: take a source, assign the clip, mark it as SFX, place it
		// at the unit's current world position, then start playback.
		return clip != null ? SoundManager.Instance.GetAudioSource().SetClip(clip).SetType(Sounds.AudioType.SFX).SetPosition(unit.transform.position).Play() : null;
	}

	/// <summary>
	/// Unity's integer Random.Range excludes its upper bound, so every index from 0 to Length - 1
	/// can be chosen. For example, with Length 4 the index is 0, 1, 2 or 3. A null array throws
	/// here rather than returning null.
	/// </summary>
	AnimationClip RandomizeClip(AnimationClip[] clips)
	{
		if (clips.Length == 0) {
			return null;
		}
		return clips[Random.Range(0, clips.Length)];
	}
	/// <summary>
	/// Same selection rule as RandomizeClip, applied to audio clips.
	/// </summary>
	AudioClip RandomizeSound(AudioClip[] clips)
	{
		if (clips.Length == 0) {
			return null;
		}
		return clips[Random.Range(0, clips.Length)];
	}
}
