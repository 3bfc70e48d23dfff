/*
 * Runs a pet that follows its player owner, fights the closest living enemy in its room and dies
 * once its time-to-live runs out. Awake builds the stats manager, the weapons, the NavMesh agent
 * settings and the effects manager, then calls InitStates and PostInitialize so subclasses can
 * fill in the state machine. Each frame ticks the damage-combining timer and, unless the pet is
 * frozen, runs the current state and the time-to-live check. On the controlling machine a state
 * change draws a new random seed and sends the state name, position, seed and Photon time through
 * the owner's pun2Manager, and other clients apply it in ChangeStateRemotely; move destinations
 * are mirrored the same way. Animation requests go either to a Unity Animator or to a
 * multi-skeleton Spine animator, chosen by rendererType.
 */
using System;
using System.Collections.Generic;
using Main.ConsoleSystem;
using Photon.Pun;
using Photon.Realtime;
using Spine;
using UnityEngine;
using UnityEngine.AI;
using Event = Spine.Event;
using Random = UnityEngine.Random;

/// <summary>
/// Класс петов
/// </summary>
public class UnitPet : Unit, IChangeState, IHitPosition, IGetGuid
{
    /// <summary>
    /// Chooses which component set is used: Sprite uses anim, spriteRenderer and shadow, and
    /// MultiSkeleton uses skeletAnim. The DrawIf attributes below key on this value, and the
    /// Renderer property falls back to spriteRenderer for any other value.
    /// </summary>
    public RendererType rendererType = RendererType.Sprite;

    [Space(5)][Header("Компоненты:")]
    [DrawIf("rendererType", RendererType.Sprite)] public Animator anim;
    [DrawIf("rendererType", RendererType.Sprite)] public SpriteRenderer spriteRenderer;
    /// <summary>
    /// When set, FlipSprite negates the requested flip before writing it to spriteRenderer.flipX.
    /// </summary>
    [DrawIf("rendererType", RendererType.Sprite)] public bool inverseSpriteFlip;
    [DrawIf("rendererType", RendererType.Sprite)] public SpriteRenderer shadow;
    [DrawIf("rendererType", RendererType.MultiSkeleton)] public MultiSkeletonAnimationEnemy skeletAnim;
    public Rigidbody body;
    public Collider damageReciever;
    public Collider obstacleCollider;
    public NavMeshAgent agent;
    public UnitSFX sfx;
    public FXEventSystem vfx;
    /// <summary>
    /// Forces the gib branch of BeforeDeathActions even when statsManager.GibsFlag is false, though
    /// gibs still appear only if vfx.allowGibs is true.
    /// </summary>
    public bool alwaysDieWithGibs = false;
    [Range(0, 100)][Tooltip("Шанс анимации при получении урона")]
    public int hitAnimationChance;
    [Tooltip("Количество различных анимаций смерти")]
    public int deathAnimationsCount = 1;
    
    [Space(20)] [Tooltip("Базовые параметры")]
    public PetStats baseStats;

    [Space(5)][Header("Защита от урона")][SerializeField]
    private List<DamageResist> baseDamageResists = new List<DamageResist>(10)
    {
        new DamageResist { type = DamageType.Physical, value = 0 },
        new DamageResist { type = DamageType.Acid, value = 0 },
        new DamageResist { type = DamageType.Fire, value = 0 },
        new DamageResist { type = DamageType.Poison, value = 0 },
        new DamageResist { type = DamageType.Mental, value = 0 },
        new DamageResist { type = DamageType.Electrical, value = 0 },
        new DamageResist { type = DamageType.Ice, value = 0 },
        new DamageResist { type = DamageType.Oxygen, value = 0 },
        new DamageResist { type = DamageType.Bio, value = 0 },
        new DamageResist { type = DamageType.Radiation, value = 0 },
    };

    [Space(10)]
    [Tooltip("Шанс оставить на полу пятно крови при ранении")]
    [Range(0, 100)] public int ChanceToSplashBlood = 10;
    [Space(10)][Tooltip("Параметры рукопашной атаки")]
    public EnemyMeleeParams meleeParams = new EnemyMeleeParams();
    [Space(10)][Tooltip("Параметры атаки на расстоянии")]
    public EnemyRangedWeapParams rangedParameters = new EnemyRangedWeapParams();
    [Space(10)][Tooltip("События по смерти")]
    public GamePlayEvents.GamePlayEvent[] dieEvents;
    [Tooltip("Радиус следования за хозяином")]
    public int ownerRadius = 2;
    
    [Space][Header("***************** Debug **********************")] 
    [Tooltip("Название текущего состояния (отладка)")]
    public string _currentStateName;
    [Tooltip("Отображение Guid")]
    public string _guid;

    public UnitState currentState;
    [HideInInspector] public PetStatsManager statsManager;
    [HideInInspector] public PetRangedWeapon rangedWeapon;
    [HideInInspector] public PetMeleeWeapon meleeWeapon;
    /// <summary>
    /// OnDisable checks this flag so that death.OnDeathEnd runs from there at most once for a pet
    /// that is already dead.
    /// </summary>
    [HideInInspector] public bool diedCompletely = false;
    /// <summary>
    /// While this is false, OnEnable keeps the sprite hidden if the pet is re-enabled in the death
    /// state.
    /// </summary>
    [HideInInspector] public bool lastAnimationFramePlayed = false;

    /// <summary>
    /// Stays null until a subclass assigns it in InitStates. While it is null, isDead returns
    /// false.
    /// </summary>
    protected UnitState death;
    protected UnitState endGame;
    protected readonly EffectsManager effectManager = new EffectsManager();

    public override event Action OnDie;
    public event Action OnDieEnd;
    /// <summary>
    /// Starts with an empty handler, so Update can invoke it without a null check.
    /// </summary>
    public event Action OnUpdate = () => { return; };
    public event Action OnFixedUpdate;
    public event Action OnLateUpdate;

    public delegate void OnTrigger(Collider collider);
    public event OnTrigger OnTriggerStayCall;
    public delegate void OnCollision(Collision collider);
    public event OnCollision OnCollisionEnterCall;

    [HideInInspector] public UnitPlayer owner;
    /// <summary>
    /// Set to transform.position in Awake and replaced by every SetEffect or SetDamage call.
    /// VisualizeHit places its particles, splash and stain from this point.
    /// </summary>
    protected Vector3 lastHitPoint;
    public Vector3 HitPosition => lastHitPoint;

    public virtual Direction4Diagonal MoveDirection
    {
        get { return AngleHelper.Vector2Direction4Diagonal(agent.velocity); }
    }
    
    public virtual Direction8 MoveDirection8
    {
        // The vertical component is doubled before the direction is classified, so a velocity of
        // (1, 0.3) is treated as (1, 0.6).
        get { return AngleHelper.Vector2Direction8(new Vector2(agent.velocity.x, agent.velocity.y * 2f)); }
    }

    public bool SpriteFlipped => spriteRenderer.flipX;

    public AnimationStateName CurrentAnimationState { get; protected set; }
    public TrackEntry CurrentAnimation { get; protected set; }
    protected Direction8 lastFaceDirection;

    public Vector3 Center => transform.position;
    public Vector2 VisualCenter => spriteRenderer.bounds.center;
    public Room ParentRoom { get; protected set; }

    protected RaycastHit[] hitResults = new RaycastHit[20];
    protected NavMeshHit navMeshHitResult;
    protected Collider[] closeColliders = new Collider[2];
    /// <summary>
    /// Awake fills this mask with the Enemy, Wall, Border and Item layers.
    /// </summary>
    protected LayerMask hitMask;

    /// <summary>
    /// Reading EnemyInMeleeRange or calling GetMeleePoint overwrites this target, and a location
    /// change clears it. DirectionToLastTargetEnemy reads its Center, so the target must be
    /// non-null when that property is used.
    /// </summary>
    protected UnitEnemy lastTargetEnemy;
    public UnitEnemy LastTargetEnemy => lastTargetEnemy;
    
    public Direction8 DirectionToLastTargetEnemy
    {
        get { return AngleHelper.Vector2Direction8(lastTargetEnemy.Center - Center); }
    }

    public bool HasOwner => owner != null && !owner.isDead;

    protected float deathTime;

    /// <summary>
    /// Returns false while there is no current state or no death state. Otherwise it returns true
    /// only while the death state is the current one.
    /// </summary>
    public override bool isDead
    {
        get
        {
            if (currentState == null || death == null)
                return false;
            return currentState == death;
        }
    }

    public override Renderer Renderer
    {
        get
        {
            switch (rendererType)
            {
                case RendererType.Sprite:
                    return spriteRenderer;
                case RendererType.MultiSkeleton:
                    return skeletAnim.Renderer;
                default:
                    return spriteRenderer;
            }
        }
    }

    public string Guid { get; private set; }

    /// <summary>
    /// Rebuilt on every state change, from a locally drawn seed or from the seed received over the
    /// network. This lets the controlling and remote copies build it from the same value.
    /// </summary>
    public ThreadRandom stateRandom { get; private set; }
    private int stateSeed;
    /// <summary>
    /// Timestamps of the last accepted remote state and destination. Messages with an older Photon
    /// time are dropped.
    /// </summary>
    private double lastNetStateTimeStamp = 0d;
    private double lastNetDestTimeStamp = 0d;

    /// <summary>
    /// True when the pet has no owner or its owner is controlled locally. It gates ChangeState, the
    /// time-to-live death and all network sends.
    /// </summary>
    private bool IsControlledLocally => owner == null || owner.IsControlledLocally;

    /// <summary>
    /// The order of these steps matters. The stats manager must exist before the weapon parameters
    /// and the effects manager are initialized, and InitStates runs after the weapons exist, so
    /// states built there can use them.
    /// </summary>
    void Awake()
    {
        type = UnitType.Pet;
        hitMask = LayerMask.GetMask("Enemy", "Wall", "Border", "Item");
        
        statsManager = new PetStatsManager(baseStats, baseDamageResists);
        statsManager.unitName = name;
        // Stat-driven death goes through Die, so it follows the same state-change path as a
        // time-out.
        statsManager.OnDie += Die;
        statsManager.OnGetDamage += DamageCombiner;
        
        rangedParameters.Initialize(statsManager);
        rangedWeapon = new PetRangedWeapon(this);
        meleeParams.Initialize(statsManager);
        meleeWeapon = new PetMeleeWeapon(this);

        if (null != agent)
        {
            // Unity's integer Random.Range excludes the maximum, so each pet gets an avoidance
            // priority from 0 to 99.
            agent.avoidancePriority = Random.Range(0, 100);
            agent.speed = baseStats.movementSpeed;
            // The agent does not rotate the transform. Facing is expressed by FlipToMovement,
            // FlipToAttackDirection and the animation direction parameters.
            agent.updateRotation = false;
        }

        InitStates();
        effectManager.unitStatsManager = statsManager;
        effectManager.unit = this;
        effectManager.Initialize();
        if (null != vfx)
        {
            effectManager.vfxSystem = vfx;
            vfx.Initialize(this);
        }

        lastHitPoint = transform.position;
        ParentRoom = GetComponentInParent<Room>();
        // OnLocationChanged removes this subscription itself once the pet is dead or has no owner.
        ZoneManager.Instance.OnChangeLocation += OnLocationChanged;

        PostInitialize();

        if (rendererType == RendererType.MultiSkeleton)
            skeletAnim.Event += SetAnimationEvent;
    }

    protected virtual void OnEnable()
    {
        effectManager.OnEnable();
        if (currentState == death && !lastAnimationFramePlayed && spriteRenderer != null)
        {
            spriteRenderer.enabled = false;
        }
    }

    protected virtual void OnDisable()
    {
        //если петик "погиб" и был отключен без проигрования анимации, то просто вызываем внутренние события
        if (currentState == death && !diedCompletely)
        {
            death.OnDeathEnd();
            diedCompletely = true;
        }

        effectManager.OnDisable();
    }

    void Update()
    {
        // The damage-combining timer keeps running even while the pet is frozen; everything after
        // the frozen check is skipped.
        CombineDamageTimer();
        if (isFrozen)
            return;

        OnUpdate();
        UpdateCurrentState();
        UpdateEvents();
        UpdateTTLtimer();
    }

    void LateUpdate()
    {
        OnLateUpdate?.Invoke();
    }

    private void FixedUpdate()
    {
        OnFixedUpdate?.Invoke();
    }

    private void OnTriggerStay(Collider collider)
    {
        OnTriggerStayCall?.Invoke(collider);
    }

    private void OnCollisionEnter(Collision collision)
    {
        OnCollisionEnterCall?.Invoke(collision);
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

    public override void SetDamage(Damage effect, Vector3 hitPoint)
    {
        effect = effect.Clone();
        lastHitPoint = hitPoint;
        effectManager.SetEffect(effect);
    }

    protected virtual void InitStates() { }
    protected virtual void PostInitialize() { }

    /// <summary>
    /// Remote copies never change state here and only follow ChangeStateRemotely. A null state or a
    /// second entry into death is logged and refused. The old state is finished before the new one
    /// is stored. BeforeDeathActions runs before the death state's Start, so OnDie, the gibs and
    /// the die events come before the death animation logic.
    /// </summary>
    public override void ChangeState(UnitState newState)
    {
        if (!IsControlledLocally)
        {
            return;
        }

        if (newState == null)
        {
            Debug.LogError($"Пытались перейти в null стейт на объекте {this.gameObject.name}");
            return;
        }

        if (currentState == death && newState == death)
        {
            Debug.LogError("Trying to enter death state repeatedly");
            return;
        }

        if (currentState != null)
        {
            currentState.Finish();
        }

        currentState = newState;
        
        string newStateName = GetStateName(currentState);
        // A fresh seed for every state. SendState ships it so that remote copies build stateRandom
        // from the same value.
        stateSeed = Random.Range(Int32.MinValue, Int32.MaxValue);
        stateRandom = new ThreadRandom(stateSeed);
        if (IsControlledLocally)
            SendState(newStateName, stateSeed);

        if (currentState == death)
            BeforeDeathActions();

        currentState.Start();
        DisplayState(newStateName);
    }

    protected void DisplayState(string stateName)
    {
    }

    public override void Die()
    {
        // Returning early here keeps a repeated death from reaching the error log in ChangeState.
        if (currentState == death)
            return;
        ChangeState(death);
    }

    protected virtual void BeforeDeathActions()
    {
        if (shadow != null)
            shadow.enabled = false;

        if (body != null)
            body.velocity = Vector2.zero;

        // OnDie fires before the gibs and before dieEvents run.
        OnDie?.Invoke();

        if (alwaysDieWithGibs || statsManager.GibsFlag)
        {
            // For sprites, the sprite and shadow are hidden. For skeletons, the renderer's parent
            // object is deactivated. Then the gibs are shown in place of the body.
            if (vfx.allowGibs)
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
        
        CallEventsOfDie();
    }

    protected void CallEventsOfDie()
    {
        foreach (var c in dieEvents)
        {
            // Null entries in dieEvents are skipped; each remaining event receives this pet.
            if (c != null)
                c.Run(this);
        }
    }
    
    /// <summary>
    /// A dead or ownerless pet stops listening for location changes. Otherwise, when the new
    /// location is a different Room, the pet is moved under its PcContainer at a random point
    /// within 1 unit of the owner. The agent is turned off and on after this teleport so it
    /// re-attaches to the NavMesh. The target is cleared because it belonged to the old room.
    /// </summary>
    protected void OnLocationChanged()
    {
        if (isDead || owner == null)
        {
            ZoneManager.Instance.OnChangeLocation -= OnLocationChanged;
            return;
        }

        Room rm = ZoneManager.Instance.actualLocation as Room;
        if (rm == ParentRoom)
            return;

        transform.SetParent(rm!.PcContainer);
        transform.position = AngleHelper.OnFloor((Vector2)owner.Center + Random.insideUnitCircle);

        agent.enabled = false;
        agent.enabled = true;

        ParentRoom = rm;
        lastTargetEnemy = null;
    }

    void UpdateCurrentState()
    {
        if (currentState != null)
        {
            currentState.Update();
        }
    }

    private void UpdateEvents()
    {
    }

    void UpdateTTLtimer()
    {
        if (isDead)
            return;
        // Init must run before the first Update. deathTime starts at 0, so Time.time is already
        // past it and the controlling side would call Die at once.
        if (Time.time >= deathTime && IsControlledLocally)
            Die();
    }

    /// <summary>
    /// Forwards an event name to the current state. The name "OnDieEnd" also switches off the
    /// Animator.
    /// </summary>
    private void SetAnimationEvent(string eventName)
    {
        if (currentState != null)
            currentState.SetAnimEvent(eventName);

        if (eventName == "OnDieEnd")
            anim.enabled = false;
    }

    /// <summary>
    /// The Spine-signature handler subscribed to skeletAnim.Event in Awake. It forwards the event
    /// data name to the current state.
    /// </summary>
    protected void SetAnimationEvent(TrackEntry trackEntry, Event e)
    {
        if (currentState != null)
            currentState.SetAnimEvent(e.Data.Name);
    }

    /// <summary>
    /// Подключить петика
    /// </summary>
    /// <param name="owner"></param>
    public void Init(UnitPlayer owner)
    {
        this.owner = owner;
        // For example, with Time.time at 12 and a total TimeToLive of 30, the pet dies at 42 on
        // the controlling side.
        deathTime = Time.time + statsManager.GetStatTotalValue(UnitStat.TimeToLive);
    }

    #region Сигналы аниматора

    /// <summary>
    /// Развернуться по направлению движения
    /// </summary>
    public bool FlipToMovement()
    {
        // Below 0.05 horizontal speed the facing is left unchanged, so a nearly still pet does not
        // flicker between sides.
        if (Math.Abs(agent.velocity.x) < 0.05f)
            return false;

        if (rendererType != RendererType.Sprite)
            return false;
        
        anim.SetInteger("Direction", (int)MoveDirection);

        float angle = AngleHelper.Vector2EulerZ(agent.velocity);
        // Velocity angles above 90 and up to 270 set the flip. For example, a velocity of (-1, 0)
        // gives 180, so the sprite is flipped.
        bool setInverted = angle > 90 && angle <= 270;
        FlipSprite(setInverted);

        // Returns false both when nothing changed and when the sprite ends up unflipped.
        return setInverted;
    }
    
    /// <summary>
    /// Развернуться по направлению атаки
    /// </summary>
    public Direction4Diagonal FlipToAttackDirection()
    {
        // Without a target, or for skeleton rendering, the method only reports MoveDirection and
        // changes nothing.
        if (lastTargetEnemy == null)
            return MoveDirection;

        if (rendererType != RendererType.Sprite)
            return MoveDirection;
        
        Vector2 vector = lastTargetEnemy.Center - Center;
        var vectorDir = AngleHelper.Vector2Direction4Diagonal(vector);
        anim.SetInteger("Direction", (int)vectorDir);
        
        var angle = AngleHelper.Vector2EulerZ(vector);
        bool setInverted = angle > 90 && angle <= 270;
        FlipSprite(setInverted);

        return vectorDir;
    }

    protected virtual void FlipSprite(bool isFlipped)
    {
        // Every flip goes through this method, so inverseSpriteFlip applies to movement, attack
        // and explicit directions alike.
        spriteRenderer.flipX = inverseSpriteFlip ? !isFlipped : isFlipped;
    }

    #endregion

    #region Сигналы ИИ

    /// <summary>
    /// Видит ли петик противника?
    /// В зачаточном состоянии.
    /// Показывает есть ли противники в радиусе видимости. Сквозь все стены, просто по радиусу.
    /// </summary>
    public bool SeesEnemies => ParentRoom.GetClosestAliveEnemy(Center, out float distance) != null && distance <= baseStats.sight;

    /// <summary>
    /// Противник в радиусе атаки? Рукопашной.
    /// </summary>
    public bool EnemyInMeleeRange
    {
        // Reading this property has a side effect: lastTargetEnemy is replaced by the closest
        // living enemy, or by null if there is none.
        get
        {
            lastTargetEnemy = ParentRoom.GetClosestAliveEnemy(Center, out float distance);
            if (lastTargetEnemy == null)
                return false;

            return distance <= meleeParams.AtkRange;
        }
    }
    
    /// <summary>
    /// Получить точку куда подбежать для атаковать
    /// </summary>
    public Vector3 GetMeleePoint(out float speed)
    {
        // The returned speed is always the base movement speed. With no enemy and no owner the pet
        // stays at its Center. With no enemy but an owner it gets a random floor point within
        // ownerRadius of the owner. Otherwise it gets the enemy's position on the floor.
        speed = baseStats.movementSpeed;

        lastTargetEnemy = ParentRoom.GetClosestAliveEnemy(Center, out float distance);
        if (lastTargetEnemy == null)
        {
            if (owner == null)
                return Center;
            return AngleHelper.OnFloor((Vector2)owner.Center + Random.insideUnitCircle * ownerRadius);
        }

        return AngleHelper.OnFloor(lastTargetEnemy.Center);
    }
    
    #endregion

    public void SetDeadBodyLayer()
    {
        // Moves the active renderer, sprite or skeleton, onto the EnemyBodies sorting layer.
        Renderer.sortingLayerName = "EnemyBodies";
    }
    
    public void VisualizeHit()
    {
        vfx.AnimateColorBlink();
        vfx.ShowHitParticles(lastHitPoint);
        vfx.ShowHitSplash(lastHitPoint);
        // Color blink, particles and splash appear on every hit. The ground stain appears only
        // when the ChanceToSplashBlood roll succeeds.
        if (RandomHelper.Dice(ChanceToSplashBlood))
            vfx.ShowGroundStain(transform.position, ZoneManager.Instance.actualLocation);
    }

    public void OnDieEndActions()
    {
        OnDieEnd?.Invoke();
    }

    /// <summary>
    /// Sprite rendering applies both activation and deactivation through Animator parameters.
    /// Skeleton rendering ignores deactivation and just returns the current track.
    /// </summary>
    public virtual TrackEntry SetAnimationState(AnimationStateName state, bool active, int idx = -2, Direction8 dir = Direction8.None)
    {
        if (active || rendererType == RendererType.Sprite)
        {
            CurrentAnimationState = state;
            return UpdateAnimationState(active, idx, false, dir);
        }

        return CurrentAnimation;
    }

    /// <summary>
    /// An idx of -2 means "no index". Any idx of -1 or more makes Melee and Death use integer
    /// parameters, while ShootPrimary only fires its trigger and does not pass the index.
    /// </summary>
    private TrackEntry UpdateAnimationState(bool active = true, int idx = -2, bool forcePickTime = false, Direction8 dir = Direction8.None)
    {
        if (rendererType == RendererType.Sprite)
        {
            if (dir != Direction8.None)
            {
                // An explicit direction sets both the Animator direction and the sprite flip
                // before any parameter is changed.
                anim.SetInteger("Direction", (int)AngleHelper.Direction8ToDirection4Diagonal(dir));
                FlipSprite(AngleHelper.IsInLeftSemiCircle(dir));
            }

            switch (CurrentAnimationState)
            {
                case AnimationStateName.Idle:
                    anim.SetBool("Idle", active);
                    break;
                case AnimationStateName.Move:
                    anim.SetBool("Move", active);
                    break;
                case AnimationStateName.Melee:
                    if (idx >= -1)
                        anim.SetInteger("Melee", idx);
                    else
                        anim.SetBool("Melee", active);
                    break;
                case AnimationStateName.Hit:
                    anim.SetBool("Hit", active);
                    break;
                case AnimationStateName.Death:
                    if (idx >= -1)
                        anim.SetInteger("Die", idx);
                    else
                        anim.SetTrigger("Die");
                    break;
                case AnimationStateName.ShootPrimary:
                    if (idx >= -1)
                        anim.SetTrigger("Ranged");
                    else
                        anim.SetBool("Ranged", active);
                    break;
                case AnimationStateName.Throw:
                    anim.SetBool("Throw", active);
                    break;
            }

            // The sprite path has no Spine track to return.
            return null;
        }

        if (rendererType == RendererType.MultiSkeleton)
        {
            if (!active)
                return null;

            // Looped Move and Idle, or a forced pick, keep the previous track's time. For example,
            // a Move track at 0.4 s that changes direction starts the new animation at 0.4 s.
            bool isLooped = CurrentAnimationState == AnimationStateName.Move || CurrentAnimationState == AnimationStateName.Idle;
            bool pickTime = (forcePickTime || isLooped) && CurrentAnimation != null;
            float trackTime = 0f;
            if (pickTime)
                trackTime = CurrentAnimation.TrackTime;

            // When no direction is given, attack-type states face the last target, so that target
            // must be set. Death uses skeletAnim.deathDirection, and all other states use the
            // velocity direction.
            if (dir == Direction8.None)
            {
                switch (CurrentAnimationState)
                {
                    case AnimationStateName.Melee:
                    case AnimationStateName.Roll:
                    case AnimationStateName.ShootPrimary:
                    case AnimationStateName.Throw:
                        dir = DirectionToLastTargetEnemy;
                        break;
                    case AnimationStateName.Death:
                        dir = skeletAnim.deathDirection;
                        break;
                    default:
                        dir = MoveDirection8;
                        break;
                }
            }

            CurrentAnimation = skeletAnim.SetAnimation(CurrentAnimationState, dir, isLooped);
            // Remembers the facing actually used for the skeleton animation.
            lastFaceDirection = dir;
            if (pickTime)
                CurrentAnimation.TrackTime = trackTime;

            return CurrentAnimation;
        }

        return null;
    }

    /// <summary>
    /// An ownerless pet sends nothing. The Photon time stamp lets receivers drop out-of-order
    /// states.
    /// </summary>
    private void SendState(string stateName, int stateSeed)
    {
        if (owner == null)
            return;

        PetStateData data = new PetStateData
        {
            guid = Guid,
            startPos = Center,
            stateName = stateName,
            stateSeed = stateSeed,
            timeStamp = PhotonNetwork.Time
        };
        owner.pun2Manager.SendPetStateData(data);
    }

    /// <summary>
    /// Only remote copies apply received states. A dead pet, a missing state dictionary, a zero
    /// timestamp, an older timestamp or an unknown state name each end the call. Equal timestamps
    /// are accepted. The pet snaps to the sender's start position and reuses the sender's seed, and
    /// it does not send the state back.
    /// </summary>
    public void ChangeStateRemotely(PetStateData psd)
    {
        Debug.Log("New state: " + psd.stateName);
        if (IsControlledLocally)
            return;

        if (currentState == death)
            return;

        if (stateDic == null)
        {
            Debug.LogError($"State dictionary is not defined on pet {gameObject.name}");
            return;
        }

        if (psd.timeStamp == 0d)
        {
            Debug.LogError("State does not contain time stamp");
            return;
        }

        if (psd.timeStamp < lastNetStateTimeStamp)
        {
            DebugHelper.Orange("Received pet state is older than the previous one");
            return;
        }

        lastNetStateTimeStamp = psd.timeStamp;

        if (!stateDic.ContainsKey(psd.stateName))
        {
            Debug.LogError($"No actual state found for state name {psd.stateName} on pet {gameObject.name}");
            return;
        }

        UnitState newState = stateDic[psd.stateName];
        currentState?.Finish();
        currentState = newState;
        transform.position = psd.startPos;
        stateRandom = new ThreadRandom(psd.stateSeed);

        if (currentState == death)
            BeforeDeathActions();

        currentState.Start();
    }

    /// <summary>
    /// On a remote copy this method does not move the agent. The controlling side moves it only
    /// when it is on the NavMesh, and it broadcasts the point only in multiplayer with an owner.
    /// </summary>
    public void SetDestination(Vector3 newPoint)
    {
        if (IsControlledLocally)
        {
            if (agent.isOnNavMesh)
            {
                agent.SetDestination(newPoint);
                agent.isStopped = false;
            }
            else
            {
                Debug.LogError("Agent is not on NavMesh");
            }
        }

        if (ZoneManager.IsMultiplayer && IsControlledLocally && owner != null)
            owner.pun2Manager.SendPetDestinationData(Guid, newPoint, PhotonNetwork.Time);
    }

    public void SetDestPointRemotely(Vector3 destPoint, double timeStamp)
    {
        if (IsControlledLocally)
            return;

        // A destination with an equal timestamp is still applied; only strictly older ones are
        // dropped.
        if (lastNetDestTimeStamp > timeStamp)
            return;

        lastNetDestTimeStamp = timeStamp;

        if (agent.isOnNavMesh)
        {
            agent.SetDestination(destPoint);
            agent.isStopped = false;
            return;
        }

        Debug.LogError("Agent is not on NavMesh");
    }

    /// <summary>
    /// Only the first guid is kept; later calls are ignored. _guid mirrors it for display in the
    /// inspector.
    /// </summary>
    public void OnGuidLabelAttached(string guid)
    {
        if (Guid != null)
            return;

        this.Guid = guid;
        _guid = guid;
    }
}
