// The scene layouts: the objects, components and inspector values each Unity scene holds.
using UnityEngine;
using UnityEngine.UI;
using SocketIO;
using static Build;

public static partial class Scenes
{
	public static void RegisterAll()
	{
		Engine.RegisterScene("Init", Init);
		Engine.RegisterScene("HostInit", HostInit);
	}

	static GameObject SocketObject(Transform parent, bool autoConnect = false)
	{
		GameObject go = Obj("SocketIO", parent);
		go.Add<SocketIOComponent>(s => { s.url = GameServerUrl(); s.autoConnect = autoConnect; });
		return go;
	}

	static void Init()
	{
		GameObject manager = Obj("Manager");
		manager.Add<ClientController>();
		manager.Add<ClientParseController>();
		SocketObject(manager.transform);
		Obj("InitController").Add<InitController>();
	}

	static void HostInit()
	{
		GameObject manager = Obj("HostManager");
		manager.Add<HostController>();
		manager.Add<HostParseController>(p => p.TextureDummy = BlankTexture("TextureDummy"));
		SocketObject(manager.transform);
		Obj("HostInitController").Add<HostInitController>();
		GameObject canvas = UI("Canvas");
		Label("ShowText", canvas.transform).gameObject.Add<ShowTextScript>(s => s.text = s.GetComponent<Text>());
	}
}
