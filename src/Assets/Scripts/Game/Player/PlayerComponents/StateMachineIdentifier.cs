using UnityEngine;

public class StateMachineIdentifier : StateMachineBehaviour {
    public string nameSubMachine;
    private int nameHash;
    private int nameValue = Animator.StringToHash("CurrentStateMachine");

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator anim, AnimatorStateInfo stateInfo, int layerIndex) {
        // The hash is computed on first enter and cached, with 0 meaning not yet computed. It is
        // then written to CurrentStateMachine so code can tell which sub-machine is active.
        if (nameHash == 0)
            nameHash = Animator.StringToHash(nameSubMachine);

        anim.SetInteger(nameValue, nameHash);
    }
}
