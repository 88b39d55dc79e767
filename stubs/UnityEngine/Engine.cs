// Stand-in for Unity's player loop: scenes, messages, the frame loop, coroutines, Invoke, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<Component> pending = new List<Component>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<InvokeCall> invokes = new List<InvokeCall>();
		static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<string> sceneOrder = new List<string>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static bool laying;
		static string nextScene;
		static float fixedTime;

		public static string SceneName { get; private set; }
		public static int SceneIndex { get; private set; }
		public static bool QuitRequested { get; set; }

		public static void RegisterScene(string name, Action layout)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = layout;
		}
		public static IEnumerable<string> Scenes { get { return sceneOrder; } }

		/// Marks a hierarchy as a prefab: an asset outside the scene that is never updated or found.
		public static GameObject Prefab(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.isPrefab = true;
				objects.Remove(t.gameObject);
			}
			return go;
		}

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(go => !go.destroyed).ToList(); }

		internal static void Add(GameObject go) { objects.Add(go); }

		internal static void Added(Component c)
		{
			if (laying) pending.Add(c);
			else if (c.gameObject.activeInHierarchy && !c.gameObject.isPrefab) Wake(c);
		}

		static void Wake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			Send(c, "Awake");
			if (!(c is Behaviour b) || b.enabled) Send(c, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.isPrefab || laying) return;
			foreach (Component c in go.GetComponentsInChildren<Component>(true))
			{
				if (c.gameObject != go && !c.gameObject.activeSelf) continue;
				if (nowActive)
				{
					if (!c.awoken) Wake(c);
					else if (!(c is Behaviour b) || b.enabled) Send(c, "OnEnable");
				}
				else if (c.awoken && (!(c is Behaviour b) || b.enabled)) Send(c, "OnDisable");
			}
		}

		// ---------- messages ----------
		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return methods[key] = m;
		}

		internal static object Call(Component c, string name, object value = null)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return null;
			return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
		}

		/// Sends a message by name; an exception in it is logged and the frame goes on, as in Unity.
		internal static void Send(Component c, string name, object value = null)
		{
			try { Call(c, name, value); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		static void Broadcast(string name, object value = null)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToList())
				{
					if (c.destroyed || !c.awoken || (c is Behaviour b && !b.enabled)) continue;
					if (name != "Start" && !c.started) continue;
					if (name == "Start") { if (c.started) continue; c.started = true; }
					Send(c, name, value);
				}
			}
		}

		// ---------- frame loop ----------
		public static void Step(float dt)
		{
			Input.BeginFrame();
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.unscaledTime += dt;
			float scaled = dt * Time.timeScale;
			Time.time += scaled;
			// Runs as many fixed steps as the elapsed time needs, with no cap, unlike Unity, which
			// limits a frame's catch-up by Time.maximumDeltaTime.
			while (Time.timeScale > 0 && fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("Start");
				Broadcast("FixedUpdate");
				PhysicsWorld.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = scaled;
			Broadcast("Start");
			Broadcast("Update");
			RunInvokes();
			RunCoroutines();
			Broadcast("LateUpdate");
			// OnGUI runs once per frame here, while Unity calls it at least twice per frame, once
			// for the layout event and again for each input or repaint event.
			Broadcast("OnGUI");
			GUI.EndFrame();
			Input.EndFrame();
			foreach (var d in doomed.Where(d => d.Value <= Time.time).ToList())
			{
				doomed.Remove(d);
				DestroyNow(d.Key);
			}
			if (nextScene != null)
			{
				string name = nextScene;
				nextScene = null;
				LoadScene(name);
			}
		}

		/// Steps frames of 1/60 s for the given game time, without waiting.
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds; t += 1f / 60) Step(1f / 60);
		}

		public static void Reset()
		{
			foreach (GameObject go in objects.ToList()) DestroyNow(go);
			objects.Clear(); pending.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear();
			scenes.Clear(); sceneOrder.Clear();
			nextScene = null; SceneName = null; fixedTime = 0;
			Time.time = Time.unscaledTime = 0; Time.timeScale = 1; Time.frameCount = 0;
			Input.Reset();
		}

		// ---------- scenes ----------
		internal static void RequestLoad(string name) { nextScene = name; }
		internal static void RequestLoad(int index) { nextScene = sceneOrder[index]; }

		public static void LoadScene(string name)
		{
			Action layout;
			if (!scenes.TryGetValue(name, out layout)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
			foreach (GameObject go in LiveObjects().Where(go => go.transform.parent == null && !go.kept)) DestroyNow(go);
			SceneName = name;
			SceneIndex = sceneOrder.IndexOf(name);
			laying = true;
			try { layout(); }
			finally { laying = false; }
			List<Component> woken = pending.Where(c => !c.gameObject.isPrefab && c.gameObject.activeInHierarchy).ToList();
			pending.Clear();
			foreach (Component c in woken) Wake(c);
			foreach (GameObject go in LiveObjects().Where(go => go.activeInHierarchy))
				foreach (Component c in go.components.Where(c => c.awoken).ToList())
					Send(c, "OnLevelWasLoaded", SceneIndex);
		}

		// ---------- destroy ----------
		internal static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null)) return;
			doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				var c = obj as Component;
				if (c == null) { obj.destroyed = true; return; }
				// Destroying a Transform destroys its whole GameObject in this stub, while Unity
				// refuses and logs an error saying the GameObject must be destroyed instead.
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				Kill(c);
				c.gameObject.components.Remove(c);
				return;
			}
			foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToList()) Kill(c);
			go.destroyed = true;
			if (go.transform.parentTrf != null) go.transform.parentTrf.children.Remove(go.transform);
			objects.Remove(go);
		}

		static void Kill(Component c)
		{
			if (c.awoken && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Send(c, "OnDisable");
			if (c.awoken) Send(c, "OnDestroy");
			c.destroyed = true;
		}

		// ---------- coroutines and Invoke ----------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			co.frame = Time.frameCount;
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done) continue;
				if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				if (co.frame == Time.frameCount || Waiting(co.wait)) continue;
				Advance(co);
			}
		}

		static bool Waiting(object wait)
		{
			if (wait is WaitForSeconds w) return Time.time < w.until;
			if (wait is Coroutine c) return !c.done;
			if (wait is CustomYieldInstruction y) return y.keepWaiting;
			return false;
		}

		static void Advance(Coroutine co)
		{
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); break; }
				if (!more) { co.stack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
				if (current is WaitForSeconds w) w.until = Time.time + w.seconds;
				co.wait = current;
				return;
			}
			co.done = true;
			coroutines.Remove(co);
		}

		class InvokeCall { public MonoBehaviour owner; public string method; public float due, repeat; }

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeCall { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Any(c => c.owner == owner && c.method == method);
		}

		static void RunInvokes()
		{
			foreach (InvokeCall call in invokes.ToList())
			{
				if (call.owner == null) { invokes.Remove(call); continue; }
				if (call.due > Time.time) continue;
				if (call.repeat < 0) invokes.Remove(call); else call.due += Math.Max(call.repeat, 0.0001f);
				if (call.owner.gameObject.activeInHierarchy) Send(call.owner, call.method);
			}
		}

		// ---------- Instantiate ----------
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, null, map);
			copy.isPrefab = false;
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (Component c in copy.GetComponentsInChildren<Component>(laying))
				if (laying) pending.Add(c); else Wake(c);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
			if (source.transform is RectTransform rt) go.AddComponent<RectTransform>().sizeDelta = rt.sizeDelta;
			Transform t = go.transform;
			t.localPosition = source.transform.localPosition; t.localRotation = source.transform.localRotation; t.localScale = source.transform.localScale;
			if (parent != null) { t.parentTrf = parent; parent.children.Add(t); }
			map[source] = go;
			map[source.transform] = t;
			foreach (Component c in source.components.Where(c => !(c is Transform)))
			{
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.gameObject = go;
				if (c is Behaviour b) ((Behaviour)nc).on = b.enabled;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, t, map);
			return go;
		}

		/// Copies what Unity would serialize: public and [SerializeField] fields of game scripts, every field of engine parts.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			bool engine = from.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engine && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)))) continue;
					if (!engine && !Serializable(f.FieldType)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map, engine));
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			// Any struct passes, unlike Unity, which serializes only structs marked [Serializable]
			// and its own value types; Lists of Lists, arrays of arrays and multidimensional
			// arrays also pass here, though Unity does not serialize them.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType || t.IsSerializable && !t.IsGenericType || t.Assembly == typeof(Engine).Assembly;
		}

		static object Remap(object value, Dictionary<object, object> map, bool deep)
		{
			// A null field of a serializable class stays null in the copy, while Unity's
			// Instantiate fills such a field with a new instance.
			if (value == null || value is string || value.GetType().IsValueType) return value;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			if (value is Object) return value;
			if (value is Delegate d)
				return d.Target != null && map.TryGetValue(d.Target, out mapped) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d;
			if (value is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, deep), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map, deep));
				return copy;
			}
			if (value.GetType().Assembly == typeof(Engine).Assembly || value.GetType().IsSerializable && !(value is IDictionary))
			{
				object copy = Activator.CreateInstance(value.GetType(), true);
				// Recording the copy keeps references shared within the clone, so two fields that
				// held one object end up holding one copy, whereas Unity gives each field its own
				// copy of a plain serializable class.
				map[value] = copy;
				// Every field of such a class is copied, private ones included, while Unity copies
				// only the public and [SerializeField] fields of a nested serializable class.
				for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, Remap(f.GetValue(value), map, deep));
				return copy;
			}
			return value;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds, until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}


	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal bool done;
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : CustomYieldInstruction
	{
		/// <summary>
		/// Done at once in this stub, unlike Unity, where isDone turns true only when the
		/// operation, such as a scene load, has finished.
		/// </summary>
		public bool isDone { get { return true; } }
		public override bool keepWaiting { get { return false; } }
	}
}
