/*
 * Runs a player character in Unity. Awake and Start wire inventory, stats, effects and input, and
 * then each Update copies the current input into move and aim directions, steps the current
 * UnitState through the OnUpdate event and fires the ranged weapon. The base-layer clip is chosen
 * from a state name, the face direction and the ranged weapon subtype; shot and one-off clips play
 * on separate attack and secondary layers. In multiplayer the owning copy forwards its input and
 * state changes through the PUN2 manager, while a remote copy replays received input, ignores
 * local state changes and eases toward received coordinates in FixedUpdate. Death comes from the
 * stats manager's OnDie: an equipped resurrection item is consumed and resurrection is queued on
 * OnDie, otherwise the unit goes straight to the death state.
 */
using AsusAuraEffects;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UI.Map;
using UnityEngine;

/// <summary>
/// InitStates is empty here and is where a derived class builds its states; idleState and
/// deathState must be set before ChangeState, Die or ResurrectFinish use them.
/// </summary>
public class UnitPlayer : Unit, IChangeState, IHitPosition, IFlipProps {

	public delegate void OnCollision(Collision collider);
	public delegate void OnTrigger(Collider collider);

	/// <summary>
	/// Die adds Resurrect and StopMadnessSound to this event, each removed first so it is attached
	/// at most once; InvokeOnDieEvents raises it.
	/// </summary>
	public override event Action OnDie;
	public event OnTrigger OnTriggerStayCallback;
	public event OnCollision OnCollisionEnterCallback;
	public event Action OnUpdate;
	public event Action OnFixedUpdate;
	public event Action OnLateUpdate;
	public event Action OnDeactivated;
	/// <summary>
	/// Subscribers get the Resurrection component's Execute as a callback; Die falls back to
	/// HardDie when nothing is subscribed yet.
	/// </summary>
	public event Action<Action> OnResurrect;
	public event Action OnWeaponChange;
	public event Action OnShakeOff;
    public event Action OnRollBegin;
    public event Action OnRollEnd;
    public event Action<AnimationStateName> OnStateChanged;
	public event Action<Direction8> OnMoveDirectionChanged;
	public event Action<Direction8> OnFaceDirectionChanged;
	public event Action<Direction8> OnAimDirectionChanged;
	public event Action<float> OnDamageDecalsAlphaChanged;
	public event Action<bool> OnHighlightChanged;
	public event Action<Room> OnEnterRoom;
	public event Action<int, float> OnSpellStarted;

	[EnumPopup("Type")]
	public CharacterType charType;

	[Header("Основные компоненты")]
	public Rigidbody body;
	public CapsuleCollider capsule;
	public Collider hitBox;
	public Collider legsTrigger;
	public GameObject deadCollider;
	public FXEventSystem vfx;
	public UnitSFX unitSfx;

	public PlayerTriggerInteractiveObjects triggerIteractiveObjects;
	public UnitMessage.PlayerMessages playerMessages;
	public SpriteRenderer shadow;
	/// <summary>
	/// Resolves to the skeleton player's renderer, so toggling it in ResurrectFinish shows or hides
	/// the character body but not the shadow or name label.
	/// </summary>
	public override Renderer Renderer => skeletAnim.Renderer;
	/// <summary>
	/// IsInSafeZone counts as invulnerability for outside callers; SetDamage and SetEffect check
	/// the same two conditions directly.
	/// </summary>
	public override bool IsInvulnerable => isInvulnerable || IsInSafeZone;
	/// <summary>
	/// Death is known only by state identity, so isDead turns true as soon as
	/// ChangeState(deathState) runs and false again when ResurrectFinish switches to idle.
	/// </summary>
	public override bool isDead => currentState == deathState;
	public bool IsLookingUp {
		get {
			return FaceDirection == Direction8.UpLeft ||
				   FaceDirection == Direction8.UpRight ||
				   FaceDirection == Direction8.Up;
		}
	}
	public MultiSkeletonAnimationPlayer skeletAnim;
	public AnimationsContainer animClips;
	public RangedWeapon rangedWeapon;
	public MeleeWeapon meleeWeapon;
	public PlayerActionProgressBar progressBar;
	public TMPro.TextMeshPro playerName;

	/// <summary>
	/// One zero entry per damage type; in InitPlayer, CheckBonusResistOfDifficultyGame adds
	/// difficulty bonuses into these same objects, and ResurrectFinish hands the list to
	/// ResetPlayerStats again.
	/// </summary>
	[Space(5), Header("Защита от урона")]
	[SerializeField] protected List<DamageResist> baseDamageResists = new List<DamageResist>() {
		new DamageResist() { type = DamageType.Physical, value = 0 },
		new DamageResist() { type = DamageType.Acid, value = 0 },
		new DamageResist() { type = DamageType.Fire, value = 0 },
		new DamageResist() { type = DamageType.Poison, value = 0 },
		new DamageResist() { type = DamageType.Mental, value = 0 },
		new DamageResist() { type = DamageType.Electrical, value = 0 },
		new DamageResist() { type = DamageType.Ice, value = 0 },
		new DamageResist() { type = DamageType.Oxygen, value = 0 },
		new DamageResist() { type = DamageType.Bio, value = 0 },
		new DamageResist() { type = DamageType.Radiation, value = 0 },
	};

	[HideInInspector] public PlayerStatsManager playerStatsManager;
	[Space(5), Header("Прочие параметры")]
	public Sprite inventoryCharacterSprite;
	public BasePlayerStats baseStats;
	/// <summary>
	/// VisualizeHit adds a random whole number from -1 to 1 to this, so with 3 the next hit sound
	/// waits 2, 3 or 4 seconds.
	/// </summary>
	[Tooltip("Задержка между проигрыванием звука получения урона")]
	public float hitSfxDelay = 3f;
	[Tooltip("Звук переката")]
	public AudioClip[] flipSound;
	[Tooltip("Слот кувырка (клавиша кувырка)")]
	public int dodgeSlot = DodgeSpell;
	[Tooltip("Звук воскрешения")]
	public AudioClip[] resurrectSound;
	[Tooltip("Звуки безумия (в порядке увеличения частоты сердечных сокращений)")]
	public AudioClip[] madnessSounds;
	/// <summary>
	/// CheckMadnessEffects turns this percentage into an absolute mind value: with a mind limit of
	/// 100 and 20 here, madness sounds start at mind 20 or below.
	/// </summary>
	[Tooltip("Уровень психического здоровья в процентах, при котором начнут воспроизводиться звуки безумия")]
	[Range(0, 100)]
	public int madnessSoundsTreshold = 20;
	/// <summary>
	/// After each TryShoot, IsInDangerMode stays true this many seconds and makes the face follow
	/// the aim; PlayShootAnimation also passes it when clearing the attack layer.
	/// </summary>
	[Tooltip("Время перемещения в режиме опасности")]
	public float dangerModeTime = 2f;
	[Tooltip("Слоты для паразитов")]
	public ParasiteSlot[] parasiteSlots;

	/// <summary>
	/// SetDamageMaskVisibility writes the decal alpha into the skeleton slot named by each entry.
	/// </summary>
	[Tooltip("Слоты повреждений на скелете")]
	private List<SpineSlotAttachSkin> damageSlots = new List<SpineSlotAttachSkin>();

	/// <summary>
	/// Replaced only through ChangeState or ChangeStateRemoteControlled, which Finish the old state
	/// before Start on the new one; UpdateCurrentState ticks it every unfrozen frame.
	/// </summary>
	public UnitState currentState;
	protected UnitState idleState;
	protected UnitState deathState;

	/// <summary>
	/// SetInput replaces this reference on each input event; on remote copies Update overwrites it
	/// with a copy of netInput every frame.
	/// </summary>
	public UnitStateInput input = new UnitStateInput();
	// номер «заклинания» клавиши кувырка (после трёх клавиш способностей; у неё нет иконки на панели заклинаний)
	public const int DodgeSpell = 3;
	public static bool debugInvulnerability = false;

	[HideInInspector] public Direction8 lastAttackDirection;
	[HideInInspector] public Direction8 lastMoveDir;
	[HideInInspector] public bool isInvisible;
	[HideInInspector] public bool isKillsParasites;

	/// <summary>
	/// Awake maps each death reason to an index; Wounds and Parasite share index 0.
	/// </summary>
	[HideInInspector]
	public Dictionary<DeathReasons, int> effectTypeToDeath = new Dictionary<DeathReasons, int>();

	protected RangedWeaponParams defaultRangedParams;
	protected PlayerMeleeParams defaultMeleeParams;
	/// <summary>
	/// InitPlayer replaces this instance before InitStats wires it up, and Awake finishes before
	/// OnEnable, so the lifecycle calls reach the InitPlayer instance.
	/// </summary>
	protected EffectsManager effectsManager = new EffectsManager();

	[HideInInspector] public PlayerMoveHandler moveHandler;
	[HideInInspector] public InventorySystem.PlayerInventorySystem inventory;
	[HideInInspector] public PlayerResources resources;

	[HideInInspector] public Material runtimeMaterial;
	[HideInInspector] public Texture2D runtimeAtlas;

	public InventorySystem.SlotItem ActiveWeaponItem {
		get { return inventory.Equip.CurrentWeapon; }
	}
	/// <summary>
	/// Null when no weapon is equipped; every animation lookup then uses the Pistol subtype.
	/// </summary>
	public WeaponData CurrentRangedWeaponData { get; private set; }
	public PlayerAttackSectorsManager DefenceSectors { get; private set; }

	protected bool isInvulnerable;
	protected AnimationStateName currentAnimStateBaseLayer;
	protected Direction8 lastFaceDir;
	protected Direction8 lastAimDir;
	protected float lastAttackTime;

	private UsableSpecialItemsResolver specialItemsResolver;
	private Vector2 lastHitPoint;
	private float iniSight;
	private float curSight;
	private float timePlaySoundHit;
	/// <summary>
	/// -1 means no madness loop is playing; StopMadnessSound resets it so the next
	/// CheckMadnessEffects starts a loop again.
	/// </summary>
	private int currentMadnessLevel = -1;
	private bool isResurrecting;
	private bool lastHighlightState;
	private Sounds.AudioSourceObject loopingMadnessSound;

	public virtual bool CanSwapWeapons {
		get {
			return true;
		}
	}
	public Vector3 HitPosition {
		get {
			return lastHitPoint;
		}
	}
	public virtual Vector3 MuzzlePoint {
		get {
			return skeletAnim.GetFirePointPosition();
		}
    }
	/// <summary>
	/// v runs from the visual centre to the fire point and is scaled by 0.75 times its own length,
	/// so the spawn distance is 0.75·|v|²: a 0.8 offset gives 0.48, a 2 offset gives 3.
	/// </summary>
	public virtual Vector3 BulletPoint {
		get {
            Vector3 v = skeletAnim.GetFirePointPosition() - VisualCenter;
            return VisualCenter + (v * (v.magnitude * 0.75f));
        }
	}
	public Vector3 Center {
		get {
			return transform.position;
		}
	}
	public Vector3 LocalCenter {
		get {
			return transform.localPosition;
		}
	}
	/// <summary>
	/// Sits 0.6 units above the transform pivot; BulletPoint measures from here.
	/// </summary>
	public virtual Vector3 VisualCenter {
		get {
			return new Vector3(Center.x, Center.y + 0.6f, Center.z);
		}
    }
	/// <summary>
	/// Raises the change event only when the value differs; FaceDirection and MoveDirection below
	/// follow the same rule.
	/// </summary>
	public Direction8 AimDirection {
		get { return lastAimDir; }
		set {
			if (value != lastAimDir) {
				lastAimDir = value;
				OnAimDirectionChanged?.Invoke(value);
			}
		}
	}
	public Direction8 FaceDirection {
		get { return lastFaceDir; }
		set {
			if (value != lastFaceDir) {
				lastFaceDir = value;
				OnFaceDirectionChanged?.Invoke(value);
			}
		}
	}
	public Direction8 MoveDirection {
		get { return lastMoveDir; }
		set {
			if (value != lastMoveDir) {
				lastMoveDir = value;
				OnMoveDirectionChanged?.Invoke(value);
			}
		}
	}
	public bool IsMoving {
		get {
			return input.move != Direction8.None;
        }
	}
	public bool IsShooting {
		get {
			return input.attack != Direction8.None;
        }
	}
	/// <summary>
	/// With an attack at Time.time 10 and dangerModeTime 2, this stays true until 12.
	/// </summary>
	public virtual bool IsInDangerMode {
		get {
			return Time.time < lastAttackTime + dangerModeTime;
		}
	}
	public bool HasDoorCrackTool {
		get { return inventory.HasItem("DoorCracker"); }
    }
	public Spine.Skin CurrentSpineSkin { get { return skeletAnim.Skeleton.Skin; } }
	public Spine.Skin CurrentSpineSkinUI { get; private set; }
	public Spine.TrackEntry CurrentAnimation { get; private set; }
	public float CurrentDamageDecalsAlpha { get; private set; }

	#region Photon Network
	public PhotonView photonView { get; private set; }
	public PlayerPUN2Manager pun2Manager;
	public Vector3 netAttackVector { get; set; }
	/// <summary>
	/// Latest input received from the network; ProcessNetInput copies it into input so state logic
	/// never changes the buffered value.
	/// </summary>
	private UnitStateInput netInput = new UnitStateInput();
	private Vector3 netCoord;
	/// <summary>
	/// Received position pushed forward by local velocity times lag; FixedUpdate steers toward it
	/// while the body moves.
	/// </summary>
	private Vector3 correctedNetCoord;
	private bool correctedNetCoordIsSet;
	#endregion

	public bool IsControlledLocally {
		get {
			// Always true in single player, so the photonView is only read in multiplayer.
			return !ZoneManager.IsMultiplayer || photonView.IsMine;
		}
	}
	public float VelocityMagnitude {
		get { return body.velocity.magnitude; }
	}
	public Room currentRoom { get; set; }
	public bool isPlaced { get; set; }

	protected ThreadRandom petRandom;

	public int petSeed { get; private set; }

	public AuraVFX auraVFX { get; private set; }

	/// <summary>
	/// Order matters: InitPlayer creates playerStatsManager and specialItemsResolver, which the
	/// inventory subscription and InitStats use, and inventory must exist before InitStats hands it
	/// to the effects manager.
	/// </summary>
	private void Awake() {
		// Gives DefenceSectors a value before Start replaces it for the actual game mode.
		DefenceSectors = new PlayerAttackSectorsManagerSinglePlayer(this);
		iniSight = baseStats.sight;
		curSight = iniSight;
		type = UnitType.Player;
		moveHandler = new PlayerMoveHandler(this, body);
		triggerIteractiveObjects.Init(this);
		progressBar?.Init(this);
		InitPlayer();
		inventory = PlayerInventoryManager.GetPlayerInventory(this);
		inventory.Equip.OnSetWeapon += SetWeapon;
		// SetWeapon is subscribed before RefreshEquip so a weapon set during the refresh goes
		// through SetWeapon.
		inventory.RefreshEquip();
		inventory.Equip.OnEquipChange += CheckEquipItem;
		inventory.OnUseItem += specialItemsResolver.UseQuestItems;
		resources = PlayerProfileController.GetResources();
		InitStats();

		RefreshSpineEquip();
		effectTypeToDeath.Add(DeathReasons.Wounds, 0);
		effectTypeToDeath.Add(DeathReasons.Acid, 1);
		effectTypeToDeath.Add(DeathReasons.Fire, 2);
		effectTypeToDeath.Add(DeathReasons.Mental, 3);
		effectTypeToDeath.Add(DeathReasons.Poison, 4);
		effectTypeToDeath.Add(DeathReasons.Ice, 5);
		effectTypeToDeath.Add(DeathReasons.Electrical, 6);
		effectTypeToDeath.Add(DeathReasons.Parasite, 0);
		photonView = GetComponent<PhotonView>();
		pun2Manager = GetComponent<PlayerPUN2Manager>();
		// A fresh seed per unit; SetPetRandomRemotely overwrites it so that peers can share one
		// sequence.
		petSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
		petRandom = new ThreadRandom(petSeed);
		auraVFX = GetComponent<AuraVFX>();
    }

	private void OnEnable() {
		effectsManager.OnEnable();
    }

	/// <summary>
	/// Chooses the input source: single player and the owning copy listen to the local input
	/// handler, while a remote copy takes input and coordinates from pun2Manager.
	/// </summary>
	private void Start() {
		if (!ZoneManager.IsMultiplayer) {
			DefenceSectors = new PlayerAttackSectorsManagerSinglePlayer(this);
			GamePlayInputHandler.Inst.OnUnitInput += SetInput;
			if (playerName != null) {
				playerName.gameObject.SetActive(false);
			}
		} else {
			DefenceSectors = new PlayerAttackSectorsManagerNet(this);
			if (playerName != null) {
				playerName.text = photonView.Owner.NickName;
			}
			if (photonView.IsMine) {
				GamePlayInputHandler.Inst.OnUnitInput += SetInput;
				// The owner both applies its input and sends the same input to other peers.
				GamePlayInputHandler.Inst.OnUnitInput += pun2Manager.SendInput;
				if (playerName != null) {
					playerName.color = Color.green;
				}
			} else {
				// Remote copies never subscribe SetInput, so local controls cannot steer them.
				pun2Manager.OnPUN2Input += GetNetInput;
				pun2Manager.OnPUN2Coord += OnGetPUN2Coord;
				IsoSpriteSorting iso = GetComponent<IsoSpriteSorting>();
				if (iso != null) {
					iso.player = false;
				}
			}
		}
		// States are built before UpdateCurrentState is attached, so the first tick already has
		// them.
		InitStates();
		OnUpdate += UpdateCurrentState;
		skeletAnim.Event += SetAnimationEvent;
    }

	/// <summary>
	/// Remote input is copied in first so every check below uses it; when isFrozen nothing runs,
	/// including OnUpdate and thus the current state.
	/// </summary>
	protected virtual void Update() {
		if (ZoneManager.IsMultiplayer && !IsControlledLocally) {
			ProcessNetInput();
		}
		if (!isFrozen) {
			CheckUseBelt();
			CheckSwapWeapon();
			CheckHighlightPickable();

			MoveDirection = input.move;
			// Aim follows the attack vector, not the move input, so the unit can walk one way and
			// aim another.
			AimDirection = AngleHelper.Vector2Direction8(input.attackVector.normalized);
			if (IsControlledLocally) {
				// Only the locally controlled player sets this global shader value, so remote
				// copies do not overwrite it.
				Shader.SetGlobalVector("_PlayerPos", transform.position);
			}

			OnUpdate?.Invoke();

			CheckShooting();

			DebugEffects();
		}
	}

	/// <summary>
	/// Nothing happens before the first received coordinate. While moving faster than 0.1, the
	/// position steps toward the extrapolated point by at most Time.fixedDeltaTime units per step
	/// (one unit per second); at rest it snaps to the received coordinate.
	/// </summary>
	private void FixedUpdate() {
		OnFixedUpdate?.Invoke();
		if (ZoneManager.IsMultiplayer && !IsControlledLocally && correctedNetCoordIsSet) {
			if (VelocityMagnitude > 0.1f) {
				transform.position = Vector3.MoveTowards(transform.position, correctedNetCoord, Time.fixedDeltaTime);
			} else {
				transform.position = netCoord;
			}
		}
	}

	private void LateUpdate() {
		OnLateUpdate?.Invoke();
	}

	private void OnTriggerStay(Collider collider) {
		OnTriggerStayCallback?.Invoke(collider);
	}

	private void OnCollisionEnter(Collision collision) {
		OnCollisionEnterCallback?.Invoke(collision);
	}

    protected virtual void OnDisable() {
        effectsManager.OnDisable();
    }
    /// <summary>
    /// Removes the handlers added in Awake, Start and InitStats so events on the inventory, stats
    /// manager and input handler stop calling a destroyed unit.
    /// </summary>
    protected virtual void OnDestroy() {
		inventory.Equip.OnSetWeapon -= SetWeapon;
		inventory.OnUseItem -= specialItemsResolver.UseQuestItems;
		playerStatsManager.OnGetDamage -= VisualizeHit;
		playerStatsManager.OnGetArmorDamage -= VisualizeArmorHit;
		playerStatsManager.OnArmorChanged -= SetArmorItemsState;
		playerStatsManager.sight.OnChange -= ModifySight;
		playerStatsManager.mind.OnChange -= CheckMadnessEffects;
		playerStatsManager.health.OnChange -= SetDamageMaskVisibility;
		effectsManager.OnDestroy();
		inventory.Equip.OnEquipChange -= CheckEquipItem;
		GamePlayInputHandler.Inst.OnUnitInput -= SetInput;
		if (pun2Manager != null) {
			GamePlayInputHandler.Inst.OnUnitInput -= pun2Manager.SendInput;
		}
    }

	#region Animation

	public virtual void FlipToFaceDirection() {
		FlipLeftOrRight(FaceDirection);
	}

	public virtual void FlipToMoveDirection() {
		FlipLeftOrRight(MoveDirection);
	}

	/// <summary>
	/// Directions in the left half mirror the skeleton with ScaleX -1; the rest use 1.
	/// </summary>
	public virtual void FlipLeftOrRight(Direction8 d) {
		skeletAnim.Skeleton.ScaleX = AngleHelper.IsInLeftSemiCircle(d) ? -1 : 1;
	}

	/// <summary>
	/// None is ignored, so FaceDirection keeps its last real value when there is no input.
	/// </summary>
	public virtual void SetFaceDirection(Direction8 dir) {
		if (dir == Direction8.None) {
			return;
		}
		FaceDirection = dir;
	}

	/// <summary>
	/// Move faces the aim in danger mode and the movement otherwise; Idle turns only in danger
	/// mode; Roll keeps facing unless moving; Death uses the clip container's fixed direction.
	/// </summary>
	protected virtual void SetFaceDirection(AnimationStateName state) {
		switch (state) {
			case AnimationStateName.Move:
				SetFaceDirection(IsInDangerMode ? AimDirection : MoveDirection);
				break;
			case AnimationStateName.Idle:
				if (IsInDangerMode) SetFaceDirection(AimDirection);
				break;
			case AnimationStateName.Roll:
				SetFaceDirection(IsMoving ? MoveDirection : FaceDirection);
				break;
			case AnimationStateName.Death:
				SetFaceDirection(animClips.deathDirection);
				break;
		}
	}

	/// <summary>
	/// The event fires only on a real change, but the clip is always reapplied with pickTime false,
	/// so calling again with the same state restarts it at time 0.
	/// </summary>
	public Spine.TrackEntry SetAnimationMainState(AnimationStateName newState) {
		bool changed = newState != currentAnimStateBaseLayer;
		currentAnimStateBaseLayer = newState;
		if (changed) {
			OnStateChanged?.Invoke(newState);
		}
		return UpdateBaseLayerAnimation();
	}

	/// <summary>
	/// Rebuilds the base clip from the current state, face and weapon; pickTime keeps the old track
	/// time so a mid-clip change of direction or weapon does not restart it. Returns null, leaving
	/// CurrentAnimation as it was, when no clip matches.
	/// </summary>
	public virtual Spine.TrackEntry UpdateBaseLayerAnimation(bool pickTime = false, 
		AnimationBlendLayer preferredLayer = AnimationBlendLayer.Base) {
		bool wasSet = CurrentAnimation != null;
		float t = 0;

		SetFaceDirection(currentAnimStateBaseLayer);

		var a = GetAnimationSettings(currentAnimStateBaseLayer, out bool loop, out bool clearShoot);
		RangedWeaponSubtype wt = CurrentRangedWeaponData ? 
								CurrentRangedWeaponData.rangedType 
								: RangedWeaponSubtype.Pistol;
		var left = AngleHelper.IsInLeftSemiCircle(FaceDirection);

		if (wasSet && pickTime) {
			t = CurrentAnimation.TrackTime;
		}

		if (clearShoot) {
			skeletAnim.ClearAnimation(AnimationBlendLayer.Attack);
		}

		var animation = animClips.GetAnimation(a, FaceDirection, wt, preferredLayer);

		if (animation == null) return null;

		CurrentAnimation = skeletAnim.SetAnimation(AnimationBlendLayer.Base, animation, loop, left);

		if (CurrentAnimation != null) {
			CurrentAnimation.TrackTime = t;
		}

		return CurrentAnimation;
	}
	/// <summary>
	/// Move becomes BackMove when the face and move directions are not adjacent, for example facing
	/// right while walking left in danger mode. Move and Idle loop and keep the attack layer so
	/// shots can overlay them.
	/// </summary>
	protected virtual AnimationStateName GetAnimationSettings(AnimationStateName state, out bool loop, out bool clearShoot) {
		loop = false;
		clearShoot = true;
		AnimationStateName r = state;

		switch (state) {
			case AnimationStateName.Move:
				if (!AngleHelper.IsNearby(FaceDirection, MoveDirection)) {
					r = AnimationStateName.BackMove;
				}
				loop = true;
				clearShoot = false;
				break;
			case AnimationStateName.Idle:
				loop = true;
				clearShoot = false;
				break;
			case AnimationStateName.Special:
			case AnimationStateName.ThrowAiming:
				loop = true;
				break;
			case AnimationStateName.Roll:
				break;
			case AnimationStateName.Melee:
				break;
			case AnimationStateName.Throw:
				break;
			case AnimationStateName.Death:
				break;
			case AnimationStateName.ThrowStart:
				break;
			// Other states are logged, but they are still returned and played once.
			default:
				Debug.LogError("Trying to set " + state.ToString() + " as main animation state");
				break;
		}

		return r;
	}

	/// <summary>
	/// Plays the shot on the attack layer only, then queues an empty animation on that layer with
	/// dangerModeTime so the shot pose does not stay.
	/// </summary>
	protected virtual Spine.TrackEntry PlayShootAnimation(AnimationStateName shootState = AnimationStateName.ShootPrimary) {
		RangedWeaponSubtype wt = CurrentRangedWeaponData ? 
								CurrentRangedWeaponData.rangedType 
								: RangedWeaponSubtype.Pistol;
		var left = AngleHelper.IsInLeftSemiCircle(FaceDirection);
		var anim = animClips.GetAnimation(shootState, FaceDirection, wt, AnimationBlendLayer.Attack);
		Spine.TrackEntry r = skeletAnim.SetAnimation(AnimationBlendLayer.Attack, anim, false, left, true);
		skeletAnim.AddEmptyAnimation(AnimationBlendLayer.Attack, 0, dangerModeTime);
		return r;
	}

    /// <summary>
    /// Plays a one-off clip on Base2 and refreshes the base layer, keeping time, when it completes.
    /// While moving, the base clip is also picked again at once, preferring the Base2 variant.
    /// </summary>
    public void SetSecondLayerAnimation(AnimationStateName state) {
        RangedWeaponSubtype wt = CurrentRangedWeaponData ? 
								CurrentRangedWeaponData.rangedType 
								: RangedWeaponSubtype.Pistol;
        var anim = animClips.GetAnimation(state, FaceDirection, wt, AnimationBlendLayer.Base2);
        if (anim == null) return;
        var left = AngleHelper.IsInLeftSemiCircle(FaceDirection);
        skeletAnim.SetAnimation(AnimationBlendLayer.Base2, anim, false, left, true)
            .Complete += e => {
				UpdateBaseLayerAnimation(true);
			};
		if (currentAnimStateBaseLayer == AnimationStateName.Move || 
			currentAnimStateBaseLayer == AnimationStateName.BackMove) {
			UpdateBaseLayerAnimation(true, AnimationBlendLayer.Base2);
		}
    }

	/// <summary>
	/// Spine events go first to HandleStatelessAnimationEvents; only events it does not consume
	/// reach the current state by name.
	/// </summary>
	private void SetAnimationEvent(Spine.TrackEntry trackEntry, Spine.Event e) {
        if (!HandleStatelessAnimationEvents(e)) {
            if (currentState != null) {
                currentState.SetAnimEvent(e.Data.Name);
            }
        }
    }
    /// <summary>
    /// Consumes no event here; a derived class adds cases that should bypass the state.
    /// </summary>
    protected virtual bool HandleStatelessAnimationEvents(Spine.Event e) {
		switch(e.Data.Name) {
			default: return false;
        }
	}

    /// <summary>
    /// Treats the start of any clip whose name starts with Run as a footstep for the current state.
    /// </summary>
    private void SetSpineStartAnimationEvent(Spine.TrackEntry trackEntry) {
		string animationName = trackEntry.Animation.Name; 
		if (currentState != null) {
			if (animationName.StartsWith("Run")) {
				currentState.SetAnimEvent("OnStepWalk");
			}
		}
	}

	/// <summary>
	/// Same footstep signal at clip completion, so each loop of a Run clip gives another step.
	/// </summary>
	private void SetSpineCompleteAnimationEvent(Spine.TrackEntry trackEntry) {
		string animationName = trackEntry.Animation.Name;
		if (currentState != null) {
			if (animationName.StartsWith("Run")) {
				currentState.SetAnimEvent("OnStepWalk");
			}
		}
	}

	#endregion

	private void CheckEquipItem(InventorySystem.Slot slot) {
		RefreshSpineEquip(slot);
	}

	/// <summary>
	/// Passes every equip slot plus the changed slot; Awake calls it with null.
	/// </summary>
	private void RefreshSpineEquip(InventorySystem.Slot slot = null) {
        skeletAnim.RefreshSpineEquip(inventory.Equip.slots, slot);
	}

	public void PlayProgressAnimation(float time, bool horizontal = true) {
		progressBar.Show(time, horizontal);
	}

	public void StopProgressAnimation() {
		progressBar.ForceHide();
	}

	/// <summary>
	/// Reads and writes the ammo stored on the equipped weapon item, so the count goes with the
	/// item.
	/// </summary>
	public int AmmoCount {
		get {
			return ActiveWeaponItem.state.ammoResidual;
		}
		set {
			ActiveWeaponItem.state.ammoResidual = value;
		}
	}

	protected virtual void CheckShooting() {
		if (IsShooting) {
			TryShoot(AttackType.Primary);
		}
	}

	/// <summary>
	/// lastAttackTime is set even without a weapon, so any attempt enters danger mode. The face
	/// first turns to the aim, keeping clip time. A shot needs ammo above zero and
	/// rangedWeapon.CanAttack; with an empty magazine and no reload running, an empty click plays
	/// and a queued message appears on the local screen only.
	/// </summary>
	public virtual void TryShoot(AttackType attack = AttackType.Primary, float dispersionOverride = -1, float damageMlt = 1) {
            lastAttackTime = Time.time;

            if (FaceDirection != AimDirection) {
                SetFaceDirection(AimDirection);
                UpdateBaseLayerAnimation(true);
            }

            if (ActiveWeaponItem != null) {
                if (ActiveWeaponItem.state.ammoResidual > 0) {
                    if (rangedWeapon.CanAttack) {
                        PlayShootAnimation();
                        // Any reload in progress is cut off before the shot is fired.
                        rangedWeapon.ForceStopReloading();
                        rangedWeapon.Shoot(
                            BulletPoint,
                            input.attackVector, attack, dispersionOverride,
                            damageMlt);
                    }
                } else if (!rangedWeapon.isReloading) {
                    rangedWeapon.EmptySound(attack);
                    if (IsControlledLocally) {
                        GameUIMessages.TryDisplayTextInQueue(729, Color.white);
                    }
                }
            }
    }

	public void DebugForceFullMagazine() {
		rangedWeapon.DebugForceFullMagazine();
	}

	public override EffectsManager GetEffectManager() {
		return effectsManager;
	}

	/// <summary>
	/// Jitters the stored hit point by up to 0.1 around the centre so repeated effects do not land
	/// on one spot.
	/// </summary>
	public void UpdateLastHitPositionForSpecialEffect() {
		lastHitPoint = Center + UnityEngine.Random.insideUnitSphere * 0.1f;
	}

	/// <summary>
	/// Ignored while invulnerable or in a safe zone; otherwise the hit point is stored, jittered by
	/// up to 0.1, for VisualizeHit, and the effect is queued.
	/// </summary>
	public override void SetEffect(ISpecialEffect effect, Vector3 hitPoint) {
		if (isInvulnerable || IsInSafeZone) {
			return;
		}
		lastHitPoint = hitPoint + UnityEngine.Random.insideUnitSphere * 0.1f;
		effectsManager.SetEffect(effect);
	}

	public override void SetDamage(Damage damage, Vector3 hitPoint) {
		if (isInvulnerable || IsInSafeZone) {
			return;
		}
		damage = damage.Clone();
		lastHitPoint = hitPoint + UnityEngine.Random.insideUnitSphere * 0.1f;
		effectsManager.SetEffect(damage);
	}

	/// <summary>
	/// In multiplayer a remote copy accepts only its first state here; later changes come from
	/// ChangeStateRemoteControlled. The owner sends each new state's name to peers.
	/// </summary>
	public override void ChangeState(UnitState newState) {
		if (ZoneManager.IsMultiplayer && !IsControlledLocally && currentState != null) {
			return;
		}
		if (currentState != null) {
			currentState.Finish();
		}
		currentState = newState;
		currentState.Start();
		if (ZoneManager.IsMultiplayer && IsControlledLocally) {
			string stateName = GetStateName(currentState);
			pun2Manager.SendChangeState(stateName);
		}
	}

	/// <summary>
	/// Applies a state by name from the network without sending it back; names are ignored until
	/// stateDic exists, and unknown names are logged and dropped.
	/// </summary>
	public void ChangeStateRemoteControlled(string stateName) {
		if (stateDic == null) return;
		if (!stateDic.ContainsKey(stateName)) {
			Debug.LogError("No actual state found for state name " + stateName + " on Player");
			return;
		}
		var newState = stateDic[stateName];
		if (currentState != null) {
			currentState.Finish();
		}
		currentState = newState;
		currentState.Start();
	}

	public void SetPetRandomRemotely(int petSeed) {
		this.petSeed = petSeed;
		petRandom = new ThreadRandom(petSeed);
	}

	/// <summary>
	/// Repeated calls in the death state do nothing. A mental death unlocks the madness
	/// achievements. With a resurrection item, the unit enters the death state with Resurrect
	/// waiting on OnDie; otherwise HardDie.
	/// </summary>
	public override void Die() {
		if (currentState == deathState) {
			return;
		}
		OnDie -= StopMadnessSound;
		OnDie += StopMadnessSound;

		if (playerStatsManager.reasonDeath.reason == DeathReasons.Mental) {
            Achievements.AchievementsController.achievements.getCrazy.Unlock();
			Achievements.AchievementsController.achievements.driveCrazyEveryCharacter.MarkCharacterAsCrazy(PlayerProfileController.CurrentCharacter);
			Achievements.AchievementsController.achievements.driveCrazyEveryCharacter.UnlockIfAllGotCrazy();
		}

		// GotResurrectionItems removes one item as it answers, so the item is spent by this check.
		if (GotResurrectionItems()) {
			if (OnResurrect == null) {
				Debug.LogError("Player died before GamePlayStateManager initialized, OnResurrect event is not set. Cannot invoke resurrection item");
				HardDie();
			} else {
				OnDie -= Resurrect;
				OnDie += Resurrect;
				isResurrecting = true;
				ChangeState(deathState);
			}
		} else {
			HardDie();
		}
	}

	/// <summary>
	/// Stops taking local input, enters the death state and only then removes all effects.
	/// </summary>
	public virtual void HardDie() {
		if (currentState == deathState) {
			return;
		}
		if (GamePlayInputHandler.Inst.OnUnitInput != null) {
			GamePlayInputHandler.Inst.OnUnitInput -= SetInput;
		}
		ChangeState(deathState);
		effectsManager.RemoveAll();
	}

	/// <summary>
	/// The reason is stored before HardDie so the death state can read it.
	/// </summary>
	public virtual void HardDieWithReason(DeathReasons reason) {
		playerStatsManager.reasonDeath = new ReasonDeath(reason);
		HardDie();
	}

	/// <summary>
	/// Reloading is stopped first. Null restores the parameters saved in InitPlayer; otherwise the
	/// weapon's parameters are bound to the player's stats. The base clip is refreshed, keeping
	/// time, because clips depend on the weapon subtype.
	/// </summary>
	public virtual void SetWeapon(WeaponData newWeapon) {
		rangedWeapon.ForceStopReloading();
		CurrentRangedWeaponData = newWeapon;
		if (newWeapon == null) {
			rangedWeapon.parameters = defaultRangedParams;
		} else {
			RangedWeaponParams p = (RangedWeaponParams) newWeapon.GetWeaponParams();
			p.Initialize(playerStatsManager);
			rangedWeapon.parameters = p;
		}
		OnWeaponChange?.Invoke();
		UpdateBaseLayerAnimation(true);
	}

	/// <summary>
	/// Mind and death reason are saved before ResetPlayerStats overwrites them. After a mental
	/// death mind becomes base minus mpDecrease (100 and 20 give 80); otherwise the old value comes
	/// back. Then idle state, body and shadow shown, dead collider hidden.
	/// </summary>
	public virtual void ResurrectFinish() {
		float mind = playerStatsManager.mind.ValueUnmodified;
		var lastDeathReason = playerStatsManager.reasonDeath.reason;
		playerStatsManager.ResetPlayerStats(CheckBonusOfDifficultyGame(baseStats), baseDamageResists);
		// если смерть была от безумия, то фулл шляпа
		// в ином случае - восстановить до кол - ва в MP, что был до умирания
		if (lastDeathReason != DeathReasons.Mental) {
			playerStatsManager.SetStatValue(UnitStat.Mind, mind);
		} else {
			var baseMind = playerStatsManager.GetStatBaseValue(UnitStat.Mind);
			playerStatsManager.SetStatValue(UnitStat.Mind, baseMind - PlayerManager.Inst.mpDecrease);
        }

		ChangeState(idleState);
		playerStatsManager.mind.Refresh();
		Renderer.enabled = true;
		shadow.enabled = true;
		deadCollider.gameObject.SetActive(false);
	}

	public virtual void OnRoomExit() {

	}

	public virtual void InvokeOnEnterRoomEvents(Room room) {
		OnEnterRoom?.Invoke(room);
	}

	public virtual void SetIdleState() {

	}

	public virtual bool IsVulnerableToDamageMethod(DamageMethod damageMethod) {
		return true;
	}

	/// <summary>
	/// Sends 10000 one-off damage through SetDamage, so invulnerability and safe zones still block
	/// it.
	/// </summary>
	public void DebugDie(DamageType reason) {
		Damage d = new Damage();
		d.type = reason;
		d.value = 10000;
		d.isPeriodic = false;
		SetDamage(d, transform.position);
	}

	public void KillRandomParasite() {
		
	}

	public void KillAllParasites() {
		
	}

	/// <summary>
	/// Skipped when dead. Vignette, shake and glitch run only for the local player, while particles
	/// and stains show on every copy; the hit sound is limited by timePlaySoundHit.
	/// </summary>
	public void VisualizeHit() {
		if (currentState == deathState) {
			return;
		}
		if (IsControlledLocally) {
			UIDamageVignette.Inst.AddColor();
			CameraManager.Instance.Shake(.1f, 0.1f);
			CameraManager.Instance.PlayGlitch(.2f);
		}
		vfx.ShowHitParticles(lastHitPoint);
		vfx.ShowHitSplash(lastHitPoint);
		vfx.AnimateColorBlink();
		vfx.ShowGroundStain(Center, ZoneManager.Instance.actualLocation);

        if (timePlaySoundHit < Time.time) {
			unitSfx.PlaySound(Sounds.SoundClipType.Hit);
            timePlaySoundHit = Time.time + hitSfxDelay + UnityEngine.Random.Range(-1, 2);
        }
	}

	public void VisualizeArmorHit() {
		CameraManager.Instance.Shake(.08f, 0.1f);
	}

	public void InvokeOnShakeOff() {
		OnShakeOff?.Invoke();
	}

    public void InvokeOnRollBeginEvents() {
        OnRollBegin?.Invoke();
    }

    public void InvokeOnRollEndEvents() {
        OnRollEnd?.Invoke();
    }

	// кувырок (SpellFlipPlayer) на клавише кувырка, по характеристикам уклонения игрока: из данных состояний и обратно
	protected void AddDodgeState(params UnitState[] states) {
		// SpellIndex ties the flip to the dodge key slot; links go both ways so each given state
		// can dodge and the dodge can return to it, and registering it lets remote copies switch
		// to it by name.
		var dodgeState = new SpellFlipPlayer(this, this, null) { SpellIndex = dodgeSlot };
		foreach (var state in states) {
			state.AddLinks(dodgeState);
		}
		dodgeState.AddLinks(states);
		AddStatesToDic(dodgeState);
	}

	/// <summary>
	/// Flip distance and speed read and write the player's dodge stats, so stat changes reach the
	/// flip spell directly.
	/// </summary>
	float IFlipProps.DistanceFlip {
		get => playerStatsManager.dodgeDistance.Value;
		set => playerStatsManager.SetStatValue(UnitStat.DodgeDistance, value);
	}
	float IFlipProps.SpeedFlip {
		get => playerStatsManager.dodgeSpeed.Value;
		set => playerStatsManager.SetStatValue(UnitStat.DodgeSpeed, value);
	}
	/// <summary>
	/// Unlike the two above, this is a plain stored value with no stat behind it.
	/// </summary>
	float IFlipProps.minTimeFlip { get; set; }

    /// <summary>
    /// Spawns numParasitesOnDeath NPCs at the shadow's ground position and runs callback after
    /// pstDeathShowTime; the coroutine needs this object active.
    /// </summary>
    public void ShowParasitesEscapingOnDeath(Action callback) {
		PlayerManager pm = PlayerManager.Inst;
		for (int i = 0; i < pm.numParasitesOnDeath; i++) {
			GameObject paraNPC = Instantiate(pm.parasiteNPC);
			paraNPC.transform.position = shadow.transform.position;
		}
		StartCoroutine(ParasiteDeathTimer(callback));
	}

	public void UpdateEffectsManager() {
		effectsManager.Update();
	}

	public void RemoveAllNegativeEffects() {
		effectsManager.RemoveNegativeEffects();
	}

	/// <summary>
	/// Local handlers run first (Resurrect may be among them); in multiplayer the death is then
	/// sent through pun2Manager.
	/// </summary>
	public void InvokeOnDieEvents() {
		OnDie?.Invoke();
        if (ZoneManager.IsMultiplayer) {
            pun2Manager.SendPlayerDie();
        }
    }

	public void InvokeOnDeactivateEvents() {
		OnDeactivated?.Invoke();
	}

	/// <summary>
	/// Reapplies the decal alpha from current health without waiting for a health change.
	/// </summary>
	public void CheckDamageSlots() {
        SetDamageMaskVisibility(playerStatsManager.health.Value);
    }

	/// <summary>
	/// Sets the position directly, with none of FixedUpdate's easing.
	/// </summary>
	public void AdjustCoord(Vector3 newCoord) {
		DebugHelper.Orange("PUN2: Adjust player's coord. View ID: " + photonView.ViewID + ". New coord: " + newCoord);
		transform.position = newCoord;
	}

	public void SetInvulnerability(bool active) {
		isInvulnerable = active;
	}

	/// <summary>
	/// Switches hit detection only; the capsule collider stays on.
	/// </summary>
	public void SetHitboxState(bool active) {
        hitBox.enabled = active;
        legsTrigger.enabled = active;
	}

    /// <summary>
    /// An empty result comes back as null, so callers test for null, not Count.
    /// </summary>
    public List<IPassiveEffect> GetPassiveEffects(PassiveEffectType type) {
		List<IPassiveEffect> effect = effectsManager.GetPassiveEffects(type);
		return effect.Count > 0 ? effect : null;
    }


	/// <summary>
	/// Shuffles a copy so the serialized order stays the same while the pick is random; returns
	/// null when every slot is occupied.
	/// </summary>
	public ParasiteSlot GetFreeParasiteSlot() {
		ParasiteSlot[] array = (ParasiteSlot[])parasiteSlots.Clone();
		array.ShuffleArray();
		foreach (var slot in array) {
			if (!slot.isOccupied) {
				return slot;
			}
		}
		return null;
	}

	public bool IsFreeParasiteSlot() {
		foreach (var slot in parasiteSlots) {
			if (!slot.isOccupied) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True as soon as any slot is occupied.
	/// </summary>
	public bool IsParasite() {
		foreach (var slot in parasiteSlots) {
			if (slot.isOccupied) {
				return true;
			}
		}
		return false;
	}

	public bool IsResurrecting {
		get { return isResurrecting; }
	}

	/// <summary>
	/// Disables every child renderer, including shadow and name label; ResurrectFinish re-enables
	/// only the main renderer and the shadow.
	/// </summary>
	public void HideRenderers() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++) {
			renderers[i].enabled = false;
		}
	}

	/// <summary>
	/// Matches the capsule, hit box and legs trigger; deadCollider does not count.
	/// </summary>
	public bool IsColliderOwner(Collider col) {
		return col == capsule || col == hitBox || col == legsTrigger;
	}

	public void InvokeSpellStartedEvents(int spellIndex, float cooldownTime) {
		OnSpellStarted?.Invoke(spellIndex, cooldownTime);
	}

	/// <summary>
	/// False unless a current mission, its zone list and the safe-zone flag are all present and
	/// true.
	/// </summary>
	public bool IsInSafeZone {
		get {
			return MissionController.currentMission != null && MissionController.currentMission.zoneList != null && MissionController.currentMission.zoneList.IsInSafeZone;
		}
	}

	protected virtual void InitStates() { }

	/// <summary>
	/// Default weapon parameters are saved before InitStats and SetWeapon change them, and
	/// difficulty resistances are added before the stats manager receives the resistance list.
	/// </summary>
	protected virtual void InitPlayer() {
		if (rangedWeapon != null) {
			defaultRangedParams = rangedWeapon.parameters;
		}
		if (meleeWeapon != null) {
			defaultMeleeParams = meleeWeapon.parameters;
		}

		CheckBonusResistOfDifficultyGame();

        effectsManager = new EffectsManager();

        playerStatsManager = new PlayerStatsManager(
            CheckBonusOfDifficultyGame(baseStats),
            baseDamageResists,
            this);
		playerStatsManager.unitName = name;
		lastHitPoint = transform.position;
		specialItemsResolver = new UsableSpecialItemsResolver(this);
        playerMessages?.Init(this);
    }

    /// <summary>
    /// Keeps the sender's object rather than copying it.
    /// </summary>
    protected void SetInput(UnitStateInput input) {
		this.input = input;
	}
	protected void GetNetInput(UnitStateInput input) {
		netInput = input;
	}

	/// <summary>
	/// Copies the buffered network input so the current state can change input freely.
	/// </summary>
	protected void ProcessNetInput() {
		input = UnitStateInput.GetCopy(netInput);
	}

	/// <summary>
	/// Extrapolates with this copy's own velocity: received (10,0,0), velocity (2,0,0) and lag 0.15
	/// give (10.3,0,0).
	/// </summary>
	protected void OnGetPUN2Coord(Vector3 netCoord, float netLag) {
		this.netCoord = netCoord;
		correctedNetCoord = netCoord + (body.velocity * netLag);

		correctedNetCoordIsSet = true;
	}

	#region Stat
	/// <summary>
	/// Binds weapon parameters to the stats, subscribes to stat events (removed again in
	/// OnDestroy), and fills the effects manager's references before its Initialize.
	/// </summary>
	private void InitStats() {
		if (rangedWeapon != null) {
			rangedWeapon.parameters.Initialize(playerStatsManager);
		}
		if (meleeWeapon != null) {
			meleeWeapon.parameters.Initialize(playerStatsManager);
		}
		playerStatsManager.OnDie += Die;
		playerStatsManager.OnGetDamage += VisualizeHit;
		playerStatsManager.OnGetArmorDamage += VisualizeArmorHit;
		playerStatsManager.OnArmorChanged += SetArmorItemsState;
		playerStatsManager.sight.OnChange += ModifySight;
		playerStatsManager.mind.OnChange += CheckMadnessEffects;
		playerStatsManager.health.OnChange += SetDamageMaskVisibility;

		if (vfx != null) vfx.Initialize(this);

		effectsManager.unit = this;
		effectsManager.unitStatsManager = playerStatsManager;
		effectsManager.vfxSystem = vfx;
		effectsManager.inventory = inventory;

		EffectSpawner.Instance.Initialize();
		effectsManager.Initialize();
	}

	private void UpdateCurrentState() {
		if (currentState != null)
			currentState.Update();
	}

	#endregion

	private void CameraShake() {
		if ( UnityEngine.Random.Range(0, 10) >= 5 ) {
			CameraManager.Instance.Shake(1, .2f);
		}
	}

    /// <summary>
    /// A negative useBelt means no belt use was requested.
    /// </summary>
    private void CheckUseBelt() {
		if (!isDead && input.useBelt >= 0) {
			inventory.UseBelt(input.useBelt);
		}
	}

	/// <summary>
	/// TrySwapWeapons is tried only when swapping is allowed and requested, and shooting stops only
	/// after a successful swap.
	/// </summary>
	private void CheckSwapWeapon() {
		if (CanSwapWeapons && input.isSwapWeapon && inventory.Equip.TrySwapWeapons()) {
			rangedWeapon.ForceStopShooting();
		}
	}

	/// <summary>
	/// Raises the event only on changes of the highlight input, not every frame.
	/// </summary>
	private void CheckHighlightPickable() {
		if (!isDead && input.highlight != lastHighlightState) {
			OnHighlightChanged?.Invoke(input.highlight);
			lastHighlightState = input.highlight;
		}
	}

	/// <summary>
	/// Zero and unchanged values are ignored; the value is only stored here.
	/// </summary>
	private void ModifySight(float value) {
		if (value == 0f || curSight == value)
			return;
		curSight = value;
	}

	/// <summary>
	/// Removes itself so it runs once per death. Without a Resurrection component it stops and the
	/// unit stays dead; otherwise non-global effects are cleared, the aura is reset and Execute
	/// goes to OnResurrect.
	/// </summary>
	private void Resurrect() {
		OnDie -= Resurrect;
		isResurrecting = false;
		Resurrection resurrection = GetComponent<Resurrection>();
		if (resurrection == null) {
			return;
		}
        effectsManager.RemoveAllExceptGlobal();
        auraVFX.Reinitialize();
        OnResurrect(resurrection.Execute);
	}

	private void DebugEffects() {
		if (Config.debug.debug) {
			if (GConsole.isOpen) { return; }
		}
	}

	/// <summary>
	/// Adds each difficulty bonus into the matching resistance entry in place, so it runs once,
	/// from InitPlayer.
	/// </summary>
	private void CheckBonusResistOfDifficultyGame() {
		List<DamageResist> bonus = baseStats.database.GetStatOfType(PlayerProfileController.Profile.profileSettings.gameDifficultyType).baseDamageResists;  
		foreach (DamageResist gettingDamage in baseDamageResists)	{
			foreach (DamageResist bonusDamage in bonus)	{
				if (gettingDamage.type == bonusDamage.type)	{
					gettingDamage.value += bonusDamage.value;
				}
			}
		}
	}

	/// <summary>
	/// Madness UI gets 1 - mind/limit (30 of 100 gives 0.7). Above the threshold or at zero the
	/// loop stops. Otherwise lower mind gives a higher index: with 4 sounds and threshold 20, each
	/// band is 5, so mind 12 gives 4-2-1=1, mind 3 gives 3, and mind 20 gives -1, clamped to 0.
	/// </summary>
	private void CheckMadnessEffects(float mindValue) {
		UIMadnessController.Instance.TargetValue = 1 - playerStatsManager.mind.Value / playerStatsManager.mindLimit.Value;
		float decreaseScaleFactor = playerStatsManager.mindLimit.Value * (madnessSoundsTreshold * 0.01f);
		if (mindValue > decreaseScaleFactor || mindValue <= 0) {
			StopMadnessSound();
			return;
		}

		int newMadnessLevel = Mathf.Clamp(
				madnessSounds.Length - Mathf.FloorToInt(mindValue / (decreaseScaleFactor / madnessSounds.Length)) - 1,
				0,
				madnessSounds.Length - 1
			);
		// An unchanged level keeps the current loop instead of restarting it.
		if (newMadnessLevel == currentMadnessLevel) return;
		PlayMadnessSound(newMadnessLevel);
	}

	/// <summary>
	/// Ignores a missing clip array or an out-of-range level, and stops the old loop before
	/// starting the new one.
	/// </summary>
	private void PlayMadnessSound(int level) {
		if (madnessSounds == null || madnessSounds.Length < 1 || level >= madnessSounds.Length) return;
		var clip = madnessSounds[level];
		StopMadnessSound();
		loopingMadnessSound = unitSfx.PlaySound(clip, Sounds.PlaybackType.Loop, Sounds.AudioType.SFX);
		currentMadnessLevel = level;
	}

	/// <summary>
	/// Also removes itself from OnDie, where Die attaches it.
	/// </summary>
	private void StopMadnessSound() {
		if (loopingMadnessSound != null) {
			unitSfx.StopLoopingSound(loopingMadnessSound);
		}
		currentMadnessLevel = -1;
		OnDie -= StopMadnessSound;
	}

	/// <summary>
	/// Alpha is the share of missing health, clamped to 0..1: 25 of 100 gives 0.75, and health
	/// above the limit gives 0.
	/// </summary>
	private void SetDamageMaskVisibility(float hp) {
		CurrentDamageDecalsAlpha = Mathf.Clamp(1f - (hp / playerStatsManager.healthLimit.Value), 0, 1);
		foreach (var slot in damageSlots) {
            skeletAnim.Skeleton.FindSlot(slot.slot).A = CurrentDamageDecalsAlpha;
		}
		OnDamageDecalsAlphaChanged?.Invoke(CurrentDamageDecalsAlpha);
    }

	private void OnGUI() {
		
    }

	IEnumerator ParasiteDeathTimer(Action callback) {
		yield return new WaitForSeconds(PlayerManager.Inst.pstDeathShowTime);
		callback();
	}

	/// <summary>
	/// Outside a mission the source comes back unchanged; otherwise a clone gets the difficulty's
	/// health, energy and damage bonuses added, leaving baseStats as it was.
	/// </summary>
	private BasePlayerStats CheckBonusOfDifficultyGame(BasePlayerStats source) {
		if (MissionController.currentMission == null) {
			return source;
		}
		GameDifficultyStats profileSettings = baseStats.database.GetStatOfType(PlayerProfileController.Profile.profileSettings.gameDifficultyType);
		BasePlayerStats playerStatsManager = source.Clone();
		playerStatsManager.healthLimit = playerStatsManager.healthLimit + profileSettings.hpBonus;
		playerStatsManager.energyLimit = playerStatsManager.energyLimit + profileSettings.energyBonus;
		playerStatsManager.damageBonus = playerStatsManager.damageBonus + profileSettings.damageBonus;
		return playerStatsManager;
	}

	/// <summary>
	/// Spreads an armour change over the equipped armour items. Losses go smallest remaining first:
	/// -30 over 5, 20 and 40 empties the 5, splits the remaining 25 as 12.5 each, leaving 7.5 and
	/// 27.5. Gains go lowest limit first, and overflow above a limit is shared among the rest.
	/// </summary>
	private void SetArmorItemsState(float delta) {
		List<InventorySystem.SlotItem> armorItems = inventory.Equip.GetAllArmorItems();
		if(delta < 0) {
			armorItems.Sort((x, y) => x.state.armorResidual.CompareTo(y.state.armorResidual));
			float deltaAmount = Mathf.Abs(delta);
			int count = armorItems.Count;
			float averageDelta = deltaAmount / count;

			for(int i = 0; i < count; i++) {
				var item = armorItems[i];
				if(item.state.armorResidual > averageDelta) {
					item.state.armorResidual -= averageDelta;
					deltaAmount -= averageDelta;
				} else {
					deltaAmount -= item.state.armorResidual;
					item.state.armorResidual = 0;
					averageDelta = deltaAmount / (count - i - 1); // нормализуем отношение остатка урона к к-ву оставшихся
				}
			}
		} else if (delta > 0) {
			armorItems.Sort((x, y) => x.state.armorLimit.CompareTo(y.state.armorLimit));
			float deltaAmount = delta;
			int count = armorItems.Count;
			float averageDelta = deltaAmount / count;

			for (int i = 0; i < count; i++) {
				var item = armorItems[i];
				if(item.state.armorResidual + averageDelta <= item.state.armorLimit) {
					item.state.armorResidual += averageDelta;
					deltaAmount -= averageDelta;
				} else {
					deltaAmount -= item.state.armorLimit - item.state.armorResidual;
					item.state.armorResidual = item.state.armorLimit;
					averageDelta = deltaAmount / (count - i - 1); // нормализуем отношение остатка урона к к-ву оставшихся
				}
			}
		}
	}

	/// <summary>
	/// Looks for a busy equip slot whose usable item has Resurrection as its first effect, removes
	/// one such item and returns true.
	/// </summary>
	private bool GotResurrectionItems() {
		foreach(var slot in inventory.Equip.slots) {
			if(slot.IsBusy) {
				if(slot.Item.data is UsableItemData iData) {
					if(iData.effects[0].type == SpecialEffectType.Resurrection) {
						slot.RemoveOneItemInSlot();
						return true;
					}
				}
			}
		}
		return false;
	}
}
