/*
 * Relays two door callbacks to Action fields that default to empty lambdas, so calling them with
 * no listeners never hits null.
 */
using UnityEngine;
using System;

public class GeneratorDoorHandler : MonoBehaviour
{
    public Animator animator;
    public Action doorOpened = () => { };
    public Action doorClosed = () => { };

    private void OpenedTrigger()
    {
        doorOpened();
    }

    private void ClosedTrigger()
    {
        doorClosed();
    }
}
