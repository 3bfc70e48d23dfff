/*
 * Forwards two animation events to callbacks that other code assigns; an event whose callback is
 * unassigned does nothing.
 */
using UnityEngine;

public class TeleportAnimationHelper: MonoBehaviour
{
    public ExitCallback animationTrigger;
    public ExitCallback animationEnd;
    
    public void AnimationTrigger()
    {
        if (animationTrigger != null)
        {
            animationTrigger();
        }
    }

    public void AnimationEnd()
    {
        if (animationEnd != null)
        {
            animationEnd();
        }
    }
}
