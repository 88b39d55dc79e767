/*
 * Test screen that sends driving actions over Socket.IO from IMGUI buttons and shows incoming
 * socket events in a text label. Each button sets a local flag and starts a coroutine. The
 * coroutine waits one second, then emits an "exe" message with UserName and an action word. It
 * listens for "open", "server", "error" and "close", and declares its own Action and ActionBUTTON
 * enums inside the class.
 */
using UnityEngine;
using System.Collections;
using SocketIO;
using System.Collections.Generic;

public class TestControlCar : MonoBehaviour
{
	SocketIOComponent socket;

	public string UserName;

	public ActionBUTTON bt_act_Acc ;

	public ActionBUTTON bt_act_Break;

	public ActionBUTTON bt_act_Left;
	public ActionBUTTON bt_act_right;

	/// <summary>
	/// Chooses the word SendPack sends: ACC gives "acc", BREAK gives "break", and RIGHT, LEFT or
	/// NONE all give "none".
	/// </summary>
	public Action action = Action.NONE;

	public UnityEngine.UI.Text textForTest;

	public enum Action
	{
		ACC = 0,
		BREAK = 1,
		RIGHT = 2,
		LEFT = 3,
		NONE = 4
	}

	/// <summary>
	/// Inside this class this nested enum hides the global ActionBUTTON, so the fields above use
	/// this one.
	/// </summary>
	public enum ActionBUTTON
	{
		UP = 0 , DOWN = 1
	}

	void Start ()
	{
	
		GameObject empty = GameObject.Find ("SocketIO");
		socket = empty.GetComponent<SocketIOComponent> ();
		socket.On ("open", TestOpen);
		socket.On ("server", TestCallback);
		socket.On ("error", TestError);
		socket.On ("close", TestClose);
	}

	/// <summary>
	/// Buttons are 100 by 100: press buttons in the top row at x 100 and 200, their releases below
	/// them, and Exit at x 300. Each click starts a new coroutine by name, so rapid clicks queue
	/// several delayed messages.
	/// </summary>
	void OnGUI ()
	{
		if (GUI.Button (new Rect (100, 0, 100, 100), "acc")) {
			bt_act_Acc = ActionBUTTON.DOWN;
			StartCoroutine ("stc_Acc_Down");
		}
		if (GUI.Button (new Rect (200, 0, 100, 100), "break")) {
			bt_act_Break = ActionBUTTON.DOWN;
			StartCoroutine ("stc_Break_Down");
		}
		if (GUI.Button (new Rect (100, 100, 100, 100), "no_acc")) {
			bt_act_Acc = ActionBUTTON.UP;
			StartCoroutine ("stc_Acc_Up");
		}
		if (GUI.Button (new Rect (200, 100, 100, 100), "no_break")) {
			bt_act_Break = ActionBUTTON.UP;
			StartCoroutine ("stc_Break_Up");
		}
		if (GUI.Button (new Rect (300, 0, 100, 100), "Exit")) {
			//Exit
			Application.Quit ();
		}
	}

	IEnumerator stc_Acc_Up ()
	{
		// Each message goes out one second after its click, so a quick press and release arrive in
		// the order they were clicked.
		yield return new WaitForSeconds (1);
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("username", UserName);
		j.AddField ("action", "no_acc");
		socket.Emit ("exe", j);
		
		yield return null;
	}
	IEnumerator stc_Acc_Down ()
	{
		yield return new WaitForSeconds (1);
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("username", UserName);
		j.AddField ("action", "acc");
		socket.Emit ("exe", j);
		
		yield return null;
	}
	IEnumerator stc_Break_Up ()
	{
		yield return new WaitForSeconds (1);
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("username", UserName);
		j.AddField ("action", "no_break");
		socket.Emit ("exe", j);
		
		yield return null;
	}
	IEnumerator stc_Break_Down ()
	{
		yield return new WaitForSeconds (1);
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("username", UserName);
		j.AddField ("action", "break");
		socket.Emit ("exe", j);
		
		yield return null;
	}

	public void SendPack ()
	{
		StartCoroutine ("stc_SendPack");
	}

	/// <summary>
	/// Uses the same one-second delay as the button coroutines and reads action when the delay
	/// ends, not when SendPack was called.
	/// </summary>
	IEnumerator stc_SendPack ()
	{
		yield return new WaitForSeconds (1);
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("username", UserName);
		if (action == Action.ACC) {
			j.AddField ("action", "acc");
		} else if (action == Action.BREAK) {
			j.AddField ("action", "break");
		} else {
			j.AddField ("action", "none");
		}
		socket.Emit ("exe", j);
		yield return null;
	}

	void Update ()
	{
	}

	public void TestOpen (SocketIOEvent e)
	{	
		Debug.Log ("[SocketIO] Open received: " + e.name + " " + e.data);
		textForTest.text = "Open:" + e.name.ToString ();
	}
	

	/// <summary>
	/// Only a null payload returns early. The label shows the event name, username and action, and
	/// the log also prints the "this" field.
	/// </summary>
	public void TestCallback (SocketIOEvent e)
	{
		Debug.Log ("[SocketIO] callback received: " + e.name + " " + e.data);
		if (e.data == null) {
			return;
		}
		print (e.data.GetField ("username").str);
		print (e.data.GetField ("action").str);
		textForTest.text = "Received:" + e.name.ToString () + " User:" + e.data.GetField ("username").str + " Action:" + e.data.GetField ("action").str;
		Debug.Log ("#####################################################THIS: " + e.data.GetField ("this").str + "#####################################################");
	}

	public void TestError (SocketIOEvent e)
	{
		Debug.Log ("[SocketIO] Error received: " + e.name + " " + e.data);
		textForTest.text = "Error:" + e.name.ToString ();
	}

	public void TestClose (SocketIOEvent e)
	{
		Debug.Log ("[SocketIO] Close received: " + e.name + " " + e.data);
		textForTest.text = "Close Name:" + e.name.ToString ();
	}



}
