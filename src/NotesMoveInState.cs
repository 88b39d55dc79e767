using UnityEngine;

/// <summary>
/// Hides the notes only when this animator state has finished, not on entry.
/// </summary>
public class NotesMoveInState : StateMachineBehaviour {
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		Singleton<Notes>.Instance.Hide();
	}
}
