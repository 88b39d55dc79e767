// Stand-in for the socket asset's SocketIOComponent and SocketIOEvent: a socket.io v4 client (SocketIOClient package, websocket) whose events are raised from its own Update on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook.MiniJSON;
using SocketIOClient;
using SocketIOClient.Common;
using UnityEngine;

namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name;
		public JSONObject data;

		public SocketIOEvent(string name, JSONObject data = null)
		{
			this.name = name;
			this.data = data;
		}
	}

	public class SocketIOComponent : MonoBehaviour
	{
		public string url;
		public bool autoConnect;

		readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
		readonly ConcurrentQueue<SocketIOEvent> received = new ConcurrentQueue<SocketIOEvent>();
		readonly object gate = new object();
		SocketIOClient.SocketIO client;
		bool open;
		Task sending = Task.CompletedTask;

		void Start()
		{
			if (autoConnect)
				Connect();
		}

		void Update()
		{
			while (received.TryDequeue(out SocketIOEvent e))
				if (handlers.TryGetValue(e.name, out var list))
					foreach (var handler in list.ToArray())
						handler(e);
		}

		void OnDestroy()
		{
			Close();
		}

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			if (!handlers.ContainsKey(ev))
				handlers[ev] = new List<Action<SocketIOEvent>>();
			handlers[ev].Add(callback);
		}

		public void Off(string ev, Action<SocketIOEvent> callback)
		{
			if (handlers.ContainsKey(ev))
				handlers[ev].Remove(callback);
		}

		// Connects to the http origin of url (ws://host:port/socket.io/?... or http://host:port); nothing while connecting or connected.
		public void Connect()
		{
			lock (gate) {
				if (client != null)
					return;
				var address = new Uri(url);
				string scheme = address.Scheme == "wss" || address.Scheme == "https" ? "https" : "http";
				var c = new SocketIOClient.SocketIO(new Uri(scheme + "://" + address.Authority),
					new SocketIOOptions { Transport = TransportProtocol.WebSocket, Reconnection = false });
				c.OnConnected += (s, a) => {
					if (!ForCurrent(c, () => { open = true; Enqueue("open", "connect"); }))
						Dispose(c);
				};
				c.OnDisconnected += (s, reason) => ForCurrent(c, Drop);
				c.OnError += (s, message) => ForCurrent(c, () => received.Enqueue(new SocketIOEvent("error", JSONObject.FromValue(message))));
				c.OnAny((name, context) => {
					var items = Json.Deserialize(context.RawText) as List<object>;
					var e = new SocketIOEvent(name, items != null && items.Count > 1 ? JSONObject.FromValue(items[1]) : null);
					ForCurrent(c, () => received.Enqueue(e));
					return Task.CompletedTask;
				});
				client = c;
				sending = Task.CompletedTask;
				c.ConnectAsync().ContinueWith(t => ForCurrent(c, () => {
					received.Enqueue(new SocketIOEvent("error", JSONObject.FromValue(t.Exception.GetBaseException().Message)));
					Drop();
				}), TaskContinuationOptions.OnlyOnFaulted);
			}
		}

		// Closes the connection; raises close and disconnect when it was open.
		public void Close()
		{
			lock (gate)
				if (client != null)
					Drop();
		}

		public void Emit(string ev)
		{
			Send(c => c.EmitAsync(ev));
		}

		public void Emit(string ev, JSONObject data)
		{
			object value = data.ToValue();
			Send(c => c.EmitAsync(ev, new[] { value }));
		}

		// Sends in call order; nothing is sent without an open connection.
		void Send(Func<SocketIOClient.SocketIO, Task> emit)
		{
			lock (gate) {
				var c = client;
				if (c != null && open)
					sending = sending.ContinueWith(_ => emit(c)).Unwrap();
			}
		}

		// Socket threads act only for the current connection (under the lock).
		bool ForCurrent(SocketIOClient.SocketIO c, Action act)
		{
			lock (gate) {
				if (c != client)
					return false;
				act();
				return true;
			}
		}

		void Drop()
		{
			var c = client;
			client = null;
			if (open)
				Enqueue("close", "disconnect");
			open = false;
			Dispose(c);
		}

		static void Dispose(SocketIOClient.SocketIO c)
		{
			c.DisconnectAsync().ContinueWith(_ => c.Dispose());
		}

		void Enqueue(params string[] names)
		{
			foreach (string name in names)
				received.Enqueue(new SocketIOEvent(name));
		}
	}
}
