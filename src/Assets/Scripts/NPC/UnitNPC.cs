/*
 * An interactive NPC that runs a dialogue gameplay event when used and reacts to string messages
 * sent back through IAnswerCallback. The Finish message makes it unusable; the Spawn message
 * replaces it with an enemy prefab and deactivates it. Without a dialogue event it is unusable
 * from Awake on, so it shows no outline and Use does nothing. It keeps its own currentState and
 * swaps states by finishing the old one before starting the new one. An inspector button copies
 * the animator controller and sprite from the enemy prefab onto this object's required components.
 */
using UnityEngine;
using Sounds;
using GamePlayEvents;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(SpriteOutline))]
[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(CapsuleCollider2D))]
[RequireComponent(typeof(SpriteOrder))]
public class UnitNPC_Old : Unit, IInteractiveItem, IAnswerCallback
{
    #region fields

    [Tooltip("Ссылка на префаб врага, которого заспавнит этот НПС")]
    [SerializeField]
    protected UnitEnemy enemyToSpawn;
    
    #endregion

    #region behaviour

    [InspectorButton("AssemblePrefab")]
    [Tooltip("Прокидываем связи от переданного префаба врага")]
    [SerializeField]
    private bool assemblePrefab;

    public EnemyType monsterType;

    public UnitState currentState;
    #endregion
    
    #region components
    [Header("Прочие поля.")]
    [SerializeField] 
    private GamePlayEvent startDialogue;
    [SerializeField]
    protected SpriteRenderer spriteRenderer;
    [SerializeField]
    protected Animator anim;
    [SerializeField]
    protected InputKeyHighlighterActivator keyHint;
    [SerializeField] 
    protected SpriteOutline outline;
    [SerializeField]
    protected Collider2D obstacleCollider;

    public UnitSFX sfx;
    public FXEventSystem vfx;

    #endregion

    #region constants

    private const string finishCallback = "Finish";
    private const string spawn = "Spawn";

    #endregion

    #region private fields

    /// <summary>
    /// Cleared by a missing dialogue or by the Finish message; ShowOutline, Use and isActivate all
    /// read it.
    /// </summary>
    private bool isCanBeUsed = true;
    /// <summary>
    /// Set by ChangeState to the current state's class name, which makes it visible in the
    /// Inspector.
    /// </summary>
    public string _currentStateName;

    #endregion

    protected virtual void InitBehaviour()
    {
        // Clearing usability here also keeps Use from calling Run on an unassigned dialogue field.
        if (null == startDialogue)
        {
            isCanBeUsed = false;
        }
        

        anim.SetBool("Idle", true);
    }

    private void Awake()
    {
        type = UnitType.NPC;
        
        if (null != vfx)
        {
            vfx.Initialize(this);
        }

        InitBehaviour();
    }

    #region IInteractiveItem

    public void ShowInputHint(bool isShow)
    {
        if (keyHint == null)
            return;

        keyHint.SetActive(isShow);
    }

    public virtual void ShowOutline(bool isShow)
    {
        if (!isCanBeUsed)
            return;
        
        if (outline == null)
            return;
        
        outline.SetActive(isShow);
    }

    public virtual void Use(UnitPlayer player)
    {
        if (!isCanBeUsed)
            return;

        startDialogue.Run(this);
    }

    public Vector3 position => transform.position;

    /// <summary>
    /// Reports activated once the NPC can no longer be used.
    /// </summary>
    public bool isActivate => !isCanBeUsed;

    #endregion

    #region IAnswerCallback

    public virtual void Call(string message)
    {
        if (message == finishCallback)
        {
            // Finish disables the outline component itself and ends any further use.
            outline.enabled = false;
            isCanBeUsed = false;
        }
        else if (message == spawn)
        {
            // Spawn creates the enemy at this position with no parent, turns off this NPC's
            // renderer, outline and obstacle collider, then deactivates the object.
            Instantiate(enemyToSpawn, transform.position, Quaternion.identity);
            spriteRenderer.enabled = false;
            outline.enabled = false;
            obstacleCollider.enabled = false;
            
            gameObject.SetActive(false);
        }
    }

    public override void ChangeState(UnitState newState)
    {
        // currentState must already be set, because the old state's Finish runs before the new
        // state's Start.
        currentState.Finish();
        currentState = newState;
        _currentStateName = currentState.GetType().UnderlyingSystemType.Name;
        
        currentState.Start();
    }

    #endregion

    #region assemblePrefab

    protected virtual void AssemblePrefab()
    {
        // The enemy prefab is the source of everything copied, so without it nothing changes.
        if (null == enemyToSpawn)
        {
            return;
        }

        anim = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sortingLayerName = "Player";
        
        obstacleCollider = GetComponent<CapsuleCollider2D>();
        // The box collider becomes a trigger, leaving the capsule as the collider stored in
        // obstacleCollider, which Spawn later disables.
        GetComponent<BoxCollider2D>().isTrigger = true;
        
        outline = GetComponent<SpriteOutline>();

        UnitEnemy enemySource = enemyToSpawn;
        // The animator controller and sprite come from the prefab's UnitEnemy fields, so the NPC
        // looks like the enemy it becomes.
        anim.runtimeAnimatorController = enemySource.anim.runtimeAnimatorController;
        spriteRenderer.sprite = enemySource.spriteRenderer.sprite;
    }
    #endregion

    protected virtual void SetAnimationEvent(string message)
    {
    }
}
