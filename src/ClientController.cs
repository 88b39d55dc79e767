/*
 * Keeps one Socket.IO connection for the client across scene loads and drives its lifecycle. On
 * connect it registers the player with "adduser", sending uid, name, picture URL and the car id
 * given earlier to SetCarId. It follows "changescene" orders from the server and returns to the
 * "Lobby" scene when the connection closes. isOpen stops a repeated connect event from registering
 * twice. isForceToLeave decides whether a close goes straight to the lobby or first shows a popup.
 * SetCarId should run before Connect so that the registration carries the car id.
 */
using UnityEngine;
using UnityEngine.UI;
using SocketIO;
using Parse;
using NorriLix;
// Send To All Script Controller IN Client Game
public class ClientController : Singleton<ClientController>
{
	public string uid { get { return NorriLix.Social.UserID; } }

	private string carId;

	private SocketIOComponent socket;
	public SocketIOComponent Socket {
		get { return socket; }
	}

	private bool isOpen = false;

	bool isFromLoadScene = false;
	bool isForceToLeave = false;

	void Start ()
	{
		DontDestroyOnLoad (gameObject);

		GameObject empty = GameObject.Find ("SocketIO");
		socket = empty.GetComponent<SocketIOComponent> ();
		socket.On ("connect", OpenCallback);
		socket.On ("error", ErrorCallback);
		socket.On ("disconnect", CloseCallback);
		socket.On ("connecting", ConnectingCallback);
		socket.On ("changescene", ChangeToSceneCallback);
		socket.On ("someoneleave", OnSomeoneLeave);
		socket.On ("clientforceleave", OnForceToLeave);

	}

	public void SetCarId (string _id)
	{
		carId = _id;
	}

	public void Connect ()
	{
		socket.Connect ();
	}

	void OpenCallback (SocketIOEvent e)
	{
		// A second connect event while the connection is open returns here, so "adduser" is sent
		// once per connection; CloseCallback resets the flag.
		if (isOpen) {
			return;
		}

		isOpen = true;
		Debug.Log ("[SocketIO] Open received.");
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("uid", uid);
		j.AddField ("username", NorriLix.Social.FirstName);
		j.AddField ("picurl", NorriLix.Social.pictureUrl);
		j.AddField ("carid", carId);
		socket.Emit ("adduser", j);

	}

	void ChangeToSceneCallback (SocketIOEvent e)
	{
		// An order to load the scene that is already loaded is ignored, so that scene is not
		// reloaded.
		if (Application.loadedLevelName == e.data.GetField ("scene").str) {
			return;
		}

		isFromLoadScene = true;

		Debug.Log ("[[ChangeToSceneCallback]]: " + e.data.GetField ("scene").str);

		Application.LoadLevel (e.data.GetField ("scene").str);
	}

	void ErrorCallback (SocketIOEvent e)
	{
		Debug.Log ("[SocketIO] Error received: " + e.name + " " + e.data);
	}

	void CloseCallback (SocketIOEvent e)
	{
		isOpen = false;
		Debug.Log ("[SocketIO] Close received: " + e.name + " " + e.data);

		Debug.Log ("isForceToLeave: " + isForceToLeave);

		// A forced leave goes straight to the lobby and clears the flag for the next session. Any
		// other close opens a popup and passes BackToLobby as its callback.
		if (isForceToLeave) {
			isForceToLeave = false;
			BackToLobby ();
		} else {
				Singleton<PopupController>.Instance.Open ("ออกจากระบบ กรุณาเล่นใหม่ภายหลัง", BackToLobby);
		}
	}

	void ConnectingCallback (SocketIOEvent e)
	{
		Debug.Log ("[SocketIO] Connecting received: " + e.name + " " + e.data);
	}
	void OnSomeoneLeave (SocketIOEvent e)
	{
		Debug.Log ("OnSomeoneLeave received: " + e.data.GetField ("uid").str);

		// Only the host's own uid leaving closes this client's socket, which then runs
		// CloseCallback.
		if (e.data.GetField ("uid").str == HostController.userName) {
			//--------Close
			socket.Close ();
		}

	}

	void OnForceToLeave(SocketIOEvent e) {
		ForceToLeave ();
	}

	/// <summary>
	/// The flag is set before Close so that CloseCallback takes the silent path to the lobby.
	/// </summary>
	public void ForceToLeave ()
	{
		isForceToLeave = true;
		socket.Close ();
	}

	private void BackToLobby ()
	{
		Application.LoadLevel ("Lobby");
	}

	void OnLevelWasLoaded (int level)
	{
		if (isFromLoadScene) {
			isFromLoadScene = false;
		}
	}

	public void SendRacing (string _sceneName)
	{
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		j.AddField ("scene", _sceneName);
		socket.Emit ("clientselectrace", j);
	}

	public void PlayNow ()
	{
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		socket.Emit ("clientsentplaynow", j);
	}
}
