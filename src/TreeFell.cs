/*
 * Animator state behaviour that sets HasFallen whenever its state is entered.
 */
using UnityEngine;

public class TreeFell : StateMachineBehaviour {
	
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.SetBool("HasFallen", true);
	}

}
