/*
 * A base weapon component whose CanAttack is false unless a subclass overrides it.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public virtual bool CanAttack
    {
        get { return false; }
    }
}
