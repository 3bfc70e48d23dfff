/*
 * Configurable trap that applies effects to a unit in its trigger. Cyclic traps fire on enter or
 * stay when ready and re-arm only through the animation helper's deactivate event, while Passive
 * traps fire on stay and re-arm on a timer in Update. Depending on damageMode, damage lands at
 * once in Run or when the helper's set-damage event fires. Activate and Deactivate switch the hit
 * zone and animator.
 */
using UnityEngine;

public class Trap : MonoBehaviour, GamePlayEvents.ICloneGameObject
{
    [SerializeField, Tooltip("Тип ловушки")]
    protected TrapType type;
    [SerializeField, Tooltip("Ссылка на триггер срабатывания")]
    protected Collider hitZone;
    [SerializeField, Tooltip("Через сколько сек. срабатывает повторно (только для ловушек типа Cyclic и Passive)")]
    protected float activationPeriod = 1.0f;
    [Tooltip("Анимация срабатывания")]
    [SerializeField]
    protected Animator animator;
    [Tooltip("Скрипт-помощник анимации")]
    [SerializeField]
    protected TrapAnimHelper animHelper;
    [Tooltip("Список эффектов, накладываемых на игрока при срабатывании")]
    [SerializeField]
    protected EffectContainer[] effects;
    [Tooltip("Режим, в котором ловушка наносит урон (непосредственно по триггеру или по анимации")]
    [SerializeField]
    protected TrapDamageMode damageMode;
    [Tooltip("Маска для активации ловушки")]
    [SerializeField]
    protected LayerMask activateLayer;

    /// <summary>
    /// isReady gates Run, isUnitWithin gates SetDamageToUnit, and activationTime marks the last
    /// firing or timed re-arm.
    /// </summary>
    protected bool isReady = true;
    protected bool isUnitWithin;
    float activationTime;
    int layerIdPlayer;

    Unit affectedUnit;

    [SerializeField, HideInInspector]
    private string _sourcePrefabHash;

    #region Unity funcs
    // Use this for initialization
    protected virtual void Start()
    {
        layerIdPlayer = LayerMask.NameToLayer("Player");
        if (animHelper != null)
        {
            // Without an animHelper neither event is subscribed: Cyclic traps have no re-arm path,
            // and OnAnimation damage is never applied.
            if (type != TrapType.Passive)
                animHelper.onDeactivate += ReactivateOnAnimation;
            if (damageMode == TrapDamageMode.OnAnimation)
                animHelper.onSetDamage += SetDamageToUnit;
        }
    }

    protected virtual void OnTriggerEnter(Collider collider)
    {
        if (isReady && type == TrapType.Cyclic && CheckCollider(collider))
        {
            Run();
        }
    }

    protected virtual void OnTriggerStay(Collider collider)
    {
        if (isReady)
        {
            if ((type == TrapType.Passive || type == TrapType.Cyclic) && CheckCollider(collider))
            {
                Run();
            }
        }
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        // Any collider leaving clears isUnitWithin, which cancels a pending animation-timed hit.
        isUnitWithin = false;
    }

    protected virtual void Update()
    {
        // Cyclic traps re-arm only from the animation event.
        if (type == TrapType.Cyclic)
            return;

        // Example: activationPeriod 1 and a last firing at 3.0 re-arms the trap once Time.time
        // passes 4.0; the timestamp then moves to the current time.
        if (Time.time > activationTime + activationPeriod)
        {
            isReady = true;
            activationTime = Time.time;
        }
    }

    void OnDestroy()
    {
        ZoneManager.Instance.objectsStatus.RemoveCloneObject(this);
    }

    #endregion

    protected bool CheckCollider(Collider collider)
    {
        int layer = collider.gameObject.layer;
        // The layer must be in activateLayer, and a collider on the Player layer must also carry
        // the Trigger tag.
        if (activateLayer != (activateLayer | (1 << layer)))
        {
            return false;
        }

        if(layer == layerIdPlayer && !collider.CompareTag("Trigger"))
        {
            return false;
        }
        // The unit is looked up from the collider or its parents and stored for a later
        // animation-timed hit; a null unit is skipped by SetDamageToUnit.
        affectedUnit = collider.GetComponentInParent<Unit>();

        return true;
    }

    protected void ReactivateOnAnimation()
    {
        if (type == TrapType.Cyclic) isReady = true;
    }

    protected virtual void Run()
    {
        // The check reads the global player even when the collider belongs to another unit; in
        // that case nothing is armed or played.
        if(IsPlayerInvulnerable())
        {
            return;
        }

        isUnitWithin = true;
        activationTime = Time.time;
        PlayAnimation();
        if (damageMode == TrapDamageMode.OnEnterTrigger) SetDamageToUnit();
        // isReady is cleared last, so the trap fires once until it is re-armed.
        isReady = false;
    }

    protected void SetDamageToUnit()
    {
        if (!isUnitWithin || affectedUnit == null) return;

        foreach (EffectContainer container in effects)
        {
            // One effect is taken from each container and applied from the trap's position.
            affectedUnit.SetEffect(container.effectFactory.GetEffect(1), transform.position);
        }
    }


    protected virtual void PlayAnimation()
    {
        if (animator != null)
            animator.SetTrigger("Activate");
    }

    protected bool IsPlayerInvulnerable()
    {
        UnitPlayer player = PlayerManager.instancePlayer;
        if (player.IsInvulnerable || player.GetPassiveEffects(PassiveEffectType.TrapsImmune) != null)
        {
            return true;
        }

        return false;
    }

    public virtual void Activate()
    {
        // Traps without an animator ignore Activate and Deactivate, and their hit zone is left as
        // it is.
        if (animator == null)
            return;

        hitZone.enabled = true;
        animator.enabled = true;
        isUnitWithin = false;

    }
    public virtual void Deactivate()
    {
        if (animator == null)
            return;

        hitZone.enabled = false;
        animator.StopPlayback();
        animator.enabled = false;
        isUnitWithin = false;
    }

    public string getPrefabHash
    {
        get
        {
            return _sourcePrefabHash;
        }
    }
}
