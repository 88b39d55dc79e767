/*
 * Registers socket handlers, fetches the session and max player count, then connects or reuses an
 * open socket. Each joining client is recorded and shown in a locker slot. A full room, the Space
 * key with clients present, or a play-now event starts a 10-second countdown that Update runs; at
 * zero it broadcasts the scene change and loads the chosen track. After the first join an idle
 * timer runs, and if 600 seconds pass with no countdown it forces clients out and reloads the
 * scene. OpenCallback passes connection status through changeText, which Update turns into notes.
 */
using UnityEngine;
using SocketIO;
using System.Collections.Generic;
using UnityEngine.UI;
public class HostLobbyController : Singleton<HostLobbyController>
{
	/// <summary>
	/// StartCountDown overwrites this with maxCountDownTime before any countdown runs.
	/// </summary>
	int countDownToPlayTime = 30;
	/// <summary>
	/// Sets the idle limit in seconds, compared against cntToLeaveTime.
	/// </summary>
	int countDownToLeaveTime = 600;
	/// <summary>
	/// Holds the distinct joined uids; its count before an add becomes the new client's locker
	/// slot.
	/// </summary>
	List<string> uidList = new List<string>();
	/// <summary>
	/// Holds uids already counted toward the automatic start, so a rejoin in a full room does not
	/// restart the countdown.
	/// </summary>
	List<string> readyUidList = new List<string>();
	string changeText = string.Empty;
	public Text showText;
	public RectTransform videoPanelRectTrf;
	bool isNeedCountDownToPlay = false;
	float cntToPlayTime = 0;
	int maxCountDownTime = 10;
	/// <summary>
	/// Names the scene loaded when the countdown ends; the hostselectrace event replaces it.
	/// </summary>
	string scene = "Track1";
	bool isNeedCountDownToLeave = false;
	float cntToLeaveTime = 0;
	void Start () {
		showText.text = string.Empty;

		Notes.Instance.ShowConnecting ();
		HostController.Instance.Socket.On("connect",OpenCallback);
		HostController.Instance.Socket.On ("disconnect",CloseCallback);
		HostController.Instance.Socket.On ("addUserToHost", AddUserToHostCallback);
		HostController.Instance.Socket.On ("someoneleave", OnSomeoneLeaveCallback);
		HostController.Instance.Socket.On ("hostselectrace", OnSelectRaceSceneCallback);
		HostController.Instance.Socket.On ("hostplaynow", OnPlayNowCallback);
		HostParseController.Instance.GetSessionAndMaxPlayer (GetMaxPlayerCallback);
		
	}
	/// <summary>
	/// Runs after maxPlayer has been fetched, so later joins are compared against a real value. An
	/// already open socket will not raise connect again, so OpenCallback is called directly.
	/// </summary>
	void GetMaxPlayerCallback(){
		if (!HostController.Instance.IsOpen) {
			HostController.Instance.Connect ();
		} else {
			OpenCallback(null);
		}
	}
	void Update () {

		if (!string.IsNullOrEmpty (changeText)) {
			// Only this exact text changes the notes; any other status is just cleared.
			if(changeText == "Connect! Waiting Player"){
				Notes.Instance.Hide();
				Notes.Instance.ShowConnected ();
			}
			changeText = string.Empty;
		}
		if (isNeedCountDownToPlay) {
			cntToPlayTime += Time.deltaTime;
			// Subtracting one second keeps the remainder. From 5 down to 0 the ready note is
			// shown, the fade starts at 3, and at 0 the "Mobile" broadcast and scene load happen.
			if(cntToPlayTime >= 1){
				cntToPlayTime --;
				countDownToPlayTime --;
				showText.text = countDownToPlayTime+" "; 
				if(countDownToPlayTime <= 5){
					Notes.Instance.ShowReady(countDownToPlayTime);
				}
				if(countDownToPlayTime == 3){
					FadeBlack.Instance.ShowFadeBlack();
				}
				if(countDownToPlayTime == 0){
					Notes.Instance.Hide();
					LoadingScript.Instance.Show();
					isNeedCountDownToPlay = false;
					HostController.Instance.BroadCastChangeScene("Mobile");
					Application.LoadLevel(scene);
				}
			}
		} else if(isNeedCountDownToLeave) {
			cntToLeaveTime += Time.deltaTime;
			if(cntToLeaveTime >= countDownToLeaveTime){
				HostController.Instance.ForceClientLeave();
				isNeedCountDownToLeave = false;
				Application.LoadLevel(Application.loadedLevelName);
			}
		}

		// A manual start needs at least one connected client.
		if (Input.GetKeyUp(KeyCode.Space)) {
            if (HostController.Instance.ClientCount > 0)
            {
                StartCountDown();
            }
		}
	}

	void OpenCallback(SocketIOEvent e){
		changeText = "Connect! Waiting Player";
        HostController.Instance.SetReadyStatus();
	}

	void AddUserToHostCallback(SocketIOEvent e){
		ClientData tempClientData = new ClientData ();
		tempClientData.uid = e.data.GetField ("uid").str;
		tempClientData.userName = e.data.GetField("username").str;
		tempClientData.picUrl = e.data.GetField("picurl").str;
		tempClientData.carId = e.data.GetField("carid").str;

		Debug.Log ("AddUserToHostCallback userName: " + tempClientData.userName + " uid: " + tempClientData.uid);

		HostController.Instance.GetPicture (tempClientData.picUrl, new HostController.GetTextureCallback (tempClientData.SetTexture));
        // This check must run before AddClient, which would otherwise make every uid look known
        // and skip the locker.
        if (!HostController.Instance.IsHasThisId(tempClientData.uid))
        {
            LockerRoomController.Instance.SetLockerInfo(tempClientData, uidList.Count);
        }
		HostController.Instance.AddClient (tempClientData);

		if (!uidList.Contains (tempClientData.uid)) {
			uidList.Add (tempClientData.uid);
		}
		// e.g. with maxPlayer 4, the fourth distinct uid starts the countdown and all four uids
		// are marked ready; if one of them joins again, the count is still 4 but its uid is
		// already marked, so nothing restarts.
		if (uidList.Count == HostParseController.Instance.maxPlayer) {
			if(!readyUidList.Contains(tempClientData.uid)){
				StartCountDown();
				readyUidList.AddRange(uidList);
			}
		} else {	
			changeText = ("Connected! Current Player = "+uidList.Count);
		}

		// Moves the video panel far off screen once a player joins.
		videoPanelRectTrf.anchoredPosition = Vector2.up * 100000;
		if(!isNeedCountDownToLeave){
			// Starts the idle timer once; cntToLeaveTime is not reset here.
			isNeedCountDownToLeave = true;
		}
	}

	/// <summary>
	/// Calling this while a countdown is running restarts it at 10. It also stops the idle timer
	/// and tells clients to show race selection.
	/// </summary>
	void StartCountDown(){
		Notes.Instance.ShowSelectRace ();
		countDownToPlayTime = maxCountDownTime;
		changeText = (countDownToPlayTime+" ");
		isNeedCountDownToPlay = true;
		isNeedCountDownToLeave = false;
		HostController.Instance.BroadCastShowSelectRace();
	}

	void CloseCallback(SocketIOEvent e){
		changeText = ("Disconnect");
	}

	void OnDestroy(){
		if (HostController.Instance) {
			// Removes the same delegates that Start added; skipped when HostController no longer
			// exists.
			HostController.Instance.Socket.Off ("connect",OpenCallback);
			HostController.Instance.Socket.Off ("disconnect",CloseCallback);
			HostController.Instance.Socket.Off ("addUserToHost", AddUserToHostCallback);
			HostController.Instance.Socket.Off ("someoneleave", OnSomeoneLeaveCallback);
			HostController.Instance.Socket.Off ("hostselectrace", OnSelectRaceSceneCallback);
			HostController.Instance.Socket.Off ("hostplaynow", OnPlayNowCallback);
		}
	}

	void OnSomeoneLeaveCallback(SocketIOEvent e){
	}

	void OnSelectRaceSceneCallback(SocketIOEvent e){
		scene = e.data.GetField("scene").str;
	}

	void OnPlayNowCallback(SocketIOEvent e){
		Debug.Log("OnPlayNowCallback");
		// A play-now event is ignored while a countdown is already running.
		if(!isNeedCountDownToPlay){
			StartCountDown ();
		}
	}
}
