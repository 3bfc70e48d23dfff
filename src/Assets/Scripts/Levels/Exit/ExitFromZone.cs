/*
 * Abstract base for zone exits; each subclass supplies its own Open.
 */
using Sounds;
using UnityEngine;

public abstract class ExitFromZone : MonoBehaviour
{
    public abstract void Open();
}
