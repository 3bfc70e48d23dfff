/*
 * Runs the registered action when a Player-tagged collider enters in Game load mode; with no
 * action registered, nothing happens.
 */
using System;
using UnityEngine;

public class LiftTrigger : MonoBehaviour
{
    private Action onLiftEnter;

    public void SetOnLiftEnter(Action onLiftEnter)
    {
        this.onLiftEnter = onLiftEnter;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (!col.CompareTag("Player") || ZoneManager.sceneLoadMode != GameplaySceneLoadMode.Game)
            return;

        if (onLiftEnter != null)
            onLiftEnter();
    }
}
