/*
 * Animator state behaviour that plays the start countdown sound each time its state is entered.
 */
using UnityEngine;

public class CountTimeStartScript : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		SFXController.Instance.SoundCountStartGame();
	}
}
