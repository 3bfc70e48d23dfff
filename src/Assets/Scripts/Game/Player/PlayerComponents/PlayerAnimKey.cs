/*
 * Holds the player's animator parameter and state hashes, each computed once with
 * Animator.StringToHash, and maps an eight-way facing to an integer face-direction value.
 */
using UnityEngine;

public static class PlayerAnimKey {
    public static int FaceDirectionUp   = 1;
    public static int FaceDirectionSide = 0;
    public static int FaceDirectionDown = -1;

    /// <summary>
    /// Only the four diagonals are mapped: UpRight gives 1, UpLeft and DownLeft give 0, and
    /// DownRight gives -1. Up, Down, Left and Right fall to the default 2.
    /// </summary>
    public static int GetFaceDirection(Direction8 direction) {
        switch (direction) {
            case Direction8.UpRight:
                return FaceDirectionUp;
            case Direction8.UpLeft:
                return FaceDirectionSide;
            case Direction8.DownLeft:
                return FaceDirectionSide;
            case Direction8.DownRight:
                return FaceDirectionDown;
            default:
                return 2;
        }
    }


    // параметры bool
    public static int IdleSpecial = Animator.StringToHash("IdleSpecial");
    public static int IsReload    = Animator.StringToHash("IsReload");

    // параметры int
    public static int FaceDirection        = Animator.StringToHash("FaceDirection");
    public static int CurrentStateMachine  = Animator.StringToHash("CurrentStateMachine");

    public static int Idle = Animator.StringToHash("Idle");

    // Static state name key
    // static state names
    public static int Run = Animator.StringToHash("Run");

    public static int Flip            = Animator.StringToHash("Flip");
    public static int Melee           = Animator.StringToHash("Melee");
    /// <summary>
    /// Die hashes "Death" while DieMachine below hashes "Die", so the two hold different values.
    /// </summary>
    public static int Die             = Animator.StringToHash("Death");
    public static int Throw           = Animator.StringToHash("Throw");
    public static int Fire            = Animator.StringToHash("Fire");
    public static int Drop            = Animator.StringToHash("Drop");
    public static int BackwardsRun     = Animator.StringToHash("BackwardsRun");
    public static int SuperShot       = Animator.StringToHash("SuperShot");
    /// <summary>
    /// IdleMachine hashes the same string as Idle, and FlipMachine the same string as Flip, so each
    /// pair holds equal values.
    /// </summary>
    public static int IdleMachine     = Animator.StringToHash("Idle");
    public static int MoveMachine     = Animator.StringToHash("Move");
    public static int FlipMachine     = Animator.StringToHash("Flip");
    public static int MeleeMachine    = Animator.StringToHash("Melee");
    public static int DieMachine      = Animator.StringToHash("Die");
    public static int ThrowMachine    = Animator.StringToHash("Throw");
    public static int FireMachine     = Animator.StringToHash("Fire");
    public static int DropMachine     = Animator.StringToHash("Drop");
    /// <summary>
    /// BackwardsMoveMachine hashes "BackwardsMove", not the "BackwardsRun" used by BackwardsRun.
    /// </summary>
    public static int BackwardsMoveMachine = Animator.StringToHash("BackwardsMove");
    public static int SuperShotMachine = Animator.StringToHash("SuperShot");
}
