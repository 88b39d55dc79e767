/*
 * Drives the client's race-selection screen from socket events. Start hides the panels, shows the
 * waiting panel and subscribes to two events, which OnDestroy unsubscribes. On
 * clientshowselectrace the panel opens, and only the user whose ID matches gets the browse buttons
 * and becomes the first driver. That driver steps through raceList and sends each choice with
 * SendRacing, while other clients follow along through hostselectrace. Panels are hidden by moving
 * them 10000 units up, not by deactivating them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SocketIO;

public class ClientSelectRaceController : Singleton<ClientSelectRaceController> {
	public RectTransform rectTrf;
	public RectTransform waitingRectTrf;
	public RectTransform skipToPlayBTRectTrf;

	public Button nextBT;
	public Button prevBT;

	private int index = 0;
	public List<Sprite> raceList = new List<Sprite>();

	public List<Texture2D> raceNameList = new List<Texture2D>();
	public Image nameRaceImg;

	private bool isFirstDriver = false;
	private bool isSentPlayNow = false;

	// Use this for initialization
	void Start () {
		DisabledButton();
		Close();

		if(!ClientParseController.Instance.IsFirstInQueue){
			// Only the first client in the queue keeps the skip-to-play button on screen.
			skipToPlayBTRectTrf.anchoredPosition = Vector2.up * 10000;
		}

		OpenWaitingPanel();
		Debug.Log("Add clientshowselectrace");
		ClientController.Instance.Socket.On("clientshowselectrace", OnSelectRace);
		ClientController.Instance.Socket.On("hostselectrace", OnSelectRaceCallback);

		// raceNameList is indexed in step with raceList, so entry 0 names the race shown before
		// any selection.
		nameRaceImg.sprite = raceNameList[0].ConvertToSpr();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnSelectRace(SocketIOEvent e){
		string _uid = e.data.GetField("uid").str;

		Debug.Log("clientshowselectrace: " + _uid);

		Open();

		if (_uid == NorriLix.Social.UserID) {
			EnabledButton();
			isFirstDriver  = true;
		} else {
			DisabledButton();
		}
	}

	public void OpenWaitingPanel(){
		waitingRectTrf.anchoredPosition = Vector2.zero;
	}

	public void CloseWaitingPanel(){
		waitingRectTrf.anchoredPosition = Vector2.up * 10000;
	}

	public void Open(){
		rectTrf.anchoredPosition = Vector2.zero;

		CloseWaitingPanel();
	}

	public void Close(){
		rectTrf.anchoredPosition = Vector2.up * 10000;
	}

	public void EnabledButton(){
		nextBT.gameObject.SetActive(true);
		prevBT.gameObject.SetActive(false);

		CheckBT();
	}

	public void DisabledButton(){
		nextBT.gameObject.SetActive(false);
		prevBT.gameObject.SetActive(false);
	}

	public void NextRace(){
		// Pre-increments before reading; CheckBT hides the next button at the last race, which
		// keeps index in range.
		MoveRaceAnimationScript.Instance.MoveRight(raceList[++index]);

		ClientController.Instance.SendRacing(raceList[index].name);

		CheckBT();
	}

	public void PrevRace(){
		MoveRaceAnimationScript.Instance.MoveLeft(raceList[--index]);

		ClientController.Instance.SendRacing(raceList[index].name);

		CheckBT();
	}

	void CheckBT(){
		if (index == 0) {
			prevBT.gameObject.SetActive(false);
		} else {
			prevBT.gameObject.SetActive(true);
		}

		if (index == raceList.Count - 1) {
			nextBT.gameObject.SetActive(false);
		} else {
			nextBT.gameObject.SetActive(true);
		}

		nameRaceImg.sprite = raceNameList[index].ConvertToSpr();
	}

	void OnDestroy(){
		ClientController.Instance.Socket.Off("clientshowselectrace", OnSelectRace);
		ClientController.Instance.Socket.Off("hostselectrace", OnSelectRaceCallback);
	}

	void OnSelectRaceCallback(SocketIOEvent e){
		// The first driver already moved its own view locally, so it ignores this update.
		if (isFirstDriver) {
			return;
		}
		
		string _scene = e.data.GetField("scene").str;
		// i tracks the position in raceList to pick the matching name texture; if no sprite name
		// matches the scene, nothing changes.
		int i = 0;
		
		foreach (var item in raceList) {
			if(_scene == item.name){
				MoveRaceAnimationScript.Instance.MoveRight(item);
				nameRaceImg.sprite = raceNameList[i].ConvertToSpr();
			}
			i++;
		}
	}

	public void PlayNow(){
		// Guards so that ClientController.PlayNow is called at most once per instance.
		if (isSentPlayNow) {
			return;
		}

		isSentPlayNow = true;

		Debug.Log("PlayNow");
		ClientController.Instance.PlayNow();
	}
}
