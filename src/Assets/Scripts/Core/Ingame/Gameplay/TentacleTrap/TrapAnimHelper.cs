/*
 * Forwards each of four parameterless methods to a matching public delegate. The delegates start
 * as empty lambdas, so a call with no listeners does nothing; Trap adds its handlers with +=.
 */
using UnityEngine;

public class TrapAnimHelper : MonoBehaviour
{
    public System.Action onActivate = () => { };
    public System.Action onDeactivate = () => { };
    public System.Action onSetDamage = () => { };
    public System.Action onAnimEnd = () => { };


    void Deactivate()
    {
        onDeactivate();
    }

    void Activate()
    {
        onActivate();
    }

    void SetDamage()
    {
        onSetDamage();
    }

    void AnimEnd()
    {
        onAnimEnd();
    }
}
