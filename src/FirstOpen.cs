/*
 * Clears the Animator's First Open flag on entering the attached state, so that flag is set only
 * until the state's first entry.
 */
using UnityEngine;

public class FirstOpen : StateMachineBehaviour {

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetBool("First Open"))
        {
            animator.SetBool("First Open", false);
        }
    }
}
