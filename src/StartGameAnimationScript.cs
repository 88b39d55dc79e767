using UnityEngine;

/// <summary>
/// Entering this state starts the race on the host controller, then sets the animator's isGame
/// flag.
/// </summary>
public class StartGameAnimationScript : StateMachineBehaviour {
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        Singleton<HostGamePlayController>.Instance.StartGame();
        animator.SetBool("isGame", true);
	}
}
