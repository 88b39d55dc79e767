/*
 * Singleton that gives access to the gameplay UI panels; the ranking panel starts hidden.
 */
using UnityEngine;
using Parse;
using UnityEngine.UI;

public class GamePlayUICtrl : Singleton<GamePlayUICtrl>
{
	public UIRankingScript rankPanel;
	public CountDownPanel countDownPanel;
	public RectTransform BalloonPanel;
	public InterfacePanel interfacePanel;

	void Start ()
	{
		rankPanel.gameObject.SetActive (false);
	}
	
}
