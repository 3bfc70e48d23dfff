/*
 * An NPC that dies on its first damage or effect. Dying sets the animator's dead flag, runs its
 * gameplay death events and then both death callbacks. From then on it reports itself as activated
 * through IInteractiveItem, and using it runs a separate gameplay event.
 */
using System;
using GamePlayEvents;
using UnityEngine;
using UnityEngine.Events;

public class DieNPC : Unit, IInteractiveItem
{
    public InputKeyHighlighterActivator keyHint;
    public SpriteOutline outline;
    public GamePlayEvent useEvent;
    public GamePlayEvent[] dieEvents;
    public UnityEvent uDieEvent;
    public Animator animator;

    private const string DieKey = "IsDead";
    private bool _isDead;

    public override event Action OnDie;

    #region IInteractiveItem

    public void ShowInputHint(bool isShow)
    {
        if (keyHint == null)
            return;

        keyHint.SetActive(isShow);
    }

    public void ShowOutline(bool isShow)
    {
        if (outline == null)
            return;

        outline.SetActive(isShow);
    }

    public virtual void Use(UnitPlayer player)
    {
        useEvent.Run(this);
    }

    public Vector3 position => transform.position;
    /// <summary>
    /// True once dead, so from then on the interactive item counts as activated.
    /// </summary>
    public bool isActivate => _isDead;

    #endregion

    private void Awake()
    {
        type = UnitType.NPC;
    }

    private void OnEnable()
    {
        // Re-applies the dead pose when the object is enabled again, since an Animator can lose
        // its parameter values while the object is inactive.
        if (_isDead)
        {
            animator.SetBool(DieKey, true);
        }
    }

    public override void SetDamage(Damage damage, Vector3 hitPoint)
    {
        PlayDie();
    }

    public override void SetEffect(ISpecialEffect effect, Vector3 hitPoint)
    {
        PlayDie();
    }

    private void PlayDie()
    {
        // Only the first hit counts. The flag is set before the events run, so damage caused by
        // those events returns here and does not trigger a second death.
        if (_isDead)
            return;

        _isDead = true;
        animator.SetBool(DieKey, true);

        foreach (GamePlayEvent gamePlayEvent in dieEvents)
        {
            gamePlayEvent.Run(this);
        }

        uDieEvent?.Invoke();
        OnDie?.Invoke();
    }
}
