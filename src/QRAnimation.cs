/*
 * Animator state behaviour: entering the state shows the lobby QR.
 */
using UnityEngine;

public class QRAnimation : StateMachineBehaviour {
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		LobbyController.Instance.ShowQR();
	}
}
