/*
 * Runs the end-of-game result panel. It starts hidden with a dimmed "0"; ActiveResultPanel shows
 * it with the score in full white. Sharing posts the stored score, then leaves through
 * ClientController whether or not the post succeeded.
 */
using UnityEngine;
using NorriLix;
using UnityEngine.UI;

public class MobileScore : Singleton<MobileScore> {
	public Text scoreTex;
	public RectTransform rectTrfEndGame;
	private int scorePoint;

	void Start () {
		HideResultPanel();
	}
	
	void Update () {
	
	}
	
	public void ActiveResultPanel(int _score){
		SetUpScore(_score);
		scoreTex.color = Color.white;
		rectTrfEndGame.gameObject.SetActive(true);
	}
	
	public void SetUpScore(int _score){
		scoreTex.text = _score.ToString();
		// Kept so that FaceBookShareButton posts the last score set here.
		scorePoint = _score;
	}

	void HideResultPanel(){
		scoreTex.text = "0";
		scoreTex.color = new Color(1,1,1,0.75f);
		rectTrfEndGame.gameObject.SetActive(false);
	}

	public void CloseButton(){
		ClientController.Instance.ForceToLeave();
	}
	
	public void FaceBookShareButton(){
		NorriLix.Social.PostScore(scorePoint, PostScorecallback);
	}
	
	void PostScorecallback(bool succeed){
		CloseButton();
	}
}
