// The host's scenes: HostInit, HostLockerRoom, Track1, Track2, Track3.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
	static void RegisterHost()
	{
		Engine.RegisterScene("HostInit", HostInit);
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
