/*
 * A talking NPC built on UnitEnemy that ignores all damage and effects and is driven from outside.
 * SetIdle, SetDialog and MoveToPoint switch among its idle, dialog and movement states. Touching a
 * Player-tagged collider fires OnContactWithPlayer. Dialog and movement settings are written into
 * the state objects before the switch, so their Start reads them.
 */
using System;
using Sounds;
using UnityEngine;
using UnityEngine.Serialization;

public class TV_NPC : UnitEnemy
{
    /// <summary>
    /// Default delay in seconds, used when SetDialog is given a callback time of 0.
    /// </summary>
    [UnityEngine.Tooltip("Время вызова коллбэка после начала диалога")]
    public float dlgClbckTime = 1.0f;

    private UnitState idle;
    private TVDialog dialog;
    private MoveNPCState movement;
    public Action OnContactWithPlayer;

    protected override void InitStates()
    {
        idle = new TVIdle(this);
        dialog = new TVDialog(this);
        movement = new MoveNPCState(this);
        endGame = new TVIdle(this);
        
        idle.AddLinks(idle);
        movement.AddLinks(idle);
        endGame.AddLinks(idle);
        
        currentState = idle;
        currentState.Start();

        base.InitStates();
    }

    protected override void OnDisable()
    {
        if (currentState != death)
        {
            ChangeState(idle);
        }

        base.OnDisable();
    }

    protected void OnTriggerEnter(Collider col)
    {
        if (!col.CompareTag("Player"))
            return;
        
        OnContactWithPlayer?.Invoke();
    }

    public override void SetDamage(Damage damage, Vector3 hitPoint) { }

    public override void SetEffect(ISpecialEffect effect, Vector3 hitPoint) {}

    public void SetIdle()
    {
        if (currentState == idle)
            return;

        ChangeState(idle);
    }

    public void SetDialog(System.Action dialogCallback, float callbackTime = 0f)
    {
        // A repeat call while already in dialog keeps the running timer and the earlier callback.
        if (currentState == dialog)
            return;
        
        dialog.dialogCallback = dialogCallback;
        // Zero means use the default: SetDialog(cb) waits dlgClbckTime (1 s unless changed), while
        // SetDialog(cb, 2.5f) waits 2.5 s.
        if (callbackTime == 0f)
            dialog.dialogCallbackTime = dlgClbckTime;
        else
            dialog.dialogCallbackTime = callbackTime;

        ChangeState(dialog);
    }
    
    public void MoveToPoint(Vector3 point, System.Action callback, float overwriteAgentSpeed = 0f)
    {
        movement.targetPosition = point;
        movement.callback = callback;
        // A value of 0 keeps the agent's own speed, since MoveNPCState overrides the speed only
        // above zero.
        movement.overwriteSpeed = overwriteAgentSpeed;
        ChangeState(movement);
    }
}
