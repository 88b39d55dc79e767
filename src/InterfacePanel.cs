/*
 * Copies the game-play controller's formatted time into a UI text every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class InterfacePanel : MonoBehaviour {

	public Text textTime;
	
	void Update () {
		textTime.text = Singleton<HostGamePlayController>.Instance.timeToString;
	}
	
}
