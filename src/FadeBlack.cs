/*
 * Full-screen black image that starts opaque and fades out over five seconds when the scene
 * starts; ShowFadeBlack fades it back in over three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeBlack : Singleton<FadeBlack> {
	Image blackPanel;
	
	void Awake () {
		blackPanel = GetComponent<Image> ();
		blackPanel.color = Color.black;
	}
	
	void Start () {
		HideBlack();
	}
	
	void Update () {
	
	}

	public void HideBlack (){
		blackPanel.CrossFadeAlpha (0, 5.0f, true);
	}

	public void ShowFadeBlack (){
		blackPanel.CrossFadeAlpha (1, 3.0f, true);
	}
}
