/*
 * Plays Spawn on start and Despawn when the linked enemy dies. An enemy already in CommonDeath at
 * start gets neither animation and no handler.
 */
using UnityEngine;

public class Tentacle1_1AnimHelper : MonoBehaviour
{
    [SerializeField]
    private CommonMeleeEnemy commonMeleeEnemy;
    
    [SerializeField]
    private Animator animator;
    
    void Start()
    {
        if (commonMeleeEnemy.currentState is CommonDeath)
        {
            return;
        }
        
        animator.Play("Spawn");
        commonMeleeEnemy.OnDie += CommonMeleeEnemy_OnDie;
    }

    private void CommonMeleeEnemy_OnDie()
    {
        animator.Play("Despawn");
    }
}
