using UnityEngine;

/// <summary>
/// Animator state hook: entering this state moves the lobby camera on to car selection.
/// </summary>
public class LobbyDoorAnimationScript : StateMachineBehaviour {
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		Singleton<LobbyController>.Instance.MoveCameraFromStartToSelectCar();
	}
}
