// The start: plays Unity's part. Lays out the scenes, runs frames at 60 per second and acts on the commands
// read from standard input as a person at the screen would.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs one scene on the main thread while a reader thread queues command lines; commands and
/// frames take turns inside one loop.
/// </summary>
public static class Program
{
	/// <summary>
	/// Engine.Step always advances by this sixtieth of a second, however long a frame really takes.
	/// </summary>
	const float Frame = 1f / 60;

	public static int Main(string[] args)
	{
		// No argument or phone loads Init, and host loads HostInit. Any other argument is taken as
		// a scene name, such as Track2.
		string first = args.Length == 0 ? "phone" : args[0];
		first = first == "phone" ? "Init" : first == "host" ? "HostInit" : first;
		Scenes.RegisterAll();
		if (!Engine.Scenes.Contains(first))
		{
			Console.WriteLine("Unknown scene " + first + "; scenes: " + string.Join(", ", Engine.Scenes));
			// Exit code 2 for an unknown scene; a quit returns 0.
			return 2;
		}
		var commands = new BlockingCollection<string>();
		// Console.ReadLine blocks, so lines are read on their own thread and queued; IsBackground
		// lets the process end without that thread.
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) commands.Add(line); }) { IsBackground = true }.Start();

		Engine.LoadScene(first);
		var clock = Stopwatch.StartNew();
		double next = 0, waitUntil = 0;
		while (!Engine.QuitRequested)
		{
			string command;
			// Commands run only after a wait has passed. wait 2 sets waitUntil two seconds ahead,
			// and later commands stay queued while frames keep running.
			while (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryTake(out command))
			{
				float wait = Run(command.Trim());
				if (wait > 0) waitUntil = clock.Elapsed.TotalSeconds + wait;
				// quit returns at once, before another frame.
				if (Engine.QuitRequested) return 0;
			}
			Engine.Step(Frame);
			// next is when the following frame is due; after 60 frames it is 1 second. When the
			// clock is behind, there is no sleep and frames run back to back until they catch up.
			next += Frame;
			double ahead = next - clock.Elapsed.TotalSeconds;
			if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
		return 0;
	}

	/// Acts on one command; answers the seconds to wait before the next one.
	public static float Run(string command)
	{
		// At most three parts, and the third keeps its spaces, so type NAME some text sets the
		// whole text.
		string[] words = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return 0;
		string what = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "tap": Tap(what); break;
			case "down": Pointer(what, "OnPointerDown"); break;
			case "up": Pointer(what, "OnPointerUp"); break;
			case "drag": Drag(what, words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0); break;
			case "type": Type(what, words.Length > 2 ? words[2] : ""); break;
			case "key": Input.Tap(Input.Parse(what)); break;
			case "hold": Input.Hold(Input.Parse(what)); break;
			case "free": Input.Free(Input.Parse(what)); break;
			// wait does nothing itself; its number tells Main how long to hold back later
			// commands.
			case "wait": return float.Parse(what, CultureInfo.InvariantCulture);
			case "show": Console.Write(Show()); break;
			case "quit": Engine.QuitRequested = true; break;
			default: Console.WriteLine("Commands: tap down up BUTTON, drag NAME DX, type FIELD TEXT, key hold free KEY, wait SECONDS, show, quit"); break;
		}
		return 0;
	}

	/// The code's own convention: an object or a parent moved 5000 or more units away is off screen.
	public static bool OnScreen(Component c)
	{
		// An inactive object is off screen whatever its position.
		if (!c.gameObject.activeInHierarchy) return false;
		// Walks up to the root. With PopupPanel at y 10000, PopupOkButton beneath it is off screen
		// even at its own y of -100.
		for (Transform t = c.transform; t != null; t = t.parent)
			if (Mathf.Abs(t.localPosition.x) >= 5000 || Mathf.Abs(t.localPosition.y) >= 5000 || Mathf.Abs(t.localPosition.z) >= 5000) return false;
		return true;
	}

	static T Visible<T>(string name) where T : Component
	{
		var all = UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.name == name).ToList();
		// Prefers an on-screen match, and falls back so an off-screen one can be reported. Not
		// found and off screen both return null.
		T found = all.FirstOrDefault(OnScreen) ?? all.FirstOrDefault();
		if (found == null) Console.WriteLine("No " + typeof(T).Name + " named " + name + " here.");
		else if (!OnScreen(found)) { Console.WriteLine(name + " is off screen."); return null; }
		return found;
	}

	static void Tap(string name)
	{
		// A label shown by GUI takes the tap before any Button of that name.
		if (GUI.Shown.Contains("[" + name + "]")) { GUI.Tap(name); return; }
		Button button = Visible<Button>(name);
		if (button == null) return;
		if (!button.interactable) { Console.WriteLine(name + " is not interactable."); return; }
		button.onClick.Invoke();
	}

	static void Pointer(string name, string handler)
	{
		Transform target = Visible<Transform>(name);
		if (target == null) return;
		var data = new PointerEventData();
		// Every MonoBehaviour on the target that handles the event gets the same data, and only
		// the handler named by the command is called.
		foreach (var c in target.GetComponents<MonoBehaviour>())
		{
			if (c is IPointerDownHandler down && handler == "OnPointerDown") down.OnPointerDown(data);
			if (c is IPointerUpHandler up && handler == "OnPointerUp") up.OnPointerUp(data);
		}
	}

	static void Drag(string name, float dx)
	{
		Transform target = Visible<Transform>(name);
		if (target == null) return;
		var data = new PointerEventData { delta = new Vector2(dx, 0) };
		// Each component gets begin, drag and end in one go, with a single horizontal delta dx.
		foreach (var c in target.GetComponents<MonoBehaviour>())
		{
			(c as IBeginDragHandler)?.OnBeginDrag(data);
			(c as IDragHandler)?.OnDrag(data);
			(c as IEndDragHandler)?.OnEndDrag(data);
		}
	}

	static void Type(string name, string text)
	{
		InputField field = Visible<InputField>(name);
		if (field != null) field.text = text;
	}

	public static string Show()
	{
		var s = new System.Text.StringBuilder("scene " + Application.loadedLevelName + "\n");
		// Lists on-screen non-empty texts, images with a sprite and visible alpha, interactable
		// buttons, enabled GUIText, and then the GUI labels.
		foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => OnScreen(t) && !string.IsNullOrEmpty(t.text)))
			s.Append("  text   " + t.name + ": " + t.text.Replace("\n", " / ") + "\n");
		foreach (Image i in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => OnScreen(i) && i.sprite != null && i.color.a * i.canvasAlpha > 0))
			s.Append("  image  " + i.name + ": " + i.sprite.name + "\n");
		foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>().Where(b => OnScreen(b) && b.interactable))
			s.Append("  button " + b.name + "\n");
		foreach (GUIText t in UnityEngine.Object.FindObjectsOfType<GUIText>().Where(t => OnScreen(t) && t.enabled))
			s.Append("  text   " + t.name + ": " + t.text + "\n");
		foreach (string label in GUI.Shown)
			s.Append("  gui    " + label + "\n");
		return s.ToString();
	}
}
