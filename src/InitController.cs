/*
 * Scene start-up: calls PB.Init in Awake, then once GetCarAds calls back, loads the Title scene
 * after a two-second delay.
 */
using UnityEngine;
using NorriLix;
using Parse;

public class InitController : MonoBehaviour {
	
	void Awake () {
		
		PB.Init ();

	}
	
	// Use this for initialization
	void Start () {
		Singleton<ClientParseController>.Instance.GetCarAds (InvokeToTitle);
	}
	
	private void InvokeToTitle () {
		// Invoke finds GoToTitle by its name string, so renaming that method makes the call
		// silently do nothing.
		Invoke ("GoToTitle", 2);
	}
	
	private void GoToTitle () {
		Application.LoadLevel("Title");
	}
}
