/*
 * Connects to the scene object named "SocketIO", registers logging handlers for the connection
 * events and for the "boop" and "acc" messages, then runs a timed coroutine that sends "exe" and
 * "beep" messages to the server. Incoming events are only written to the Unity log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SocketIO;

public class TestSocketIO : MonoBehaviour
{

	private SocketIOComponent socket;

	// Use this for initialization
	public void Start () 
	{
		GameObject go = GameObject.Find("SocketIO");
        socket = go.GetComponent<SocketIOComponent>();

		socket.On("open", TestOpen);
		socket.On("boop", TestBoop);
		socket.On("error", TestError);
		socket.On("close", TestClose);
		socket.On("acc", TestExe);

		// Started by name, so this string must match the coroutine method's name exactly.
		StartCoroutine("BeepBoop");
	}

	/// <summary>
	/// Timeline from Start: at 1 s "exe" with "acc", at 4 s "beep", at 6 s "exe" with "accx", and
	/// one frame later two "beep" messages.
	/// </summary>
	private IEnumerator BeepBoop()
	{
		yield return new WaitForSeconds (1);

		JSONObject j = new JSONObject(JSONObject.Type.STRING);
		j.Add("acc");
		socket.Emit("exe",j);

		yield return new WaitForSeconds (3);
		socket.Emit("beep");

		JSONObject j2 = new JSONObject(JSONObject.Type.STRING);
		j2.Add("accx");
		yield return new WaitForSeconds (2);
		socket.Emit("exe",j2);
		// Waits a single frame before the next emits.
		yield return null;
		socket.Emit("beep");

		socket.Emit("beep");
	}

	public void TestExe(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Boop received: " + e.name + " " + e.data);

		// An event without a payload gets only the first log line.
		if(e.data == null) { return; }

		Debug.Log("#####################################################" +
			"THIS: " + e.data.GetField("this").str +
			"#####################################################");
	}

	public void TestOpen(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
	}

	public void TestBoop(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Boop received: " + e.name + " " + e.data);

		if(e.data == null) { return; }

		Debug.Log("#####################################################" +
			"THIS: " + e.data.GetField("this").str +
			"#####################################################");
	}

	public void TestError(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
	}

	public void TestClose(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
	}

}
