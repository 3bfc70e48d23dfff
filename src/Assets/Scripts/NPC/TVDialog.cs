/*
 * A unit state that plays the dialog animation and runs dialogCallback after dialogCallbackTime
 * seconds. Leaving the state earlier stops the timer, so the callback is dropped.
 */
using System.Collections;
using UnityEngine;

public class TVDialog : UnitState
{
    public System.Action dialogCallback;
    public float dialogCallbackTime;
    private UnitEnemy enemy;

    private Coroutine callbackCoroutine;
    
    public TVDialog(UnitEnemy enemy) 
    {
        this.enemy = enemy;
        changerState = enemy;
    }

    public override bool isCanTransition => true;

    public override void Start()
    {
        enemy.anim.SetBool("Dialog", true);
        
        // Both values are read here, so they must be set before the state change, as
        // TV_NPC.SetDialog does.
        callbackCoroutine = enemy.StartCoroutine(CallbackTimer(dialogCallbackTime, dialogCallback));
    }

    public override void Finish()
    {
        enemy.anim.SetBool("Dialog", false);
        enemy.anim.speed = 1f;
        
        enemy.StopCoroutine(callbackCoroutine);
    }
    
    private IEnumerator CallbackTimer(float time, System.Action callback)
    {
        yield return new WaitForSeconds(time);
        callback?.Invoke();
    }
}
