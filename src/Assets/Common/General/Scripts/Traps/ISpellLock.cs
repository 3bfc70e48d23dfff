/*
 * Contract with paired Lock and Unlock calls for spell-lockable objects.
 */
using UnityEngine;

public interface ISpellLock
{
    void Lock();
    void Unlock();
}
