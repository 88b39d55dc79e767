using UnityEngine;

/// <summary>
/// When this state finishes, the notes are hidden first and then the race result UI is shown.
/// </summary>
public class NotesZoomInState : StateMachineBehaviour {
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		Singleton<Notes>.Instance.Hide();

        Singleton<HostGamePlayController>.Instance.ShowUIResult();
	}
}
