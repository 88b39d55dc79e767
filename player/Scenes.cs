// The scene layouts: the objects, components and inspector values each Unity scene holds.
using UnityEngine;
using SocketIO;
using static Build;

public static partial class Scenes
{
	public static void RegisterAll()
	{
		RegisterPhone();
		RegisterHost();
		RegisterSamples();
	}

	static GameObject SocketObject(Transform parent, bool autoConnect = false)
	{
		GameObject go = Obj("SocketIO", parent);
		go.Add<SocketIOComponent>(s => { s.url = GameServerUrl(); s.autoConnect = autoConnect; });
		return go;
	}
}
