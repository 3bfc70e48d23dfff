/*
 * Destructible room object with its own health, resists, drops and remnants. Hits arrive through
 * SetDamage or SetEffect; poison, mental, electrical, bio, oxygen and radiation damage only shows
 * impact particles. Health is a plain float until the first fire hit on a burnable object. From
 * then on an EffectsManager and its UnitStatsManager take all damage and call Die through OnDie.
 * Die plays the break sound, explodes, drops loot and raises events, ending in OnDieEnd. Start and
 * InitRandom must both run before hits, since hits use the pool and drops use random.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Свойства комнаты (большие интерактивные объекты): решётка, стена, борды в торговой палатке.
/// </summary>
public class RoomProperty : Unit, IHitPosition, IUsePredictableRandom
{
    [Tooltip("Параметры предмета")]
    public ItemStats itemStats;
    [Tooltip("Предметы, выпадающие при разрушении")]
    public PickableItemGroup[] itemGroups = new PickableItemGroup[0];
    [Tooltip("Выключать объект при смерти")]
    public bool disableOnDeath = true;
    [Tooltip("Спрайт, выводящийся на месте разрушенного предмета")]
    public Sprite remnants;
    [Tooltip("Объект, выводящийся на месте разрушенного предмета")]
    public GameObject remnantsObj;
    [Tooltip("Эффекты при попадании")]
    public GameObject impactParticles;
    [Tooltip("Звук при попадании")]
    public AudioClip impactSound;
    [Tooltip("Звук разрушения")]
    public AudioClip breakSound;
    [Tooltip("Скрипт мерцания при попадании, если необходим")]
    public FXEventSystem vfxBlink;
    [Tooltip("Громкость звука разрушения")]
    [Range(0.0f, 1.0f)]
    public float breakSoundVolume = 1.0f;
    [Tooltip("Количество анимаций повреждений")]
    [Range(0, 2)]
    public int hitAnimsCount = 0;
    /// <summary>
    /// Run in order by Die; null entries are skipped.
    /// </summary>
    public GamePlayEvents.GamePlayEvent[] OnDestroyGameplayEvents;

    // Resists
    [Header("Защита от урона")]
    [SerializeField, Space(5)] private List<DamageResist> baseDamageResists = new List<DamageResist>(10) {
        new DamageResist() { type = DamageType.Physical, value = 0 },
        new DamageResist() { type = DamageType.Acid, value = 0 },
        new DamageResist() { type = DamageType.Fire, value = 0 },
        new DamageResist() { type = DamageType.Poison, value = 100 },
        new DamageResist() { type = DamageType.Mental, value = 100 },
        new DamageResist() { type = DamageType.Electrical, value = 100 },
        new DamageResist() { type = DamageType.Ice, value = 0 },
        new DamageResist() { type = DamageType.Oxygen, value = 100 },
        new DamageResist() { type = DamageType.Bio, value = 100 },
        new DamageResist() { type = DamageType.Radiation, value = 100 }
    };

    /// <summary>
    /// Applied after the type resist, as a further percentage cut on melee damage only.
    /// </summary>
    [Header("Ослабление melee-атаки"), Range(0, 100)]
    public int meleeResist = 0;

    [Header("Может гореть")]
    public bool canBurn;

    [field: SerializeField] public int CurrentDamageAnimState { get; private set; }

    public bool IsVisuallyDamaged => CurrentDamageAnimState > 0;

    public event System.Action OnDestroy;
    public event System.Action OnDisplayDamage;

    private ExplosionComponent explosiveItem;

    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private Vector3 lastHitPoint;
    private Transform effectsContainer;
    /// <summary>
    /// Static, so all instances share one prefab, fetched from ChestItemUtility by the first Start
    /// that finds it null.
    /// </summary>
    static GameObject droppedItemPrefab;
    private bool isDestroyed = false;
    private bool soundDelayOn = false;
    private float soundTimer;
    private float soundDelay;
    ObjectsPool pool;
    ThreadRandom random;

    EffectsManager effectsManager;

    UnitStatsManager unitStatsManager;

    /// <summary>
    /// Tracks health only while no EffectsManager exists; once one is made, the stats manager's
    /// health is used instead.
    /// </summary>
    private float health;

    public override Renderer Renderer => spriteRenderer;

    const float MaxSoundDelay = 0.05f;

    private void Start()
    {
        type = UnitType.Item;
        explosiveItem = GetComponent<ExplosionComponent>();
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        vfxBlink?.Initialize(this);
        effectsContainer = ZoneManager.Instance.gunEffectsContainer;
        if (droppedItemPrefab == null) { droppedItemPrefab = ChestItemUtility.DroppableItem; }
        health = itemStats.health;
        pool = ZoneManager.Instance.ZoneObjectPool;
    }

    // third visualisation method
    private void Update()
    {
        if (soundDelayOn) {
            soundTimer += Time.deltaTime;
            if (soundTimer >= soundDelay) {
                soundDelayOn = false;
                PlayImpactSound();
            }
        }

        CombineDamageTimer();
    }

    // Call when activated
    void OnEnable()
    {
        if (effectsManager != null) { effectsManager.OnEnable(); }
    }

    // Call when deactivated
    void OnDisable()
    {
        if (effectsManager != null)
        {
            effectsManager.OnDisable();
        }
    }

    public override void SetEffect(ISpecialEffect effect, Vector3 hitPoint)
    {
        // Damage is routed to SetDamage even on a destroyed object, where it still shows impact
        // particles.
        if (effect is Damage) {
            SetDamage((Damage)effect, hitPoint);
            return;
        }
        if (isDestroyed) { return; }

        if (!canBurn) { return; }

        // фильтрация только огненных эффектов
        EffectVisualType effectType = effect.GetEffectVisualType();
        // Non-fire effects are dropped, and so are all effects when the object is destroyed or
        // canBurn is false.
        if (effectType != EffectVisualType.Fire) { return; }

        if (effectsManager == null) { InitEffectsManager(); }
        effectsManager.SetEffect(effect);

        lastHitPoint = hitPoint;
    }
    public override void SetDamage(Damage damage, Vector3 hitPoint)
    {
        // Offsets the hit point by up to 0.1 units in a random direction, so repeated hits scatter
        // their particles.
        lastHitPoint = hitPoint + Random.insideUnitSphere * 0.1f; // 0.1f
        ShowImpactParticles();
        // Checked after the particles, so immune types and hits on a destroyed object still show
        // an impact.
        if (damage.type == DamageType.Poison || damage.type == DamageType.Mental || damage.type == DamageType.Electrical || damage.type == DamageType.Bio || damage.type == DamageType.Oxygen || damage.type == DamageType.Radiation || isDestroyed) { return; }

        // The first fire hit on a burnable object creates the manager, so this hit and every later
        // hit of any type go through it instead of the float health.
        if (canBurn && damage.type == DamageType.Fire && effectsManager == null) { InitEffectsManager(); }

        if (effectsManager == null) {
            DamageCombiner();
            // Example: 40 melee physical damage with physical resist 0 and meleeResist 25 takes 40
            // × 0.75 = 30 off health.
            health -= GetDamageValueUsingResists(damage.type, damage.method, damage.value);
            if (health <= 0.0f) { Die(); }
        }
        else
        {
            damage = damage.Clone();
            effectsManager.SetEffect(damage);
        }
        VisualizeHitState();
    }

    void VisualizeHitState()
    {
        if (isDestroyed) { return; }
        // third visualisation method
        if (animator != null && hitAnimsCount > 0)
        {
            float currHp = effectsManager == null ? health : unitStatsManager.health.Value;
            // Example: itemStats.health 90 and hitAnimsCount 2 give a 30 HP step. At 50 HP the
            // stage is floor(40/30) = 1 and at 25 HP it is 2. At 0 HP it would be 3, which exceeds
            // the count, so OnDisplayDamage fires instead.
            float thresholdHp = itemStats.health / (hitAnimsCount + 1);
            int damageAnimState = Mathf.FloorToInt((itemStats.health - currHp) / thresholdHp);
            // Stages never step back, and a hit that does not reach a new stage raises
            // OnDisplayDamage instead.
            if (damageAnimState <= hitAnimsCount && CurrentDamageAnimState < damageAnimState) {
                CurrentDamageAnimState = damageAnimState;
                animator.SetInteger("DamageIndex", CurrentDamageAnimState);
                animator.SetTrigger("Hit");
            }
            else
            {
                OnDisplayDamage?.Invoke();
            }
        }
    }

    //called by gun when item is destroyed completly 
    public override void Die()
    {
        // Makes Die run once, whether it is reached from direct damage or from the stats manager's
        // OnDie event.
        if(isDestroyed) { return; }
        isDestroyed = true;
        health = 0;
        PlayBreakSound();
        if (explosiveItem != null) { explosiveItem.Explode(); }
        if(itemGroups.Length > 0) { DropItems(); }
        if (OnDestroy != null) { OnDestroy(); }

        foreach (var ev in OnDestroyGameplayEvents)
        {
            ev?.Run();
        }

        // Without an animator the remnants appear at once; otherwise the Die animation is expected
        // to reach OnDieEnd.
        if (animator == null) {
            OnDieEnd();
        }
        else
        {
            animator.SetTrigger("Die");
        }

        var itemBehavior = GetComponent<RoomItem>();
        // The quest, minimap and network updates apply only to objects that also carry a RoomItem.
        if (itemBehavior == null) { return; }

        itemBehavior.ToggleQuestObject(false);
        MiniMap.Instance.RemoveObject(transform);
        if (ZoneManager.IsMultiplayer)
        {
            var room = ZoneManager.Instance.actualLocation as Room;
            var guid = GetComponent<RoomObjectGuid>();
            // The destruction is sent to other players only when the current location is a Room
            // and the object has a RoomObjectGuid.
            if (room != null & guid != null) {
                PUN2Controller.Instance.RaiseEvent(PUN2CustomEvents.ObjDestroyed, new ObjLocation(guid.guidObj, room.Number));
            }
        }
    }

    // call by event animation
    public void OnDieEnd()
    {
        ShowRemnants();
        if(disableOnDeath) { 
            gameObject.SetActive(false);
            // Обновляем навигационную сетку родительской комнаты
            Room room = ZoneManager.Instance.actualLocation as Room;
            if (room != null) { room.RebuildNavMesh(); }
        }
    }
    public Vector3 HitPosition => lastHitPoint;

    public override EffectsManager GetEffectManager()
    {
        return effectsManager;
    }

    protected override void DisplayDamage()
    {
        StartImpactSoundTimer();
        if(vfxBlink != null) { vfxBlink.AnimateColorBlink(); }
    }

    void ShowRemnants()
    {
        // With neither a sprite nor an object set, nothing is left behind.
        if (remnants == null && remnantsObj == null) { return; }

        GameObject obj;
        if (remnantsObj == null)
        {
            obj = new GameObject(name + "_remnants");
        }
        else
        {
            // A remnants prefab deactivates this object at once, even when disableOnDeath is
            // false.
            gameObject.SetActive(false);
            obj = Instantiate(remnantsObj);
        }

        Transform objTransform = obj.transform;
        // Placed at the effects pivot when one is set, otherwise at this object's position, and
        // parented alongside this object.
        objTransform.position = effectsPivot == null ? transform.position : effectsPivot.transform.position;
        objTransform.parent = transform.parent;
        if (remnantsObj == null)
        {
            SpriteRenderer sprite = obj.AddComponent<SpriteRenderer>();
            sprite.sprite = remnants;
            sprite.material = GetComponent<SpriteRenderer>().material;
            sprite.sortingLayerName = "ItemRemnants";
        }
        else
        {
            SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
            if (sprite != null) {
                if (remnants != null){ sprite.sprite = remnants; }
                // The prefab's sprite is flipped by a coin toss from random, which needs
                // InitRandom to have run.
                sprite.flipX = random.Coin();
            }
        }
    }

    // play break sound
    void PlayBreakSound()
    {
        if (breakSound == null) { return; }
        // Plays at full volume; breakSoundVolume is applied only to the impact sound.
        SoundManager.Instance
            .GetAudioSource()
            .SetClip(breakSound)
            .SetType(Sounds.AudioType.SFX)
            .SetVolume(1.0f)
            .SetPosition(transform.position)
            .Play();
    }

    //drop items after kill
    GameObject[] DropItems()
    {
        return ItemDroperHelper.DropItems(GetRandomItems(itemGroups), ZoneManager.Instance.actualLocation, transform.position);
    }

    GameObject[] GetRandomItems(PickableItemGroup[] itemGroups)
    {
        var dropItemsList = new List<GameObject>();
        foreach (var itemGroup in itemGroups)
        {
            // Each group yields at most one item, and only if its probability roll passes; a null
            // pick from PercentHelper is skipped.
            if (!random.Dice(itemGroup.probability)) { continue; }
            ItemData data = PercentHelper.GetRandomItem(itemGroup.items, random);
            if(data == null) { continue; }
            InventoryItemObject invItemObject = Instantiate(droppedItemPrefab).GetComponent<InventoryItemObject>();
            invItemObject.item = new InventorySystem.SlotItem(data, 1);
            invItemObject.Initialize();
            if (data.isBlocking) { ZoneManager.Instance.RegisterQuestObject(invItemObject.transform); }
            dropItemsList.Add(invItemObject.gameObject);
        }
        return dropItemsList.ToArray();
    }

    void StartImpactSoundTimer()
    {
        soundTimer = 0.0f;
        // Each hit restarts the timer with a new delay of 0 to 0.05 s, so hits closer together
        // than that delay produce one sound.
        soundDelay = Random.Range(0.0f, MaxSoundDelay);
        soundDelayOn = true;
    }

    // Play impact sound
    void PlayImpactSound()
    {
        if (impactSound == null) { return; }

        SoundManager.Instance
            .GetAudioSource()
            .SetClip(impactSound)
            .SetType(Sounds.AudioType.SFX)
            .SetVolume(breakSoundVolume)
            .SetPosition(transform.position)
            .Play();
    }

    void ShowImpactParticles()
    {
        if (impactParticles == null) { return; }

        GameObject objPooled = pool.GetObject(impactParticles);
        objPooled.transform.SetParent(effectsContainer);
        objPooled.transform.position = lastHitPoint;
    }

    /// <summary>
    /// Builds the stats manager from itemStats, the resists and meleeResist, and carries the
    /// current float health into it so damage taken before burning is kept; its OnDie event then
    /// drives Die.
    /// </summary>
    void InitEffectsManager()
    {
        if (effectsManager != null) { return; }
        unitStatsManager = new UnitStatsManager(itemStats, baseDamageResists, meleeResist);
        unitStatsManager.unitName = this.name;
        effectsManager = new EffectsManager();
        effectsManager.unit = this;
        effectsManager.unitStatsManager = unitStatsManager;
        effectsManager.Initialize();
        unitStatsManager.SetIniHealth(health);
        unitStatsManager.OnGetPhysicalDamage += DamageCombiner;
        unitStatsManager.OnDie += Die;
    }

    float GetDamageValueUsingResists(DamageType type, DamageMethod method, float value)
    {
        int resist = GetDamageResistValue(type);
        // Resist is capped at 100, which cancels the damage fully; a resist of zero or below
        // leaves the value unchanged. Example: 20 fire damage with resist 50 becomes 10.
        if (resist > 100) { resist = 100; }
        if (resist > 0) { value *= (1.0f - resist / 100.0f); }

        if (method == DamageMethod.Melee && meleeResist > 0) { value *= (1.0f - meleeResist / 100.0f); }
        return value;
    }

    int GetDamageResistValue(DamageType type)
    {
        // Find returns the first entry of that type; a type missing from the list counts as 0
        // resist.
        DamageResist resist = baseDamageResists.Find(x => x.type == type);
        return resist == null ? 0 : resist.value;
    }

    public override bool isDead => isDestroyed;

    public void InitRandom()
    {
        random = new ThreadRandom();
    }
}
