/*
 * Routes driving actions from clients to the cars they control on the host. ConnectCar maps each
 * uid to its MovementCarControl. Each "hostaction" message looks up its uid and passes the action
 * word to that car's SetAction. Unknown uids and messages from the host's own uid are dropped.
 * With no "SocketIO" object, Start returns early and no messages are handled.
 */
using UnityEngine;
using SocketIO;
using System.Collections.Generic;

public class HostCarController : Singleton<HostCarController>
{
	SocketIOComponent socket;

	Dictionary<string, MovementCarControl> uidToMovementCarScriptDic = new Dictionary<string,MovementCarControl>();

	void Start ()
	{
		GameObject empty = GameObject.Find ("SocketIO");
		if (empty == null) {
			Debug.LogWarning ("Play Local Only");
			return;
		}
		socket = empty.GetComponent<SocketIOComponent> ();
		socket.On ("hostaction", TestCallback);
		socket.On ("someoneleave", OnSomeoneLeave);
	}

	void Update ()
	{
	}

	public void ConnectCar (ClientData _data, MovementCarControl _carCtrl)
	{
		// The first car registered for a uid is kept, and later calls for the same uid are
		// ignored.
		if ( !uidToMovementCarScriptDic.ContainsKey(_data.uid) ) {
			uidToMovementCarScriptDic.Add(_data.uid, _carCtrl);
		}
	}

	public void TestCallback (SocketIOEvent e)
	{
		if (e == null) {
			return;
		}
		Debug.Log ("[SocketIO] callback");
		string uid = e.data.GetField ("uid").str;
		string action = e.data.GetField ("action").str;
		print (uid);
		print (action);
		print ("HasKey: " + uidToMovementCarScriptDic.ContainsKey (uid));

		if (uid != HostController.userName) {
			if(uidToMovementCarScriptDic.ContainsKey(uid))
				uidToMovementCarScriptDic [uid].SetAction (action);
		}	
	}

	public void OnSomeoneLeave (SocketIOEvent e)
	{
		string _uid = e.data.GetField("uid").str;

		Debug.Log("OnSomeoneLeave received: " + _uid);
		Singleton<HostGamePlayController>.Instance.FindUIDCar(_uid);
	}

	/// <summary>
	/// The null check covers the local-only case where Start found no socket and registered
	/// nothing.
	/// </summary>
	void OnDestroy()
	{
		if(socket) {
			socket.Off ("hostaction", TestCallback);
			socket.Off ("someoneleave", OnSomeoneLeave);
		}
	}

	/// <summary>
	/// The client whose uid matches shows the item on its skill button.
	/// </summary>
	public void SendItemId(string _uid, string _itemId) {
		JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
		j.AddField("uid", _uid);
		j.AddField("itemid", _itemId);
		socket.Emit("hostsenditemid", j);
	}


}
