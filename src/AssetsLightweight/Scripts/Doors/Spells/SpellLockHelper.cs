/*
 * Drives a spell-lock animator with Close and Open triggers. A flag makes repeated Lock or Unlock
 * calls fire no second trigger, and a missing animator is logged as an error.
 */
using UnityEngine;

public class SpellLockHelper : MonoBehaviour, ISpellLock
{
    [Tooltip("Аниматор для магического замка")]
    public Animator spellLockAnim;

    private bool isLocked;

    /// <summary>
    /// Disabling hides the lock object and clears the flag, so the next Lock shows the object and
    /// fires Close again.
    /// </summary>
    private void OnDisable()
    {
        //Initial state
        spellLockAnim.gameObject.SetActive(false);
        isLocked = false;
    }
    
    public void Lock()
    {
        if (spellLockAnim != null)
        {
            if(isLocked)
            {
                return;
            }
            // The object must be active again before Close is set, because OnDisable leaves it
            // hidden.
            spellLockAnim.gameObject.SetActive(true);
            spellLockAnim.SetTrigger("Close");
            isLocked = true; 
        }
        else
        {
            Debug.LogError("Spell animation is not defined");
        }
    }

    public void Unlock()
    {
        if (spellLockAnim != null)
        {
            if(!isLocked)
            {
                return;
            }
            spellLockAnim.SetTrigger("Open");
            isLocked = false;
        }
        else
        {
            Debug.LogError("Spell animation is not defined");
        }
    }

}
