/*
 * Base spell: Execute and Disable do nothing, and casting is always allowed unless a subclass
 * overrides it.
 */
using UnityEngine;

public class NewSpell
{
    public virtual void Execute()
    {

    }

    public virtual void Execute(Vector3 castPosition)
    {

    }

    public virtual void Disable()
    {
        
    }
    
    public virtual bool IsCanCast => true;
}
