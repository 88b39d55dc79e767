/*
 * Animator state behaviour: entering the state shows the host's race results.
 */
using UnityEngine;

public class ShowResultState : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		HostGamePlayController.Instance.ShowResult();
	}
}
