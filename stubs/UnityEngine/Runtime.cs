// Stand-in for Unity's runtime services: Time, Input, Application, Screen, Debug, PlayerPrefs, Resources and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; internal set; }
	}

	public enum KeyCode
	{
		/// <summary>
		/// The members take the default numbers 0, 1, 2 and so on, not Unity's, where Space is 32
		/// and A is 97, so casts between KeyCode and int differ.
		/// </summary>
		None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, LeftArrow, RightArrow, LeftControl, LeftShift, Mouse0,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	/// Keys are pressed and released by the player's commands; a change shows from the next frame on.
	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static List<KeyValuePair<KeyCode, bool>> queued = new List<KeyValuePair<KeyCode, bool>>();
		static Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]> {
			{ "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } } };

		public static void Hold(KeyCode key) { queued.Add(new KeyValuePair<KeyCode, bool>(key, true)); }
		public static void Free(KeyCode key) { queued.Add(new KeyValuePair<KeyCode, bool>(key, false)); }
		/// Presses a key for one frame: down on the next frame, up on the one after.
		public static void Tap(KeyCode key) { Hold(key); queued.Add(new KeyValuePair<KeyCode, bool>(KeyCode.None, false)); Free(key); }
		public static KeyCode Parse(string name) { return name == "Fire1" ? KeyCode.LeftControl : (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

		internal static void BeginFrame()
		{
			while (queued.Count > 0)
			{
				var q = queued[0];
				queued.RemoveAt(0);
				if (q.Key == KeyCode.None) break;
				if (q.Value && held.Add(q.Key)) down.Add(q.Key);
				if (!q.Value && held.Remove(q.Key)) up.Add(q.Key);
			}
		}
		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() { held.Clear(); queued.Clear(); EndFrame(); }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetButtonDown(string name) { return Array.Exists(buttons[name], down.Contains); }
	}

	public enum RuntimePlatform { LinuxPlayer, Android, OSXWebPlayer, WindowsWebPlayer }
	public enum UserAuthorization { WebCam = 1, Microphone = 2 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string loadedLevelName { get { return Engine.SceneName; } }
		public static int loadedLevel { get { return Engine.SceneIndex; } }
		/// <summary>
		/// Always LinuxPlayer, whatever machine runs it; Unity reports the platform actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// The game's servers are on this machine, so the network counts as reachable.
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? Path.GetTempPath(), ".racing-game");

		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation(); }
		public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
		public static void Quit() { Console.WriteLine("[Quit]"); Engine.QuitRequested = true; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720; Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	/// Kept as one JSON file in Application.persistentDataPath.
	public static class PlayerPrefs
	{
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Read()
		{
			return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
		}
		static void Write(Dictionary<string, string> prefs)
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
		}
		/// <summary>
		/// Each change reads and rewrites the whole file at once; Unity keeps changes in memory and
		/// writes them on PlayerPrefs.Save or on quitting.
		/// </summary>
		static void Set(string key, string value) { var prefs = Read(); prefs[key] = value; Write(prefs); }

		public static bool HasKey(string key) { return Read().ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void DeleteKey(string key) { var prefs = Read(); prefs.Remove(key); Write(prefs); }
		public static void DeleteAll() { Write(new Dictionary<string, string>()); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	/// Loads text files under Resources/ beside the program, by path without extension.
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			// Only TextAsset loads here, and any other type gives null; Unity also loads other
			// asset types.
			if (typeof(T) != typeof(TextAsset) || !Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
