/*
 * Runs the host side of the session. It holds the socket, registers as the "Host" user on connect
 * and keeps the roster of joined clients. It sends the messages that move clients between lobby,
 * race selection and gameplay. Clients are stored twice, in a dictionary for lookup by uid and a
 * list that keeps join order; AddClient, RemoveClient and ClearClientData change both together.
 * The object survives scene loads, so the roster and connection last through the race. GetPicture
 * downloads a profile image in a coroutine and passes the texture to a callback.
 */
using UnityEngine;
using System.Collections;
using SocketIO;
using System.Collections.Generic;

public class HostController : Singleton<HostController>
{
	SocketIOComponent socket;

	bool isOpen = false;

	
	private static readonly string disconnectText = "ขณะนี้มีปัญหาการเชื่อมต่อ กรุณารอสักครู่";

	/// <summary>
	/// The host registers with this uid, and ClientController and HostCarController compare
	/// incoming uids with it to recognise the host.
	/// </summary>
	public static readonly string userName = "Host";

	public SocketIOComponent Socket {
		get { return socket; }
	}

	Dictionary<string, ClientData> uidToClientDataDic = new Dictionary<string, ClientData> ();
	List<ClientData> clientDataList = new List<ClientData> ();

	public List<ClientData> ClientDataList {
		get { return clientDataList; }
	}

	public int ClientCount {
		get { return clientDataList.Count; }
	}

	public bool IsOpen { get { return isOpen; } }

	/// <summary>
	/// Uses exact equality; for example, with maxPlayer 4 the result is true only at exactly 4
	/// clients.
	/// </summary>
	public bool IsMaxPlayer ()
	{
		Debug.Log ("Client: " + clientDataList.Count + " MaxPlayer: " + HostParseController.Instance.maxPlayer);
		return clientDataList.Count == HostParseController.Instance.maxPlayer;
	}

	void Awake ()
	{
		DontDestroyOnLoad (gameObject);
	}

	void Start ()
	{
		GameObject empty = GameObject.Find ("SocketIO");
		socket = empty.GetComponent<SocketIOComponent> ();
		socket.On ("connect", OpenCallback);
		socket.On ("error", ErrorCallback);
		socket.On ("disconnect", CloseCallback);
		socket.On ("someoneleave", OnSomeoneLeave);
	}

	public void Connect ()
	{
		Debug.Log ("Connect");
		socket.Connect ();
	}

	/// <summary>
	/// A repeated connect while open is ignored. Otherwise the status text is cleared and the host
	/// registers with its uid and the app URL; isOpen is set only after the emit.
	/// </summary>
	void OpenCallback (SocketIOEvent e)
	{
		Debug.Log ("OpenCallback");
		if (isOpen) {
			return;
		}
		Singleton<ShowTextScript>.Instance.ShowText(string.Empty);
		Debug.Log ("[SocketIO] Open received: " + e.name + " " + e.data);
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("uid", userName);
		j.AddField("url", AppInfo.parseappUrl);
		socket.Emit ("adduser", j);
		isOpen = true;
	}

	void ErrorCallback (SocketIOEvent e)
	{
		Debug.Log ("[SocketIO] Error received: " + e.name + " " + e.data);
		Debug.Log ("data: " + e.data.str);
	}

	/// <summary>
	/// Clearing isOpen lets the next connect event register the host again.
	/// </summary>
	void CloseCallback (SocketIOEvent e)
	{
		Singleton<ShowTextScript>.Instance.ShowText(disconnectText);
		Debug.Log ("[SocketIO] Close received: " + e.name + " " + e.data);
		isOpen = false;
	}

	void OnSomeoneLeave (SocketIOEvent e)
	{
		Debug.Log ("OnSomeoneLeave received: " + e.name + " id: " + e.data);

		RemoveClient (e.data.GetField ("uid").str);
	}

	/// <summary>
	/// A duplicate uid is ignored, so the dictionary and the list never hold two entries for one
	/// uid.
	/// </summary>
	public void AddClient (ClientData _data)
	{
		if ( !uidToClientDataDic.ContainsKey(_data.uid) ) {
			uidToClientDataDic.Add (_data.uid, _data);
			clientDataList.Add (_data);
		}
	}

	/// <summary>
	/// An unknown uid leaves both collections unchanged.
	/// </summary>
	public void RemoveClient (string _uid)
	{
		if (uidToClientDataDic.ContainsKey (_uid)) {
			ClientData cd = uidToClientDataDic [_uid];
			uidToClientDataDic.Remove (_uid);
			clientDataList.Remove (cd);
		}
	}

	public void ClearClientData ()
	{
		uidToClientDataDic.Clear ();
		clientDataList.Clear ();
	}

	public void BroadCastChangeScene (string levelName)
	{
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("scene", levelName);
		socket.Emit ("broadcastchangescene", j);

	}

	/// <summary>
	/// The earliest-joined client still present is told to show race selection. At least one client
	/// is required, since indexing an empty list throws ArgumentOutOfRangeException.
	/// </summary>
	public void BroadCastShowSelectRace ()
	{
		Debug.Log ("BroadCastShowSelectRace: " + clientDataList [0].uid);
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("uid", clientDataList [0].uid);
		socket.Emit ("hostshowselectrace", j);

	}

	public void SetReadyStatus ()
	{
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("status", "open");
		socket.Emit ("hostsetstatus", j);

	}

	public void SetGamePlayStatus ()
	{
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("status", "gameplay");
		socket.Emit ("hostsetstatus", j);
	}

	/// <summary>
	/// The local roster is emptied before the broadcast, which carries the host's uid.
	/// </summary>
	public void ForceClientLeave ()
	{
		Debug.Log ("ForceClientLeave");
		ClearClientData ();
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("uid", userName);
		socket.Emit ("hostforceclientleave", j);
	}

	public void SendGameOver() {
		JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
		socket.Emit("broadcastgameover", j);
	}

	/// <summary>
	/// Builds one object keyed by each driver's uid, with the score as text, for example
	/// {"u1":"1500","u2":"900"}; each client reads only its own entry.
	/// </summary>
	public void SendShowScore(List<CarScript> carList) {
		JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
		foreach (CarScript script in carList) {
			j.AddField(script.driverData.uid, script.score.currentScore.ToString());
			Debug.Log(script.name + "/:/" +script.score.currentScore);
		}
		socket.Emit("broadcastscore", j);
	}

	public bool IsHasThisId (string _id)
	{
		return uidToClientDataDic.ContainsKey (_id);
	}

	public delegate void GetTextureCallback (Texture2D _texture);

	public void GetPicture (string _url, GetTextureCallback callback)
	{
		StartCoroutine (CoroutineGetPicture (_url, callback));
	}

	IEnumerator CoroutineGetPicture (string _url, GetTextureCallback callback)
	{
		WWW www = new WWW (_url);
		yield return www;

		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("url: " + _url);
			Debug.Log ("Error: " + www.error);
		}

		callback (www.texture);
	}
}

/// <summary>
/// Holds one joined player's details; picture starts unset and is filled through SetTexture.
/// </summary>
public class ClientData
{
	public string uid;
	public string userName;
	public string picUrl;
	public Texture2D picture;
	public string carId;

	public void SetTexture (Texture2D _tex)
	{
		picture = _tex;
	}
}
