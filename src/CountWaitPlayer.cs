/*
 * Plays the wait-for-players countdown sound whenever its animator state is entered.
 */
using UnityEngine;

public class CountWaitPlayer : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		SFXController.Instance.SoundCountWaitPlayer();
	}
}
