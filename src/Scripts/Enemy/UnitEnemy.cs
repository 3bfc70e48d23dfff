/*
 * Runs one enemy unit: Awake builds its stats manager, weapons, effects and states. Each Update
 * then ticks the current state object and raises events when the player comes into or goes out of
 * sight. Every state change goes through ChangeState, which finishes the old state, seeds a fresh
 * stateRandom and starts the new state, and the state-driven helpers draw their random choices
 * from that generator. In multiplayer, ownership is settled through periodic Photon volunteer,
 * confirm and timeout messages. Only the Owner client changes state and broadcasts the state name,
 * seed and start position, and Owned clients replay these through ChangeStateRemoteControlled.
 * Point-finding helpers pick shooting, cover, melee and healer positions inside ParentRoom, asking
 * the EnemyGroup first when there is one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;
using Photon.Pun;
using Spine;
using Event = Spine.Event;

/// <summary>
/// InitStates and PostInitialize are empty virtual hooks here, so death and endGame stay null
/// unless an override assigns them. isDead and EndGame both tolerate those nulls.
/// </summary>
public class UnitEnemy : Unit, IGetGuid, IChangeState, IHitPosition, UnitMessage.IUnitEventsState
{
    //Components
    [Space(5)]
    [Header("Раса, роль и тип:")]

    //Type
    public EnemyRole monsterRole;
    public EnemyType monsterType;
    public EnemyRace monsterRace;

    //rendered
    public RendererType rendererType = RendererType.Sprite;

    [Space(5)]
    [Header("Компоненты:")]
    [DrawIf("rendererType", RendererType.Sprite)]
    public Animator anim;
    /// <summary>
    /// In Sprite mode this renderer is what Renderer returns. It is flipped by FlipSprite, gives
    /// VisualCenter its bounds centre, and is hidden when the enemy dies with gibs.
    /// </summary>
    [DrawIf("rendererType", RendererType.Sprite)]
    public SpriteRenderer spriteRenderer;
    /// <summary>
    /// When set, FlipSprite negates the flip it computed, so flipX ends up as the opposite of the
    /// direction test.
    /// </summary>
    [DrawIf("rendererType", RendererType.Sprite)]
    public bool inverseSpriteFlip;

    /// <summary>
    /// BeforeDeathActions disables it, so no shadow is left under a corpse or after gibs.
    /// </summary>
    [DrawIf("rendererType", RendererType.Sprite)]
    public SpriteRenderer shadow;

    /// <summary>
    /// Only used in MultiSkeleton mode. Awake subscribes its Event to SetAnimationEvent, and
    /// UpdateAnimationState gets TrackEntries from it.
    /// </summary>
    [DrawIf("rendererType", RendererType.MultiSkeleton)]
    public MultiSkeletonAnimationEnemy skeletAnim;

    /// <summary>
    /// BeforeDeathActions zeroes its velocity when death begins.
    /// </summary>
    public Rigidbody body;
    /// <summary>
    /// SetHitboxState switches this collider and obstacleCollider together, so both always share
    /// one enabled state.
    /// </summary>
    public Collider damageReciever;
    public Collider obstacleCollider;
    /// <summary>
    /// Its velocity drives MoveDirection, MoveDirection8 and FlipToMovement. Awake sets its speed
    /// and avoidance, and Update enables it once activation is due.
    /// </summary>
    public NavMeshAgent agent;
    public UnitSFX sfx;
    public FXEventSystem vfx;
    /// <summary>
    /// BeforeDeathActions opens it with a null argument on death, but only when dropChestOnDeath is
    /// set.
    /// </summary>
    public Chest chest;
    
    public bool dropChestOnDeath = true;

    /// <summary>
    /// Read only by SetDeadBodyLayer, which moves the renderer to the "EnemyBodies" sorting layer
    /// when this is true.
    /// </summary>
    [Tooltip("Поворачивать после смерти")]
    public bool rotateOnDeath = true;

    /// <summary>
    /// Either this flag or the stats manager's GibsFlag triggers gibs on death, and only if vfx
    /// exists and allows gibs.
    /// </summary>
    [Tooltip("Всегда разрывать на куски при смерти")]
    public bool alwaysDieWithGibs;

    [Header("Шанс специальной анимации")]
    [Range(0, 100)]
    [Tooltip("Шанс анимации ликования")]
    public int specialAnimationChance;
    [Range(0, 100)]
    [Tooltip("Шанс анимации при получении урона")]
    public int hitAnimationChance;

    [Tooltip("Количество различных анимаций смерти")]
    public int deathAnimationsCount = 1;

    /// <summary>
    /// Its health is the full-health reference for IsDamaged, and its movementSpeed seeds the agent
    /// speed in Awake. Awake hands the whole struct to EnemyStatsManager.
    /// </summary>
    [Space(20)]
    [Tooltip("Базовые параметры врага")]
    public EnemyStats enemyBaseStats;

    /// <summary>
    /// The list below starts with one zero-valued resist per damage type. Awake hands it to
    /// EnemyStatsManager together with enemyBaseStats.
    /// </summary>
    [Space(5)]
    [Header("Защита от урона")]

    [SerializeField]
    private List<DamageResist> baseDamageResists = new List<DamageResist>(10)
        {
            new DamageResist{type = DamageType.Physical, value = 0 },
            new DamageResist{type = DamageType.Acid, value = 0 },
            new DamageResist{type = DamageType.Fire, value = 0 },
            new DamageResist{type = DamageType.Poison, value = 0 },
            new DamageResist{type = DamageType.Mental, value = 0 },
            new DamageResist{type = DamageType.Electrical, value = 0 },
            new DamageResist{type = DamageType.Ice, value = 0 },
            new DamageResist{type = DamageType.Oxygen, value = 0 },
            new DamageResist{type = DamageType.Bio, value = 0 },
            new DamageResist{type = DamageType.Radiation, value = 0 }
        };
    
    /// <summary>
    /// The value is passed to stateRandom.Dice in VisualizeHit, so its 0..100 range is the odds of
    /// a ground stain on each visualized hit.
    /// </summary>
    [Space(10)]
    [Tooltip("Шанс оставить на полу пятно крови при ранении")]
    [Range(0, 100)]
    public int ChanceToSplashBlood = 10;

    [Tooltip("Трясти камеру при шагах")]
    public bool shakeCameraOnSteps;

    /// <summary>
    /// Initialized against the stats manager in Awake. AtkRange bounds IsPlayerInMeleeRange and is
    /// the ray length in CanHitPlayerWithMelee.
    /// </summary>
    [Space(10)]
    [Tooltip("Параметры рукопашной атаки")]
    public EnemyMeleeParams meleeParams = new EnemyMeleeParams();

    /// <summary>
    /// minShootRange and AtkRange bound the distance band for shooting, and shootingAngle bounds
    /// the cone around horizontal that IsPlayerInShootArea accepts.
    /// </summary>
    [Space(10)]
    [Tooltip("Параметры атаки на расстоянии")]
    public EnemyRangedWeapParams rangedParameters = new EnemyRangedWeapParams();

    /// <summary>
    /// CallEventsOfDie runs each non-null entry with this enemy as argument during
    /// BeforeDeathActions.
    /// </summary>
    [Space(10)]
    [Tooltip("События по смерти")]
    public GamePlayEvents.GamePlayEvent[] dieEvents;
    
    /// <summary>
    /// Turns on Debug.DrawLine traces of the point searches: green for an accepted shooting point,
    /// red for rejected ones, yellow for the fallback point and blue for cover outlines.
    /// </summary>
    [Space(10)]
    [Tooltip("Рисовать отладочные круги")]
    public bool drawGizmos;

    //Delegates
    public delegate void OnTrigger(Collider collider);
    public delegate void OnCollision(Collision collider);

    //Events
    public override event System.Action OnDie;
    /// <summary>
    /// The events that start with an empty delegate can be invoked directly. OnFixedUpdate,
    /// OnLateUpdate and the collision callbacks start null, so they are called through ?.Invoke.
    /// </summary>
    public event System.Action OnUpdate = delegate { };
    public event System.Action OnFixedUpdate;
    public event System.Action OnLateUpdate;

    /// <summary>
    /// Relays Unity's OnTriggerStay so states can subscribe without their own MonoBehaviour.
    /// </summary>
    public event OnTrigger OnTriggerStayCall;
    public event OnCollision OnCollisionEnterCall;
    /// <summary>
    /// UpdateEvents raises this and the next two only when the seen flag flips, never every frame
    /// while it stays the same.
    /// </summary>
    public event System.Action OnFirstSeenPlayer = delegate { };
    public event System.Action OnLoseSightOfPlayer = delegate { };
    /// <summary>
    /// Raised instead of OnLoseSightOfPlayer when sight is lost and the found closest player is
    /// dead.
    /// </summary>
    public event System.Action OnPlayerIsDead = delegate { };
    /// <summary>
    /// DamageCombiner raises it for every hit, even hits that arrive inside an open
    /// damage-combining window.
    /// </summary>
    public event System.Action OnGetDamage = delegate { };
    public event System.Action OnMelee = delegate { };
    
    //State
    public UnitState currentState;
    [HideInInspector]
    public EnemyStatsManager unitStatsManager;
    [HideInInspector]
    public EnemyMeleeWeapon meleeWeapon;
    [HideInInspector]
    public EnemyRangedWeapon rangedWeapon;
    /// <summary>
    /// Compared by reference against currentState across the class, to report isDead, to refuse
    /// re-entering death and to skip network work once dead.
    /// </summary>
    protected UnitState death;
    /// <summary>
    /// EndGame enters this state only if it was assigned and the enemy is not dead.
    /// </summary>
    protected UnitState endGame;
    /// <summary>
    /// Found in the parent hierarchy in Awake. Its Number tags every network message, and its
    /// bounds and walkability checks constrain all the point searches.
    /// </summary>
    public Room ParentRoom { get; protected set; }
    protected readonly EffectsManager effectManager = new EffectsManager();

    /// <summary>
    /// Starts at the spawn position and is overwritten by every SetEffect or SetDamage.
    /// VisualizeHit and HitPosition read it.
    /// </summary>
    protected Vector3 lastHitPoint = Vector3.zero;
    /// <summary>
    /// Preallocated buffer for Physics.RaycastNonAlloc. Hits beyond the twentieth are dropped by
    /// Unity.
    /// </summary>
    protected RaycastHit[] hitResults = new RaycastHit[20];
    protected NavMeshHit navMeshHitResult;
    /// <summary>
    /// CanHitPlayerWithMelee only checks whether the overlap count is above zero, so two slots are
    /// enough.
    /// </summary>
    protected Collider[] closeColliders = new Collider[2];
    /// <summary>
    /// Covers the Player, Wall, Border and Item layers. Built in Awake and used by both physics
    /// queries in CanHitPlayerWithMelee.
    /// </summary>
    protected LayerMask hitPlayerMask;
    [HideInInspector]
    public bool diedCompletely;
    private string prevStateName;

    protected EnemyGroup group;
    [HideInInspector]
    public bool lastAnimationFramePlayed;

    /// <summary>
    /// Assigned once by OnGuidLabelAttached. It identifies this enemy in every ownership, state,
    /// destination and kill message.
    /// </summary>
    public string Guid { get; private set; }
    /// <summary>
    /// Rebuilt on every state change. Owners seed it randomly and send the seed in EnemyStateData,
    /// and Owned clients rebuild it from the received seed.
    /// </summary>
    public ThreadRandom stateRandom { get; private set; }
    /// <summary>
    /// Kept so RequestState can resend the current state with the same seed it was started with.
    /// </summary>
    private int stateSeed = 0;
    public const float MaxDeathTime = 10f;
    /// <summary>
    /// Set only by ForceDeathStateNoAnimation. OnEnable then skips its last-frame handling, because
    /// such a death never played an animation.
    /// </summary>
    public bool forcedDeathState { get; private set; }

    protected Direction8 lastFaceDirection;

    //Network
    protected enum OwnershipStatus { NotDefined, Owner, Owned }
    /// <summary>
    /// NotDefined means this client is still negotiating. Owner runs the AI and broadcasts, and
    /// Owned follows another client's messages.
    /// </summary>
    protected OwnershipStatus netStatus = OwnershipStatus.NotDefined;
    /// <summary>
    /// While NotDefined, Update re-sends a volunteer message at most once per this period.
    /// </summary>
    private const float RequestOwnershipPeriod = 1f;
    private float requestOwnershipTimer;
    /// <summary>
    /// The Owner re-announces ownership at this interval.
    /// </summary>
    private const float ConfirmOwnershipPeriod = 0.33f;
    private float confirmOwnershipTimer;
    /// <summary>
    /// An Owned client that hears no confirmation for this long drops back to NotDefined and
    /// volunteers. At 1.5 s against a 0.33 s confirm period, about four confirmations in a row must
    /// be missed.
    /// </summary>
    private const float OwnedStatusConfirmTimeout = 1.5f;
    private float ownedStatusConfirmTime;
    /// <summary>
    /// Guards OnMultiplayerEventsActivated so the killed-enemy check runs only the first time
    /// multiplayer conditions hold.
    /// </summary>
    private bool onMultiplayerEventsOnTriggered;

    /// <summary>
    /// Update enables the agent once activateAgentTimer is no longer negative. With the starting
    /// value of zero, that happens on the first Update.
    /// </summary>
    private bool isAgentActivated;
    private float activateAgentTimer;
    private const float ActivateAgentTime = 0f;
    /// <summary>
    /// Reset to 0..3 and shuffled on each GetShootingPointNearCoverFC call, to visit the four cover
    /// corners in random order.
    /// </summary>
    private int[] indexes = new int[] { 0, 1, 2, 3 };
    /// <summary>
    /// Set by SendState on the Owner, by ChangeStateRemoteControlled on Owned clients, and to the
    /// local player in single player. The closestPlayer property falls back when it is null.
    /// </summary>
    private UnitPlayer _closestPlayer;

    #region server EnemyGroup property

    public bool InGroup => group != null;
    public EnemyGroup Group { get => group; set => group = value; }
    public EnemyRoleInGroup GroupRole { get; set; }
    /// <summary>
    /// When true, IsPlayerSeen reports the player as seen regardless of distance.
    /// </summary>
    public bool GroupActiveFlag { get; set; }

    #endregion

    /// <summary>
    /// Holds the last state sent or received. In multiplayer, PlayerAttackSector, IsAimedByPlayer
    /// and IsAttackedByPlayer read the owner's values from it instead of computing them locally.
    /// </summary>
    public EnemyStateData stateData;

    #region Debug props

    [Space]
    [Header("***************** Debug **********************")]
    [Tooltip("Название текущего состояния (отладка)")]
    public String _currentStateName;

    /// <summary>
    /// SetOwnershipStatus only writes this when running in the editor.
    /// </summary>
    [Tooltip("Показ сетевого статуса (отладка)")]
    public String showStatus;

    [Tooltip("Ближайший игрок найден. Если нет, closestPlayer указывает на локального игрока")]
    public bool closestPlayerIsFound;

    [Tooltip("Отображение Guid")] public string _guid;

    [Tooltip("Сколько раз отправлено состояние")]
    public int sendStateTimes;

    #endregion

    /// <summary>
    /// Unknown renderer types fall back to spriteRenderer, the same as Sprite mode.
    /// </summary>
    public override Renderer Renderer
    {
        get
        {
            switch (rendererType)
            {
                case RendererType.Sprite:        return spriteRenderer;
                case RendererType.MultiSkeleton: return skeletAnim.Renderer;
                default: return spriteRenderer;
            }
        }
    }

    /// <summary>
    /// True as soon as current health is below the base value. For example, base 100 and current
    /// 99.5 counts as damaged, which GetHealerPointFC uses to pick a target.
    /// </summary>
    public bool IsDamaged => unitStatsManager.health.Value < enemyBaseStats.health;

    void Start()
    {
        // Only a warning is logged; the enemy still runs without a parent, although ParentRoom
        // will then be null.
        if (transform.parent == null)
            Debug.LogWarning("Enemy " + name + " is generated in scene root");
    }

    public virtual bool IsAttacking => false;

    /// <summary>
    /// Order matters here. The stats manager must exist before the ranged and melee parameters are
    /// initialized from it, and before InitStates and the effect manager use it. PostInitialize
    /// runs last, once everything is wired.
    /// </summary>
    void Awake()
    {
        type = UnitType.Enemy;
        rangedWeapon = new EnemyRangedWeapon(this,null);
        meleeWeapon = new EnemyMeleeWeapon(this);
        hitPlayerMask = LayerMask.GetMask(new string[]{"Player","Wall","Border","Item"});

        gizmoWhite = Color.white.HalfAlpha();
        gizmoYellow = Color.yellow.HalfAlpha();
        gizmoOrange = ColorHelper.Orange.HalfAlpha();
        gizmoRed = Color.red.HalfAlpha();

        unitStatsManager = new EnemyStatsManager(enemyBaseStats, baseDamageResists);
        unitStatsManager.unitName = name;
        // Health reaching zero calls Die, each damage goes to DamageCombiner, and ranged damage
        // may latch alwaysSeePlayer.
        unitStatsManager.OnDie += Die;
        unitStatsManager.OnGetDamage += DamageCombiner;
        unitStatsManager.OnDamageFromRangedAttack += OnDamageFromRangedAttack;
        rangedParameters.Initialize(unitStatsManager);
        meleeParams.Initialize(unitStatsManager);
        
        if (null != agent)
        {
            // Unity avoidance priorities run 0..99 with lower meaning more important. Random.Range
            // with int bounds excludes 100, so every value lands in that range and crowds of
            // enemies push each other unevenly.
            agent.avoidancePriority = Random.Range(0, 100);
            agent.speed = enemyBaseStats.movementSpeed;
            // The agent never rotates the transform; facing comes from sprite flipping or skeleton
            // directions instead.
            agent.updateRotation = false;
        }
        
        ParentRoom = GetComponentInParent<Room>();
        
        InitStates();
        effectManager.unitStatsManager = unitStatsManager;
        effectManager.unit = this;
        effectManager.Initialize();

        if (null != vfx)
        {
            effectManager.vfxSystem = vfx;
            vfx.Initialize(this);
        }

        lastHitPoint = transform.position;
        PostInitialize();

        // Spine events from the skeleton are relayed to the current state. Sprite-based enemies
        // never get this subscription.
        if (rendererType == RendererType.MultiSkeleton)
            skeletAnim.Event += SetAnimationEvent;
        
        // Both timers start at the current time, so the first volunteer or confirm message may go
        // out on the first eligible Update.
        requestOwnershipTimer = Time.time;
        confirmOwnershipTimer = Time.time;
    }

    /// <summary>
    /// Only the first GUID sticks; later calls are ignored while Guid is non-null.
    /// </summary>
    public void OnGuidLabelAttached(string guid)
    {
        if (Guid != null) return;
        
        Guid = guid;
        _guid = guid;
    }

    /// <summary>
    /// If the object is re-enabled in the middle of a normal death that has not reached its last
    /// frame, the corpse snaps to its final pose. A CommonDeath state jumps to its last frame; any
    /// other death state just hides the sprite.
    /// </summary>
    protected virtual void OnEnable()
    {
        effectManager.OnEnable();

        if (!forcedDeathState && currentState == death && !lastAnimationFramePlayed)
        {
            if (currentState is CommonDeath cd) 
                cd.SetLastAnimationFrame();
            else
                spriteRenderer.enabled = false;
        }
    }

    /// <summary>
    /// A death interrupted by disabling is completed here so OnDeathEnd is not skipped. A living
    /// Owner gives up ownership and volunteers with actor number 0 in place of its own actor
    /// number.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (currentState == death && !diedCompletely)
        {
            death.OnDeathEnd();
            diedCompletely = true;
        }

        effectManager.OnDisable();
        
        if (netStatus == OwnershipStatus.Owner && 
            PUN2Controller.Instance.eventsOn && 
            currentState != death)
        {
            SetOwnershipStatus(OwnershipStatus.NotDefined);
            PUN2Controller.enemyEvents.RaiseVolunteerForEnemyOwnerEvent(Guid, ParentRoom.Number, 0);
        }
    }

    /// <summary>
    /// Networking runs before the isFrozen check, so ownership keeps being maintained while the
    /// enemy is frozen. AI state updates and sight events stop.
    /// </summary>
    private void Update()
    {
        if (!isAgentActivated && agent != null)
        {
            if (activateAgentTimer < 0)
            {
                activateAgentTimer += Time.deltaTime;
            }
            else
            {
                isAgentActivated = true;
                agent.enabled = true;
            }
        }

        CombineDamageTimer();

        // Ownership is only negotiated while the enemy is alive and its room contains a player.
        if (ZoneManager.IsMultiplayer && 
            PUN2Controller.Instance.eventsOn && 
            currentState != death &&
            ParentRoom.HasPlayer)
        {
            if (!onMultiplayerEventsOnTriggered)
            {
                // The first eligible frame only runs the killed-enemy check and returns, skipping
                // that frame's state update.
                OnMultiplayerEventsActivated();
                return;
            }
            
            // The Owner keeps broadcasting a confirmation every ConfirmOwnershipPeriod so Owned
            // clients do not time out.
            if (netStatus == OwnershipStatus.Owner)
            {
                if (Time.time >= confirmOwnershipTimer)
                {
                    confirmOwnershipTimer = Time.time + ConfirmOwnershipPeriod;
                    PUN2Controller.enemyEvents.RaiseConfirmEnemyOwnershipEvent(
                        PhotonNetwork.LocalPlayer.ActorNumber, Guid, ParentRoom.Number);
                }
            }
            else if (netStatus == OwnershipStatus.Owned)
            {
                // For example, with the last confirmation at t=10.0, this client gives up
                // ownership tracking at t=11.5 and volunteers itself.
                if (Time.time - ownedStatusConfirmTime >= OwnedStatusConfirmTimeout)
                {
                    SetOwnershipStatus(OwnershipStatus.NotDefined);
                    PUN2Controller.enemyEvents.RaiseVolunteerForEnemyOwnerEvent(
                        Guid, ParentRoom.Number, PhotonNetwork.LocalPlayer.ActorNumber);
                }
            }
            else if (netStatus == OwnershipStatus.NotDefined)
            {
                // While undecided, the client volunteers again once per RequestOwnershipPeriod
                // until SetOwnerStatus or SetOwnedStatus settles it.
                if (Time.time >= requestOwnershipTimer)
                {
                    PUN2Controller.enemyEvents.RaiseVolunteerForEnemyOwnerEvent(
                        Guid, ParentRoom.Number, PhotonNetwork.LocalPlayer.ActorNumber);
                    requestOwnershipTimer = Time.time + RequestOwnershipPeriod;
                }
            }
            else
            {
                Debug.LogError("Unknown ownership status on enemy " + Guid);
                SetOwnershipStatus(OwnershipStatus.NotDefined);
            }
        }

        // Frozen enemies skip OnUpdate, the state tick and sight-change events for this frame.
        if (isFrozen)
            return;

        OnUpdate();
        UpdateCurrentState();
        UpdateEvents();
    }

    private void LateUpdate()
    {
        OnLateUpdate?.Invoke();
    }

    private void FixedUpdate()
    {
        OnFixedUpdate?.Invoke();
    }

    void OnTriggerStay(Collider collider)
    {
        OnTriggerStayCall?.Invoke(collider);
    }

    void OnCollisionEnter(Collision collision)
    {
        OnCollisionEnterCall?.Invoke(collision);
    }

    /// <summary>
    /// Stays false until both a state and the death state exist, so an enemy without a death state
    /// never reports dead.
    /// </summary>
    public override bool isDead
    {
        get
        {
            if (currentState == null || death == null) return false;
            return currentState == death;
        }
    }

    public override EffectsManager GetEffectManager()
    {
        return effectManager;
    }

    public override void SetEffect(ISpecialEffect effect, Vector3 hitPoint)
    {
        lastHitPoint = hitPoint;
        effectManager.SetEffect(effect);
    }

    /// <summary>
    /// Unlike SetEffect, the incoming Damage is cloned before it is handed to the effect manager.
    /// </summary>
    public override void SetDamage(Damage effect, Vector3 hitPoint)
    {
        effect = effect.Clone();
        lastHitPoint = hitPoint;
        effectManager.SetEffect(effect);
    }

    /// <summary>
    /// In multiplayer, only the Owner may switch states; Owned and undecided clients return
    /// silently, so their AI cannot act on its own. The old state is finished before the new one is
    /// assigned. The owner broadcasts before Start, and BeforeDeathActions always runs before the
    /// death state starts.
    /// </summary>
    public override void ChangeState(UnitState newState)
    {
        if (ZoneManager.IsMultiplayer && netStatus != OwnershipStatus.Owner)
            return;
        
        if (newState == null)
        {
            Debug.LogError("Trying to enter null state on enemy " + gameObject.name);
            return;
        }
            
        if (currentState == death && newState == death)
        {
            Debug.LogError("Trying to enter death state repeatedly");
            return;
        }

        prevStateName = GetStateName(currentState);
        
        currentState?.Finish();

        currentState = newState;
        var currentStateName = GetStateName(currentState);
        
        // Random.Range with int bounds excludes the upper bound, so int.MaxValue itself is never
        // chosen as a seed.
        stateSeed = Random.Range(int.MinValue, int.MaxValue);
        stateRandom = new ThreadRandom(stateSeed);

        // In single player the closest player is simply the local player and is marked as found.
        if (!ZoneManager.IsMultiplayer)
        {
            _closestPlayer = PlayerManager.instancePlayer;
            closestPlayerIsFound = true;
        }
        else if (netStatus == OwnershipStatus.Owner)
        {
            SendState(currentStateName, stateSeed);
        }
        
        DisplayState(currentStateName);

        if (currentState == death)
            BeforeDeathActions();

        currentState.Start();
    }

    /// <summary>
    /// Time stamp of the newest state accepted from the owner; ChangeStateRemoteControlled uses it
    /// to drop out-of-order messages.
    /// </summary>
    private double lastNetStateTimeStamp;

    /// <summary>
    /// Replays a state chosen by the owning client. It is accepted only while Owned and alive, with
    /// a non-zero time stamp no older than the last one, and a name present in stateDic. The enemy
    /// is teleported to the owner's start position and rebuilds stateRandom from the owner's seed.
    /// The owner's sector claims are applied to the closest player's defence sectors.
    /// </summary>
    public void ChangeStateRemoteControlled(UnitPlayer closestPlayerNet, EnemyStateData esd)
    {
        if (netStatus != OwnershipStatus.Owned) return;
        if (currentState == death) return;
        
        if (stateDic == null) 
        {
            Debug.LogError("State dictionary is not defined on enemy " + gameObject.name);
            return;
        }

        if (esd.timeStamp == 0)
        {
            Debug.LogError("State does not contain time stamp");
            return;
        }

        // Equal time stamps pass. For example, if the last one was 12.5, a message stamped 12.4 is
        // dropped and one stamped 12.5 is applied.
        if (esd.timeStamp < lastNetStateTimeStamp)
        {
            DebugHelper.Orange("Received enemy state is older than the previous one");
            return;
        }
        
        // The stamp is recorded before the name checks below, so a message rejected for its name
        // still advances the ordering.
        lastNetStateTimeStamp = esd.timeStamp;
        
        if (string.IsNullOrEmpty(esd.stateName))
        {
            Debug.LogError("State name is null or empty on enemy " + gameObject.name);
            return;
        }

        if (!stateDic.ContainsKey(esd.stateName))
        {
            Debug.LogError("No actual state found for state name " + esd.stateName +
                           " on enemy " + gameObject.name);
            return;
        }

        var newState = stateDic[esd.stateName];

        prevStateName = GetStateName(currentState);
        
        currentState?.Finish();

        // Snapping to the owner's position keeps both clients starting the state from the same
        // point.
        transform.position = esd.enemyStartPos;
        currentState = newState;
        
        stateRandom = new ThreadRandom(esd.stateSeed);
        if (closestPlayerNet != null && closestPlayerNet.isPlaced && 
            closestPlayerNet.DefenceSectors != null)
        {
            // A null sector array from the owner clears every claim this enemy holds on the player
            // instead of importing.
            if (esd.attackSectors != null)
                closestPlayerNet.DefenceSectors.ImportSectorsTakenByEnemy(Guid, esd.attackSectors);
            else
                closestPlayerNet.DefenceSectors.ResetSectorsTakenByEnemy(Guid);
        }

        if (closestPlayerNet != null && closestPlayerNet.isPlaced)
        {
            closestPlayerIsFound = true;
        }
        else
        {
            // With no usable player from the network, the local player stands in and
            // closestPlayerIsFound is cleared. Sight and range checks then return false.
            closestPlayerNet = PlayerManager.instancePlayer;
            closestPlayerIsFound = false;
            Debug.LogError("Closest player is null");
        }

        _closestPlayer = closestPlayerNet;
        stateData = esd;

        DisplayState(esd.stateName);

        if (currentState == death)
            BeforeDeathActions();

        currentState.Start();
    }

    /// <summary>
    /// Because ChangeState ignores non-owners in multiplayer, calling Die on an Owned client does
    /// not change its state.
    /// </summary>
    public override void Die()
    {
        //Чтоб смерть запускалась раз
        if (currentState == death) return;

        ChangeState(death);
    }

    /// <summary>
    /// Only the owning client acts on a kill request; on other clients this does nothing.
    /// </summary>
    public void NetKill()
    {
        if (netStatus == OwnershipStatus.Owner)
            Die();
    }

    /// <summary>
    /// Compares only x and y against the renderer bounds, with strict inequalities, so a point
    /// exactly on an edge is outside.
    /// </summary>
    public override bool IsPointOverRenderer(Vector3 point)
    {
        Renderer rend = Renderer;
        if (rend != null)
        {
            Vector2 v1 = rend.bounds.min;
            Vector2 v2 = rend.bounds.max;
            return ( point.x > v1.x && point.x < v2.x && point.y > v1.y && point.y < v2.y );
        }
        else
        {
            return false;
        }
    }
    
    public void SetHitboxState(bool active)
    {
        damageReciever.enabled = active;
        obstacleCollider.enabled = active;
    }

    /// <summary>
    /// Die runs first so the death actions still happen before the object is destroyed.
    /// </summary>
    public virtual void DestroyDie()
    {
        Die();
        Destroy(gameObject);
    }

    public virtual void EndGame()
    {
        if(currentState != death && endGame != null)
            ChangeState(endGame);
    }

    /// <summary>
    /// Horizontal speeds under 0.05 keep the current facing. Otherwise an angle in (90, 270] counts
    /// as flipped; for example, an angle of 180 flips and exactly 90 does not. Skeleton enemies
    /// refresh their animation direction instead of flipping.
    /// </summary>
    public bool FlipToMovement()
    {
        if (Math.Abs(agent.velocity.x) < 0.05f)
            return false;
        
        float z = AngleHelper.Vector2EulerZ(agent.velocity);
        bool isFlipped = z > 90 && z <= 270;

        if (rendererType == RendererType.MultiSkeleton)
        {
            UpdateAnimationState();
            return isFlipped;
        }

        anim.SetInteger("Direction", (int)MoveDirection);
        FlipSprite(isFlipped);
        return isFlipped;
    }

    /// <summary>
    /// Only Sprite enemies are turned here; in MultiSkeleton mode this method changes nothing.
    /// </summary>
    public void FlipToAttackDirection()
    {
        Vector3 vec = closestPlayer.Center - Center;
        bool isFlipped;
        Direction4Diagonal dir;

        if (rendererType == RendererType.Sprite)
        {
            dir = AngleHelper.Vector2Direction4Diagonal(vec);
            anim.SetInteger("Direction", (int)dir);

            float z = AngleHelper.Vector2EulerZ(vec);
            isFlipped = z > 90 && z <= 270;
            FlipSprite(isFlipped);
        }
    }

    public bool IsFlippingToAttack()
    {
        return AngleHelper.Vector2Direction2(closestPlayer.Center - Center) == Direction2.Left; 
    }

    public bool SpriteFlipped
    {
        get { return spriteRenderer.flipX; }
    }

    public Vector3 Center
    {
        get { return transform.position; }
    }

    public Vector2 VisualCenter
    {
        get
        {
            switch (rendererType)
            {
                case RendererType.Sprite:       return spriteRenderer.bounds.center;
                // Skeleton enemies have no single sprite bounds, so their visual centre is taken
                // as one unit above the transform.
                case RendererType.MultiSkeleton:return Center + new Vector3(0f, 1f);
                default: return Center;
            }
        }
    }

    /// <summary>
    /// In single player, the player is never seen without a current location, inside a corridor, or
    /// when the local player is missing, dead or invisible. In multiplayer a closest player must
    /// have been found. After that, a group flag or a latched alwaysSeePlayer wins; otherwise the
    /// distance is compared with the modified sight.
    /// </summary>
    public bool IsPlayerSeen()
    {
        if (!ZoneManager.IsMultiplayer)
        {
            if (ZoneManager.Instance.actualLocation == null || 
                ZoneManager.Instance.actualLocation.LocationType == LocationType.Corridor ||
                PlayerManager.instancePlayer == null || 
                PlayerManager.instancePlayer.isDead || 
                PlayerManager.instancePlayer.isInvisible)
            {
                return false;
            }
        }
        else
        {
            if (!closestPlayerIsFound)
                return false;
        }

        if (GroupActiveFlag || alwaysSeePlayer)
            return true;
        
        float sight = unitStatsManager.SightModified;
        Vector3 eCenter = Center;

        if (!ZoneManager.IsMultiplayer)
            return GetDistanceToLocalPlayer() <= sight;
        
        Vector3 pCenter = closestPlayer.Center;
        return Vector3.Distance(pCenter, eCenter) <= sight;
    }

    public float GetDistanceToLocalPlayer() => Vector3.Distance(PlayerManager.instancePlayer.Center, Center);
    
    /// <summary>
    /// Remote-controlled copies return the owner's snapshot unless getLocalValue is set. Locally,
    /// the player must be in danger mode and aim within 22.5 degrees of the direction from the
    /// player to this enemy.
    /// </summary>
    public bool IsAttackedByPlayer(bool getLocalValue = false)
    {
        if (ZoneManager.IsMultiplayer && !getLocalValue && stateData != null)
            return stateData.isAttackedByPlayer;
        
        if (!closestPlayerIsFound || !closestPlayer.IsInDangerMode) return false;
        
        float dAngle = 22.5f;
        Vector2 a1 = closestPlayer.input.attackVector;
        Vector2 a2 = VisualCenter - (Vector2)closestPlayer.VisualCenter;
        return AngleHelper.IsVectorsClose(a1, a2, dAngle);
    }

    /// <summary>
    /// The aim point is the player's visual centre plus the attack vector. For example, player at
    /// (0,0), attack vector (3,0) and enemy visual centre at (3.5,1) give a gap of about 1.12,
    /// which is within 1.5, so the enemy is aimed at.
    /// </summary>
    public bool IsAimedByPlayer(bool getLocalValue = false)
    {
        if (ZoneManager.IsMultiplayer && !getLocalValue && stateData != null)
            return stateData.isAimedByPlayer;
        
        if (!closestPlayerIsFound) return false;
        
        const float minAimDist = 1.5f;
        Vector2 sumVec = closestPlayer.input.attackVector + closestPlayer.VisualCenter;
        return (sumVec - VisualCenter).magnitude <= minAimDist;
    }

    /// <summary>
    /// The target must be inside the range band and within shootingAngle of horizontal on either
    /// side. With shootingAngle 20, the accepted angles are 0 to 20, 160 to 200 and 340 to 360.
    /// Finally, the line of fire must pass CanHitPlayer.
    /// </summary>
    public virtual bool IsPlayerInShootArea()
    {
        if (!closestPlayerIsFound)
            return false;
        if (!closestPlayerIsFound || !IsWithinShootRange())
            return false;
        
        Vector3 thisPos = GetShootPosition();
        float angle = AngleHelper.Vector2Angle(closestPlayer.Center - thisPos);
        float shootAngle = rangedParameters.shootingAngle;
        
        return ( (angle >= 180 - shootAngle && angle <= 180 + shootAngle) || angle <= shootAngle || angle >= 360 - shootAngle ) && CanHitPlayer();
    }

    public bool IsWithinShootRange()
    {
        if (!closestPlayerIsFound)
            return false;
        
        float dist = Vector3.Distance(closestPlayer.Center, Center);
        // Both ends of the band are inclusive, so a player exactly at minShootRange or at AtkRange
        // is in range.
        return dist >= rangedParameters.minShootRange && dist <= rangedParameters.AtkRange;
    }

    /// <summary>
    /// Every hit raises OnGetDamage, but DisplayDamage only runs when a combining window opens.
    /// Later hits inside the window do not display separately while combiningDamage stays set.
    /// </summary>
    protected override void DamageCombiner()
    {
        OnGetDamage.Invoke();
        if (!combiningDamage)
        {
            combiningDamage = true;
            damageTime = 0f;
            DisplayDamage();
        }
    }

    //Graphics
    public void VisualizeHit()
    {
        if (vfx == null) return;

        vfx.AnimateColorBlink();
        vfx.ShowHitParticles(lastHitPoint);
        vfx.ShowHitSplash(lastHitPoint);
        // stateRandom only exists after the first ChangeState, so hits before that never leave a
        // stain.
        if (stateRandom == null) return;

        if (stateRandom.Dice(ChanceToSplashBlood))
        {
            vfx.ShowGroundStain(transform.position, ZoneManager.Instance.actualLocation);
        }
    }

    public virtual bool IsPlayerInMeleeRange()
    {
        if (!closestPlayerIsFound)
            return false;
        
        // A strict comparison: a player exactly at AtkRange is not in melee range.
        return Vector3.Distance(Center, closestPlayer.Center) < meleeParams.AtkRange;
    }

    #region Spells

    public virtual List<NewSpell> GetSpells()
    {
        return null;
    }

    #endregion

    #region IHitPosition

    public Vector3 HitPosition => lastHitPoint;

    #endregion
    
    /// <summary>
    /// Does nothing when rotateOnDeath is off, leaving the body on its current sorting layer.
    /// </summary>
    public void SetDeadBodyLayer()
    {
        if (rotateOnDeath && Renderer != null)
        {
            Renderer.sortingLayerName = "EnemyBodies";
        }
    }

    #region GetShootingPoint

    /// <summary>
    /// Candidates are tried in order: the group's point, a corner of nearby cover, a free safe
    /// sector around the player, and finally a point beside the player at minimum range. When it
    /// reaches that last step, found is false and sector is -1, as set by the safe-sector search.
    /// </summary>
    public Vector3 GetShootingPoint(out bool found, out int sector)
    {
        Vector3 point;
        
        if (InGroup)
        {
            point = Group.GetShootingPointFor(this, out found, out sector);
            if (found)
                return point;
        }
        
        point = GetShootingPointNearCoverFC(out found, out sector);
        if (found)
            return point;
        
        point = GetSafeShootingPointFC(out found, out sector);
        if (found)
            return point;
        
        return GetClosestShootingPointFC(rangedParameters.minShootRange);
    }

    /// <summary>
    /// Makes up to 20 attempts. Each one picks a random vertical offset within sin(shootingAngle)
    /// times the distance, prefers the side of the player facing this enemy, and switches sides if
    /// that side is outside the room's left-right bounds. For example, shootingAngle 30 and
    /// distance 4 give offsets in [-2, 2]. The first point inside the room is snapped to the grid
    /// and put on the floor; if none fits, the room centre is used.
    /// </summary>
    public Vector3 GetClosestShootingPointFC(float attackDistance)
    {
        Vector3 delta = closestPlayer.Center - transform.position;
        
        for (int i = 0; i < 20; i++)
        {
            float halfAtkAreaLength = Mathf.Sin(rangedParameters.shootingAngle * Mathf.Deg2Rad) * attackDistance;
            float dy = stateRandom.Float(-halfAtkAreaLength, halfAtkAreaLength);
            Vector3 onSideLeft  = closestPlayer.Center + new Vector3(-attackDistance, dy, 0);
            Vector3 onSideRight = closestPlayer.Center + new Vector3( attackDistance, dy, 0);
            Vector3 finalPos;
            Direction2 dir = AngleHelper.Vector2Direction2(delta);
            
            if (dir == Direction2.Left)
            {
                finalPos = ParentRoom.GetBoundsWC().IsWithinLeftRightBounds(onSideRight) 
                    ? onSideRight : onSideLeft;
            }
            else
            {
                finalPos = ParentRoom.GetBoundsWC().IsWithinLeftRightBounds(onSideLeft) 
                    ? onSideLeft : onSideRight;
            }

            if (ParentRoom.IsPointWithinRoomWC(finalPos))
            {
                return ((Vector3)ParentRoom.config.iPos(finalPos)).OnFloor();
            }
        }

        return ((Vector3)ParentRoom.config.iPos(ParentRoom.Center)).OnFloor();
    }

    /// <summary>
    /// Looks around the player in 16 sectors of 22.5 degrees, starting from the sector this enemy
    /// already occupies and widening by up to 7 sectors, trying both sides at each step. Within a
    /// free safe sector, a random angle is tried at radii shrinking from AtkRange-5 in 1-unit
    /// steps; for example, AtkRange 15 gives 10 down to 1. The first walkable point with a clear
    /// shot wins; otherwise a random nearby room point is returned with success false.
    /// </summary>
    public Vector3 GetSafeShootingPointFC(out bool success, out int sector)
    {
        success = false;
        sector = -1;
        if (ParentRoom == null)
            return Center;

        int iAttackSector, iPlayerSector;
        float min, max;
        Vector3 point;
        bool usePrevClockBias = stateRandom.Coin();
        int prevSector = AngleHelper.GetAngle16Sector(Center - closestPlayer.Center);

        for (int iAroundSector = 0;
            iAroundSector < 8;
            iAroundSector ++)
        {
            // When the player is aiming at this enemy, its current sector is skipped so it moves
            // to a different one.
            if (iAroundSector == 0 && IsAimedByPlayer() == true) 
                continue;
            for (int iLeftRight = 0; iLeftRight < 2; iLeftRight++)
            {
                // The bias flips after each side, so every offset is checked both clockwise and
                // anticlockwise.
                int sectorToCheck = usePrevClockBias
                    ? prevSector - iAroundSector
                    : prevSector + iAroundSector;

                // Wraps the sector into 0..15. For example, starting sector 14 plus offset 3 gives
                // 17, which becomes 1.
                if (sectorToCheck > 15)
                    sectorToCheck -= 16;
                else if (sectorToCheck < 0)
                    sectorToCheck += 16;

                // The player's current attack sector is passed as the filter argument to the
                // free-sector lookup.
                int filterSector = PlayerAttackSector;
                iAttackSector = closestPlayer.DefenceSectors.GetClosestFreeSafeSector(sectorToCheck, filterSector);
                min = 22.5f * iAttackSector;
                max = min + 22.5f;
                float angle = stateRandom.Float(min, max);
                
                for (int widthIFor = 0; widthIFor < 10; widthIFor ++)
                {
                    float radius = rangedParameters.AtkRange - 5f - (1f * widthIFor);
                    // The offset is generated flat and passed through Rotate60x before being added
                    // to the player's floor position, the same projection used by the other point
                    // searches.
                    point = closestPlayer.Center.OnFloor() + AngleHelper.Rotate60x((Vector3)AngleHelper.GetPos(Vector2.zero, angle, radius));
                    
                    if (ParentRoom.IsPointWalkableFC(point, 1f, 200f) && CanHitPlayerFromPos(point))
                    {
                        sector = iAttackSector;
                        success = true;
                        if (drawGizmos) Debug.DrawLine(Center, point, Color.green, 2f);
                        return point;
                    }
                    else
                    {
                        if (drawGizmos) Debug.DrawLine(Center, point, Color.red, 0.2f);
                    }
                }

                usePrevClockBias = !usePrevClockBias;
            }
        }

        point = (Vector3)ParentRoom.GetRandomPointWC_TR(Center, stateRandom, Direction2.None, 2f, 8f);
        if (drawGizmos) Debug.DrawLine(Center, point, Color.yellow, 0.2f);
        return point;
    }

    /// <summary>
    /// Takes the cover object from GetCoverObject and tries its four floor corners in random order.
    /// A corner is used if it snaps to the NavMesh within 0.5 units, lies at least 2 units from
    /// this enemy and gives a clear shot. On failure, Vector3.zero is returned with found false.
    /// </summary>
    public Vector3 GetShootingPointNearCoverFC(out bool found, out int sector)
    {
        found = false;
        sector = -1;

        for (int i = 0 ; i < indexes.Length; i ++)
        {
            indexes[i] = i;
        }

        Vector3 playerPos = closestPlayer.Center;
        var cover = GetCoverObject(playerPos);
        Vector3 point;

        if (cover != null)
        {
            var corners = cover.FloorCorners;
            if (drawGizmos)
            {
                Debug.DrawLine(corners[0], corners[1], Color.blue, 5f);
                Debug.DrawLine(corners[1], corners[2], Color.blue, 5f);
                Debug.DrawLine(corners[2], corners[3], Color.blue, 5f);
                Debug.DrawLine(corners[3], corners[0], Color.blue, 5f);
            }

            indexes.Shuffle(stateRandom);
            foreach (var index in indexes)
            {
                point = corners[index];
                NavMeshHit navMeshHit;
                if (ParentRoom.IsPointWalkableFC(point, out navMeshHit, 0.5f))
                {
                    if (Vector2.Distance(navMeshHit.position, Center) >= 2f)
                    {
                        if (CanHitPlayerFromPos(navMeshHit.position))
                        {
                            found = true;
                            // The reported sector is measured from the player towards the chosen
                            // point, matching the sector numbering of the other searches.
                            sector = AngleHelper.GetAngle16Sector(navMeshHit.position - playerPos);
                            return navMeshHit.position;
                        }
                    }
                }
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Steps outward from the cover's floor centre along the player-to-cover direction, at
    /// distances 1 to 10 with random jitter that grows with each step. The first walkable point is
    /// used. Without a hit it falls back to a random walkable room point biased away from the
    /// player; coverObj may still be set in that case.
    /// </summary>
    public Vector3 GetCoverPointFC(out RoomItem coverObj)
    {
        Vector3 playerPos = closestPlayer.Center;

        coverObj = GetCoverObject(playerPos);
        if (coverObj != null)
        {
            Vector3 point = coverObj.FloorCenter;
            if (drawGizmos)
                Debug.DrawLine(Center, point, Color.blue, 5f);

            Vector2 dir = ((Vector2)point - (Vector2)playerPos).normalized;

            for (int i = 1; i <= 10; i++)
            {
                point = coverObj.FloorCenter + AngleHelper.Rotate60x((Vector3)(dir * i + stateRandom.insideUnitCircle * i));
                if (ParentRoom.IsPointWalkableFC(point, 0.2f, 200f))
                {
                    if (drawGizmos) Debug.DrawLine(coverObj.FloorCenter, point, ColorHelper.Aqua, 2f);
                    return point;
                }
                if (drawGizmos) Debug.DrawLine(coverObj.FloorCenter, point, ColorHelper.Orange, 0.2f);
            }
        }

        var dir2 = AngleHelper.Vector2Direction2(Center - playerPos);
        return ParentRoom.GetRandomWalkablePointFC_TR(Center,stateRandom, dir2);
    }

    /// <summary>
    /// The search box is unbounded on the far side and clipped at the player's coordinates. This
    /// limits candidates to the region from the player's x and y towards this enemy and beyond. For
    /// example, player at (2,0) and enemy at (5,3) give min (2,0) and max (1000,1000), and the room
    /// returns the closest object to the enemy within that box.
    /// </summary>
    public RoomItem GetCoverObject(Vector3 playerPos)
    {
        Vector2 min = new Vector2(-1000f, -1000f);
        Vector2 max = new Vector2(1000f, 1000f);

        if (playerPos.x < Center.x)
            min.x = playerPos.x;
        else
            max.x = playerPos.x;

        if (playerPos.y < Center.y)
            min.y = playerPos.y;
        else
            max.y = playerPos.y;

        return ParentRoom.GetClosestObject(Center, min, max);
    }

    /// <summary>
    /// With minShootRange 4 and AtkRange 10, nearHalf draws from [4, 7] and otherwise from [4, 10].
    /// </summary>
    public float GetRandomRangedDistance(bool nearHalf)
    {
        float dist = nearHalf
            ? rangedParameters.minShootRange + (rangedParameters.AtkRange - rangedParameters.minShootRange)/2F
            : rangedParameters.AtkRange;
        return stateRandom.Float(rangedParameters.minShootRange, dist);
    }

    public bool CanHitPlayer()
    {
        return CanHitPlayerFromPos(Center);
    }

    /// <summary>
    /// The base class allows every position; CanHitPlayer and all the shooting-point filters depend
    /// on overrides of this check.
    /// </summary>
    public virtual bool CanHitPlayerFromPos(Vector3 position)
    {
        return true;
    }

    #endregion

    #region Melle

    /// <summary>
    /// The group's point is used first. An aimed-at enemy that passes the dodge roll sidesteps 90
    /// degrees around the player at its current distance. Farther than 1 unit away, it heads
    /// straight for the player's floor position. Close in, it takes the centre of the nearest free
    /// safe sector, 0.2 units out; for example, sector 3 gives 22.5*3+11.25 = 78.75 degrees.
    /// </summary>
    public Vector3 GetSafeMeleePointFC(int dodgeChance = 100)
    {
        UnitPlayer player;
        float distance;
        float spawnAngle;
        
        if (InGroup)
        {
            var point = Group.GetMeleePointFor(this, out var found);
            if (found) return point;
        }
        
        if (!ZoneManager.IsMultiplayer)
        {
            player = PlayerManager.instancePlayer;
            distance = GetDistanceToLocalPlayer();
        }
        else
        {
            if (!closestPlayerIsFound)
            {
                return ParentRoom.GetRandomWalkablePointFC_TR(Center, stateRandom);
            }

            player = closestPlayer;
            distance = Vector3.Distance(Center, player.Center);
        }

        if (IsAimedByPlayer() && stateRandom.Dice(dodgeChance))
        {
            float prevAngle = AngleHelper.Vector2Angle(Center - player.Center);
            spawnAngle = prevAngle + (stateRandom.Coin() ? 90 : -90);
            return player.Center + AngleHelper.Rotate60x(AngleHelper.GetPosVector3(Vector3.zero, spawnAngle, distance));
        }
        
        if (distance > 1f)
            return player.Center.OnFloor();

        int prevSector = AngleHelper.GetAngle16Sector(Center - _closestPlayer.Center);
        int attackSector = player.DefenceSectors.GetClosestFreeSafeSector(prevSector, PlayerAttackSector);
        spawnAngle = 22.5f * attackSector + 22.5f / 2f;
        return player.Center + AngleHelper.Rotate60x(AngleHelper.GetPosVector3(Vector3.zero, spawnAngle, 0.2f));
    }

    #endregion

    #region Healer

    /// <summary>
    /// The group is consulted first. Otherwise, living enemies in the room other than this one are
    /// shuffled with stateRandom, and the first damaged one is chosen, or the first in shuffled
    /// order if none is damaged. The returned point lies within half of healRadius around that
    /// target; with no other living enemy, a random walkable point is returned with target null.
    /// </summary>
    public Vector3 GetHealerPointFC(float healRadius, out UnitEnemy target)
    {
        target = null;
        if (InGroup)
        {
            var point = Group.GetHealerPointFor(this, out target);
            if (target != null)
                return point;
        }

        List<UnitEnemy> enemies = new List<UnitEnemy>(ParentRoom.enemyList);
        enemies.Shuffle(stateRandom);
        
        enemies = enemies.FindAll(x => x != this && !x.isDead);
        if (enemies == null || enemies.Count < 1)
        {
            return ParentRoom.GetRandomWalkablePointFC_TR(Center,stateRandom);
        }

        target = enemies[0];
        foreach (var enemy in enemies)
        {
            if (enemy.IsDamaged)
            {
                target = enemy;
                break;
            }
        }

        if (target == null)
        {
            return ParentRoom.GetRandomWalkablePointFC_TR(Center.normalized,stateRandom);
        }
        else
        {
            return target.Center + AngleHelper.Rotate60x((Vector3)(stateRandom.insideUnitCircle*(healRadius/2)));
        }
    }

    #endregion

    #region Melee attack position

    /// <summary>
    /// Works on the shooting plane from visual centres. If any masked collider overlaps the enemy's
    /// own point within 0.05, the attack is refused. A ray of melee length that hits nothing counts
    /// as a clear hit; otherwise the nearest hit must be tagged Player.
    /// </summary>
    public bool CanHitPlayerWithMelee()
    {
        Vector3 thisPos = AngleHelper.OnShootingPlane(VisualCenter);
        Vector3 playerPos = AngleHelper.OnShootingPlane(closestPlayer.VisualCenter);
        Vector3 dVec = playerPos - thisPos;

        int count = Physics.OverlapSphereNonAlloc(thisPos, 0.05f, closeColliders, hitPlayerMask);
        if (count > 0)
        {
            return false;
        }

        count = Physics.RaycastNonAlloc(new Ray(thisPos, dVec.normalized), hitResults, meleeParams.AtkRange, hitPlayerMask);

        if (count == 0) return true;

        RaycastHit hit = new RaycastHit {distance = float.PositiveInfinity};
        for (int i = 0; i < count; i ++)
        {
            if (hitResults[i].collider == null) continue;
            if (hitResults[i].distance < hit.distance)
                hit = hitResults[i];
        }

        return hit.transform.gameObject.CompareTag("Player");
    }

    #endregion

    #region Shooting Position

    public virtual Vector3 GetShootPosition()
    {
        return Center;
    }

    public virtual Vector3 GetLocalShootPosition()
    {
        return Vector3.zero;
    }

    #endregion


    #region Animation logic

    public virtual Direction4Diagonal MoveDirection
    {
        get
        {
            // The y velocity is doubled before classifying, so vertical motion weighs more. For
            // example, velocity (1, 0.6) is classified as (1, 1.2).
            return AngleHelper.Vector2Direction4Diagonal(new Vector2(agent.velocity.x, agent.velocity.y * 2f));
        }
    }

    public virtual Direction8 MoveDirection8
    {
        get
        {
            // Below 0.1 speed, the enemy faces the closest player instead of its drift direction.
            if (agent.velocity.magnitude > 0.1f)
            {
                return AngleHelper.Vector2Direction8(new Vector2(agent.velocity.x, agent.velocity.y * 2f));
            }
            else return DirectionToClosestPlayer;
        }
    }

    public Direction8 DirectionToClosestPlayer
    {
        get
        {
            return AngleHelper.Vector2Direction8(closestPlayer.Center - Center);
        }
    }

    /// <summary>
    /// Sprite enemies always record and forward the state, including deactivation. Skeleton enemies
    /// ignore inactive calls and return the current TrackEntry. An idx of -1 or more selects the
    /// integer-parameter form; the default of -2 means the bool or trigger form.
    /// </summary>
    public virtual TrackEntry SetAnimationState(AnimationStateName state, bool active,
        int idx = -2, Direction8 dir = Direction8.None, bool forceLoop = false)
    {
        if (active || rendererType == RendererType.Sprite)
        {
            CurrentAnimationState = state;
            return UpdateAnimationState(active, idx, false, dir, forceLoop);
        }

        return CurrentAnimation;
    }

    public AnimationStateName CurrentAnimationState { get; protected set; }
    public TrackEntry CurrentAnimation { get; protected set; }

    /// <summary>
    /// One-shot request set by ResetAnimationSpeed. The next UpdateAnimationState restores normal
    /// speed on the Animator or on the new TrackEntry and then clears it.
    /// </summary>
    private bool resetAnimationSpeed = false;
    
    private TrackEntry UpdateAnimationState(bool active = true, int idx = -2, bool forcePickTime = false,
        Direction8 dir = Direction8.None, bool forceLoop = false)
    {
        if (rendererType == RendererType.Sprite)
        {
            if (resetAnimationSpeed)
            {
                anim.speed = 1f;
                resetAnimationSpeed = false;
            }

            if (dir != Direction8.None)
            {
                anim.SetInteger("Direction", (int)AngleHelper.Direction8ToDirection4Diagonal(dir));
                FlipSprite(AngleHelper.IsInLeftSemiCircle(dir));
            }
            
            switch (CurrentAnimationState)
            {
                case AnimationStateName.Idle: anim.SetBool("Idle", active); break;
                case AnimationStateName.Move: anim.SetBool("Move", active); break;
                case AnimationStateName.Melee:
                    // For example, idx 2 sets the Melee integer to 2, while the default -2 sets
                    // the Melee bool from active.
                    if (idx >= -1) anim.SetInteger("Melee", idx);
                    else anim.SetBool("Melee", active);
                    break;
                case AnimationStateName.Hit: anim.SetBool("Hit", active); break;
                case AnimationStateName.Death:
                    if (idx >= -1) 
                        anim.SetInteger("Die", idx);
                    else 
                        anim.SetTrigger("Die"); 
                    break;
                case AnimationStateName.ShootPrimary:
                    // For shooting, any idx of -1 or more fires the Ranged trigger; the index
                    // value itself is not used.
                    if (idx >= -1) anim.SetTrigger("Ranged");
                    else anim.SetBool("Ranged", active); break;
                case AnimationStateName.Throw: anim.SetBool("Throw", active); break;
            }
        }
        else if (rendererType == RendererType.MultiSkeleton)
        {
            // Skeleton tracks are only ever replaced, never switched off, so deactivation returns
            // null.
            if (!active) return null;

            bool loop = forceLoop 
                || CurrentAnimationState == AnimationStateName.Move 
                || CurrentAnimationState == AnimationStateName.Idle;
            // && binds looser than |, so this is (forcePickTime | loop) && CurrentAnimation !=
            // null. When a looping clip changes direction, it continues from the old track time;
            // for example, 0.4 s into a walk cycle carries over as 0.4 s.
            bool pickTime = forcePickTime |  loop && CurrentAnimation != null;
            float pickTimeValue = 0;
            if (pickTime) pickTimeValue = CurrentAnimation.TrackTime;
            // Attack-type states face the closest player, death uses the skeleton's stored death
            // direction, and everything else faces MoveDirection8.
            if (dir == Direction8.None)
            {
                switch (CurrentAnimationState)
                {
                    case AnimationStateName.Melee: dir = DirectionToClosestPlayer; break;
                    case AnimationStateName.Roll: dir = DirectionToClosestPlayer; break;
                    case AnimationStateName.ShootPrimary: dir = DirectionToClosestPlayer; break;
                    case AnimationStateName.Throw: dir = DirectionToClosestPlayer; break;
                    case AnimationStateName.Death: dir = skeletAnim.deathDirection; break;
                    case AnimationStateName.Move: dir = MoveDirection8; break;
                    default: dir = MoveDirection8; break;
                }
            }
            CurrentAnimation = skeletAnim.SetAnimation(CurrentAnimationState, dir, loop);
            lastFaceDirection = dir;

            if (resetAnimationSpeed)
            {
                CurrentAnimation.timeScale = 1f;
                resetAnimationSpeed = false;
            }

            if (pickTime) CurrentAnimation.TrackTime = pickTimeValue;
            return CurrentAnimation;
        }

        return null;
    }

    #endregion

    /// <summary>
    /// Applies 10 physical ranged damage at the enemy's own position through the normal SetEffect
    /// path.
    /// </summary>
    public void TestDamage()
    {
        Damage testDamage = new Damage()
        {
            value = MaxDeathTime,
            type = DamageType.Physical, 
            method = DamageMethod.Ranged
        };
        SetEffect(testDamage, transform.position);
    }

    public void InvokeMeleeEvents()
    {
        OnMelee.Invoke();
    }

    public void ResetAnimationSpeed() => resetAnimationSpeed = true;

    // Protected methods
    protected virtual void InitStates()
    {

    }

    /// <summary>
    /// Runs at the very end of Awake, after states, effects and vfx are set up.
    /// </summary>
    protected virtual void PostInitialize()
    {

    }

    /// <summary>
    /// Runs on both state-change paths just before the death state starts, but not on a forced
    /// death. Effects are cleared and animation speed reset before OnDie fires. Gibs hide the
    /// sprite and shadow, or the skeleton's parent object. Then the kill counter, death events and
    /// chest follow, and in multiplayer only the Owner records the kill with its position.
    /// </summary>
    protected virtual void BeforeDeathActions()
    {
        effectManager.RemoveAll();
        ResetAnimationSpeed();

        if (shadow != null)
            shadow.enabled = false;

        if (body != null)
            body.velocity = Vector2.zero;

        OnDie?.Invoke();

        if (alwaysDieWithGibs || unitStatsManager.GibsFlag)
        {
            if (vfx != null && vfx.allowGibs)
            {
                if (rendererType == RendererType.Sprite)
                {
                    spriteRenderer.enabled = false;
                    if (shadow != null)
                        shadow.enabled = false;
                }
                else if (rendererType == RendererType.MultiSkeleton)
                {
                    Renderer.transform.parent.gameObject.SetActive(false);
                }

                vfx.ShowGibs();
            }
        }

        ZoneManager.Instance.IncreaseKilledEnemiesCounter();

        CallEventsOfDie();

        if (chest != null && dropChestOnDeath)
        {
            chest.Open(null);
        }

        if (ZoneManager.IsMultiplayer && netStatus == OwnershipStatus.Owner)
        {
            // Clients that activate later learn of this kill through IsEnemyKilled in
            // OnMultiplayerEventsActivated and skip to a forced death.
            PUN2Controller.enemyEvents.MarkEnemyAsKilled(Guid, Center);
        }
    }

    protected void CallEventsOfDie()
    {
        foreach (var dieEvent in dieEvents)
            if (dieEvent != null)
                dieEvent.Run(this);
    }

    protected virtual void FlipSprite(bool isFlipped)
    {
        // For example, with inverseSpriteFlip set, a request for flipped leaves flipX false.
        spriteRenderer.flipX = inverseSpriteFlip ? !isFlipped : isFlipped;
    }

    protected void DisplayState(string stateName)
    {
    }

    /// <summary>
    /// Relays the named event to the current state. "OnDieEnd" additionally disables the Animator,
    /// so the corpse's pose stays fixed.
    /// </summary>
    private void SetAnimationEvent(string eventName)
    {
        if (currentState != null)
        {
            currentState.SetAnimEvent(eventName);
        }
        
        if (eventName == "OnDieEnd" && anim != null)
        {
            anim.enabled = false;
        }
    }

    /// <summary>
    /// Relays Spine event names to the current state, the same way as the string overload, but
    /// without the death-end handling.
    /// </summary>
    protected void SetAnimationEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if (currentState != null)
        {
            currentState.SetAnimEvent(e.Data.Name);
        }
    }

    void UpdateCurrentState()
    {
        if (currentState != null)
        {
            currentState.Update();
        }
    }
    
    /// <summary>
    /// Starts with _isPlayerSeen false, so the first frame the player is seen raises
    /// OnFirstSeenPlayer once. Later events fire only when the result of IsPlayerSeen flips.
    /// </summary>
    void UpdateEvents()
    {
        var playerSeen = IsPlayerSeen();
        
        if (playerSeen == _isPlayerSeen)
            return;

        _isPlayerSeen = playerSeen;
        if (_isPlayerSeen)
        {
            OnFirstSeenPlayer();
        }
        else
        {
            if (closestPlayerIsFound && closestPlayer.isDead) OnPlayerIsDead();
            else OnLoseSightOfPlayer();
        }
    }

    private bool _isPlayerSeen;
    /// <summary>
    /// Set by OnDamageFromRangedAttack and never reset in this class; once latched, IsPlayerSeen
    /// skips the distance check for the rest of the enemy's life.
    /// </summary>
    private bool alwaysSeePlayer = false;
    private Color gizmoWhite;
    private Color gizmoYellow;
    private Color gizmoOrange;
    private Color gizmoRed;

    /// <summary>
    /// An enemy shot while it cannot see the player, with a valid target present, latches
    /// alwaysSeePlayer so it reacts to the shooter. Hits while the player is already seen, while
    /// dead, or with no valid player change nothing.
    /// </summary>
    private void OnDamageFromRangedAttack()
    {
        if (!ZoneManager.IsMultiplayer)
        {
            if (IsPlayerSeen() || isDead 
                || PlayerManager.instancePlayer == null 
                || PlayerManager.instancePlayer.isDead
                || PlayerManager.instancePlayer.isInvisible) 
                return;
        }
        else
        {
            if (IsPlayerSeen() || isDead || !closestPlayerIsFound || ParentRoom.IsAllDeadOrInvis())
                return;
        }
        
        alwaysSeePlayer = true;
    }

    #region Network methods

    /// <summary>
    /// Ignored once the enemy is dead, so ownership cannot be taken over by a corpse.
    /// </summary>
    public virtual void SetOwnerStatus()
    {
        if (currentState == death)
            return;
        
        if (PUN2Controller.Instance.logDetailed)
            DebugHelper.Orange("Enemy " + Guid + " is now owned by local computer");
        
        SetOwnershipStatus(OwnershipStatus.Owner);
    }
    
    public void SetOwnedStatus()
    {
        if (currentState == death)
            return;
        
        if (PUN2Controller.Instance.logDetailed)
            DebugHelper.Orange("Enemy " + Guid + " is now owned by another client");
        
        SetOwnershipStatus(OwnershipStatus.Owned);
    }
    
    /// <summary>
    /// Unlike SetOwnedStatus, this also refreshes the confirmation time when the status is already
    /// Owned, which is what keeps the 1.5 s timeout from firing.
    /// </summary>
    public void ConfirmOwnedStatus()
    {
        SetOwnershipStatus(OwnershipStatus.Owned);
        ownedStatusConfirmTime = Time.time;
    }

    /// <summary>
    /// Repeating the current status does nothing. Becoming Owned asks the owner for its current
    /// state and starts the confirmation clock. Becoming Owner schedules the first confirmation one
    /// period ahead, and becoming NotDefined delays the next volunteer by one period.
    /// </summary>
    private void SetOwnershipStatus(OwnershipStatus newStatus)
    {
        if (newStatus == netStatus) return;

        if (newStatus == OwnershipStatus.Owned)
        {
            PUN2Controller.enemyEvents.RaiseGetEnemyStateEvent(Guid, ParentRoom.Number);
            ownedStatusConfirmTime = Time.time;
        }
        else if (newStatus == OwnershipStatus.Owner)
        {
            confirmOwnershipTimer = Time.time + ConfirmOwnershipPeriod;
        }
        else if (newStatus == OwnershipStatus.NotDefined)
        {
            requestOwnershipTimer = Time.time + RequestOwnershipPeriod;
        }
        else
        {
            Debug.LogError("Unknown ownership status");
            newStatus = OwnershipStatus.NotDefined;
            requestOwnershipTimer = Time.time;
        }

        netStatus = newStatus;

        if (Application.isEditor)
            showStatus = netStatus.ToString();
    }

    /// <summary>
    /// When no closest player is set, the local player is returned and closestPlayerIsFound is
    /// cleared, so the found-checks in sight and range tests fail.
    /// </summary>
    public UnitPlayer closestPlayer
    {
        get
        {
            if (_closestPlayer != null) return _closestPlayer;
            closestPlayerIsFound = false;
            return PlayerManager.instancePlayer;
        }
    }

    /// <summary>
    /// Only single player or the Owner actually moves the agent. Speed is the total MovementSpeed
    /// times its coefficient; for example, 3 times 1.5 gives 4.5. The Owner then broadcasts the
    /// target with PhotonNetwork.Time so Owned clients can drop stale destinations in
    /// GetNetDestData.
    /// </summary>
    public void SetDestination(Vector3 newPoint)
    {
        if (!ZoneManager.IsMultiplayer || netStatus == OwnershipStatus.Owner)
        {
            if (agent.isOnNavMesh)
            {
                agent.SetDestination(newPoint);
                agent.speed = unitStatsManager.GetStatTotalValue(UnitStat.MovementSpeed)
                              * unitStatsManager.GetStatTotalValue(UnitStat.MovementSpeedCoefficient);
                agent.isStopped = false;
            }
            else
            {
                Debug.LogError("Agent is not on NavMesh");
            }
        }

        if (ZoneManager.IsMultiplayer && netStatus == OwnershipStatus.Owner)
        {
            PUN2Controller.enemyEvents.RaiseSendEnemyDestinationEvent(
                Guid, ParentRoom.Number, newPoint, PhotonNetwork.Time);
        }
    }

    /// <summary>
    /// Restores speed without the MovementSpeedCoefficient factor that SetDestination applies.
    /// </summary>
    public void ResetMovementSpeed()
    {
        if (agent.isOnNavMesh)
            agent.speed = unitStatsManager.GetStatTotalValue(UnitStat.MovementSpeed);
    }

    #endregion

    private double lastNetDestTimeStamp;
    /// <summary>
    /// In multiplayer, the owner's snapshot is used once any state data exists, so all clients test
    /// against the same sector.
    /// </summary>
    public int PlayerAttackSector
    {
        get
        {
            if (ZoneManager.IsMultiplayer && stateData != null)
                return stateData.playerAttackSector;
            return closestPlayer.input.attackSector;
        }
    }

    /// <summary>
    /// A destination older than the last applied one is dropped, and equal time stamps are
    /// accepted. Agent speed is not changed on this path.
    /// </summary>
    public void GetNetDestData(Vector3 destPoint, double timeStamp)
    {
        if (lastNetDestTimeStamp > timeStamp) return;
        lastNetDestTimeStamp = timeStamp;
        
        if (agent.isOnNavMesh)
        {
            agent.SetDestination(destPoint);
            agent.isStopped = false;
        }
        else
        {
            Debug.LogError("Agent is not on NavMesh");
        }
    }

    /// <summary>
    /// Lets a newly Owned client catch up: the Owner re-sends its current state with the seed it
    /// was started with.
    /// </summary>
    public void RequestState()
    {
        if (currentState == death || netStatus != OwnershipStatus.Owner) 
            return;

        SendState(GetStateName(currentState), stateSeed);
    }

    /// <summary>
    /// Picks the room's closest player before building the snapshot, and uses a view id of 0 when
    /// that player has no PhotonView. Aim and attack flags are computed locally rather than read
    /// from the previous stateData. The PhotonNetwork.Time stamp lets receivers discard
    /// out-of-order states.
    /// </summary>
    private void SendState(string stateName, int stateSeed)
    {
        if (stateName == null) return;

        int cpId = 0;
        _closestPlayer = ParentRoom.GetClosestPlayer(Center);
        if (closestPlayer != null)
        {
            PhotonView pView = closestPlayer.photonView;
            closestPlayerIsFound = true;
            
            if (pView != null)
            {
                cpId = closestPlayer.photonView.ViewID;
            }
        }
        else
        {
            _closestPlayer = PlayerManager.instancePlayer;
            closestPlayerIsFound = false;
        }

        int playerAttackSector = 0;
        int[] sectorsTakenByEnemy;
            
        if (_closestPlayer != null)
        {
            playerAttackSector = _closestPlayer.input.attackSector;
            sectorsTakenByEnemy = _closestPlayer.DefenceSectors.GetSectorsTakenByEnemy(Guid);
        }
        else
        {
            sectorsTakenByEnemy = new int[0];
        }
                
        stateData = new EnemyStateData
        {
            enemyGuid = Guid,
            roomNumber = ParentRoom.Number,
            enemyStartPos = Center,
            stateName = stateName,
            stateSeed = stateSeed,
            closestPlayerViewId = cpId,
            isAimedByPlayer = IsAimedByPlayer(true),
            isAttackedByPlayer = IsAttackedByPlayer(true),
            playerAttackSector = playerAttackSector,
            attackSectors = sectorsTakenByEnemy,
            timeStamp = PhotonNetwork.Time
        };
        
        PUN2Controller.enemyEvents.RaiseEnemyChangeStateEvent(stateData);
        sendStateTimes++;
    }

    /// <summary>
    /// Enters the death state directly. It bypasses the ownership check, BeforeDeathActions and any
    /// broadcast, and optionally moves the body to the recorded kill position.
    /// </summary>
    private void ForceDeathStateNoAnimation(bool setLastCoord, Vector3 lastCoord = new Vector3())
    {
        if (PUN2Controller.Instance.logDetailed)
            DebugHelper.Orange("Forced death state without animation on enemy " + Guid);
            
        forcedDeathState = true;
        currentState?.Finish();
        currentState = death;
        currentState.Start();
        if (setLastCoord) transform.position = lastCoord;
    }

    /// <summary>
    /// Runs once per enemy. If another client already reported this enemy killed, it is put
    /// straight into death at the reported coordinates, without replaying death effects.
    /// </summary>
    private void OnMultiplayerEventsActivated()
    {
        if (onMultiplayerEventsOnTriggered) return;
        onMultiplayerEventsOnTriggered = true;

        if (!forcedDeathState && currentState != death &&
            PUN2Controller.enemyEvents.IsEnemyKilled(Guid, out Vector3 lastCoord))
        {
            ForceDeathStateNoAnimation(true, lastCoord);
        }
    }
    
    /// <summary>
    /// Pressing T applies 50 ice ranged damage at the enemy's own position through SetEffect.
    /// </summary>
    private void DebugEffects()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            Damage debugDamage = new Damage
            {
                value = 50f, type = DamageType.Ice, method = DamageMethod.Ranged
            };
            SetEffect(debugDamage, transform.position);
        }
    }
}
