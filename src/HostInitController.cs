/*
 * Initialises NorriLix.PB, waits frame by frame for an internet connection, fetches the track ads
 * and then loads HostLockerRoom.
 */
using UnityEngine;
using System.Collections;

public class HostInitController : MonoBehaviour {
	void Awake(){
        NorriLix.PB.Init();
	}
	void Start () {
		StartCoroutine (WaitToGetAds ());
	}

	IEnumerator WaitToGetAds(){
		while(!NorriLix.Cloud.IsConnectingInternet){
			yield return null;
		}

		Debug.Log ("GetAds");
		HostParseController.Instance.GetAds (new HostParseController.HostParseCallbackHandle (GoToNextScene));
	}
	void GoToNextScene(){

		Application.LoadLevel("HostLockerRoom");
	}
}
