/*
 * Turns on-screen button presses into "clientaction" messages on a shared Socket.IO connection and
 * reacts to server messages about items, game over and score. Each message carries the player's
 * uid and an action word, and a press and its release send opposite words, such as "acc" and then
 * "no_acc". The game-over and score callbacks only store strings. Update picks them up on a later
 * frame, applies them to the UI and clears them. Start must find a GameObject named "SocketIO"
 * before any button method emits.
 */
using UnityEngine;
using SocketIO;
using UnityEngine.UI;

public class ClientCarController : MonoBehaviour {
	
	private SocketIOComponent socket;
	
	public RectTransform rectTrfBlock;
	public bool isGameOver = false;
	public int score = 0;
	
	public string scoreString = string.Empty;
	string gameOverString = string.Empty;
	
	/// <summary>
	/// Builds the payload that every button method sends, {"uid": ..., "action": action}; the host
	/// turns each word into a held or released button state.
	/// </summary>
	JSONObject GetActionArgs (string action) {
		JSONObject argValue = new JSONObject (JSONObject.Type.OBJECT);
		argValue.AddField("uid", ClientController.Instance.uid);
		argValue.AddField("action", action);
		return argValue;
	}

	public void Skill () {
		socket.Emit("clientaction", GetActionArgs("skill"));
	}

	public void DownAcc () {
		Debug.Log("DownAcc");
		socket.Emit("clientaction", GetActionArgs("acc"));
	}
	public void UpAcc () {
		Debug.Log("UpAcc");
		socket.Emit("clientaction", GetActionArgs("no_acc"));
	}

	public void DownBreak () {
		Debug.Log("DownBreak");
		socket.Emit("clientaction", GetActionArgs("break"));
	}
	public void UpBreak () {
		Debug.Log("UpBreak");
		socket.Emit("clientaction", GetActionArgs("no_break"));
	}

	public void DownLeft () {
		socket.Emit("clientaction", GetActionArgs("left"));
	}
	public void UpLeft () {
		socket.Emit("clientaction", GetActionArgs("no_left"));
	}

	public void DownRight () {
		socket.Emit("clientaction", GetActionArgs("right"));
	}

	public void UpRight () {
		socket.Emit("clientaction", GetActionArgs("no_right"));
	}

	void Start () {
		GameObject empty = GameObject.Find ("SocketIO");
		socket = empty.GetComponent<SocketIOComponent>();
		socket.On("connect", TestOpen);
		socket.On("error",TestError );
		socket.On("disconnect", TestClose);
		socket.On("clientrecieveitemid", RecieveItemIdCallback);
		socket.On("clientgameover",SetGameOver);
		socket.On("clientscore",SetScore);
	}

	/// <summary>
	/// A pending string is cleared once it has been applied, so each message is handled a single
	/// time; a null or empty string means nothing is waiting.
	/// </summary>
	void Update() {
		if(!string.IsNullOrEmpty(gameOverString)) {
			Debug.Log("-------------UpdategameOverString");
			isGameOver = true;
			ClientSkillButtonScript.Instance.itemImg.color = Color.clear;
			rectTrfBlock.localPosition = Vector3.zero;
			gameOverString = string.Empty;
		}
		if(!string.IsNullOrEmpty(scoreString)) {
			Debug.Log("-------------UpdatescoreString");
			// For example, "1500" sets score to 1500; text that is not an integer makes int.Parse
			// throw before the string is cleared.
			score = int.Parse(scoreString); 
			ShowScore();
			scoreString = string.Empty;
		}
	}

	/// <summary>
	/// The score message is one object keyed by uid, as built by HostController.SendShowScore, and
	/// only this player's entry is kept as text for Update to parse. For example, {"u1":"1500"}
	/// received by player u1 sets scoreString to "1500".
	/// </summary>
	void SetScore(SocketIOEvent e) {
		if (e.data != null) {
			if(e.data.HasField(NorriLix.Social.UserID))
				scoreString = e.data.GetField(NorriLix.Social.UserID).str;
		}
	}
	private void ShowScore(){
		Debug.Log("-------------ShowScore");
		// The result panel opens only once game over is applied; Update applies it before a score
		// that arrives in the same frame.
		if(isGameOver)
			MobileScore.Instance.ActiveResultPanel(score);
		MobileScore.Instance.SetUpScore(score);
	}

	/// <summary>
	/// Only marks game over; the message data is ignored, and Update does the UI work on a later
	/// frame.
	/// </summary>
	void SetGameOver(SocketIOEvent e) {
		Debug.Log("--------------------Gameover");
		gameOverString = "Gameover";

	}
	#region CALLBACK
	public void TestOpen(SocketIOEvent e) {
		Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
	}
	public void TestError(SocketIOEvent e) {
		Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
	}
	public void TestClose(SocketIOEvent e) {
		Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
	}

	/// <summary>
	/// Item ids are broadcast together with a uid, and only the message whose uid matches this
	/// player changes the skill button image.
	/// </summary>
	public void RecieveItemIdCallback(SocketIOEvent e) {
		Debug.Log("==== RecieveItemIdCallback ====");
		if (e.data != null) {
			Debug.Log("data != null");
			if(e.data.HasField("uid") && e.data.GetField("uid").str == NorriLix.Social.UserID) {
				ClientSkillButtonScript.Instance.SetItemImg(e.data.GetField("itemid").str);
			}
		}
	}
	#endregion
	public void SoundButton() {
		ClientSoundManager.Instance.JoyButton();
	}
}
