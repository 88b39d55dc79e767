// The phone's scenes: Init, Title, Lobby, Waiting, Mobile.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
	static void RegisterPhone()
	{
		Engine.RegisterScene("Init", Init);
	}

	static void Init()
	{
		GameObject manager = Obj("Manager");
		manager.Add<ClientController>();
		manager.Add<ClientParseController>();
		SocketObject(manager.transform);
		Obj("InitController").Add<InitController>();
	}
}
