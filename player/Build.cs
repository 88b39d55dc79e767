// Scene-layout helpers: what the Unity editor's scene files would hold, made in code.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Build
{
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// A UI object: it has a RectTransform.
	public static GameObject UI(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = Obj(name, parent, x, y);
		go.AddComponent<RectTransform>();
		return go;
	}

	public static T Add<T>(this GameObject go, Action<T> init = null) where T : Component
	{
		T c = go.AddComponent<T>();
		if (init != null) init(c);
		return c;
	}

	public static Text Label(string name, Transform parent, string text = "", float x = 0, float y = 0)
	{
		return UI(name, parent, x, y).Add<Text>(t => t.text = text);
	}

	public static Image Picture(string name, Transform parent, Sprite sprite = null, float x = 0, float y = 0)
	{
		return UI(name, parent, x, y).Add<Image>(i => i.sprite = sprite);
	}

	public static Button Btn(string name, Transform parent, UnityAction onClick, float x = 0, float y = 0)
	{
		GameObject go = UI(name, parent, x, y);
		go.Add<Image>(i => i.sprite = Blank(name));
		return go.Add<Button>(b => { if (onClick != null) b.onClick.AddListener(onClick); });
	}

	/// Missing art: a blank placeholder with the name the code expects.
	public static Sprite Blank(string name, int width = 64, int height = 64)
	{
		var tex = new Texture2D(width, height) { name = name };
		Sprite sprite = Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	public static Texture2D BlankTexture(string name) { return Blank(name).texture; }

	public static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	/// The game server's address: the setting GAME_SERVER, else the one the game reads itself.
	public static string GameServerUrl()
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER");
		if (!string.IsNullOrEmpty(url)) return url;
		AppInfo.ReadData();
		return AppInfo.serverUrl;
	}
}
