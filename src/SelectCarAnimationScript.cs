using UnityEngine;

/// <summary>
/// Entering this animator state shows the car selection screen in the lobby.
/// </summary>
public class SelectCarAnimationScript : StateMachineBehaviour {
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		Singleton<LobbyController>.Instance.ShowSelectCar();
	}
}
