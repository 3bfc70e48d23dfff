/*
 * Gives each bubble a randomly chosen animator controller and starts it at a random time in its
 * first layer's current state, so the bubbles animate out of step. It uses the parameterless
 * ThreadRandom, which needs the global seed set first.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class SewerageBubbleAnimationHelper : MonoBehaviour
{
    [SerializeField]
    private RuntimeAnimatorController[] _animationControllers;
    private Animator _animator;
    void Start()
    {
        var random = new ThreadRandom();
        
        _animator = GetComponent<Animator>();
        // Range excludes its upper bound, so any index from 0 to Length-1 can be chosen.
        _animator.runtimeAnimatorController = _animationControllers[random.Range(0, _animationControllers.Length)];
        _animator.Play(0, 0, random.Float(0f, _animator.GetCurrentAnimatorStateInfo(0).length));
    }
}
