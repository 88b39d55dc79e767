// Test helpers: the server stand-in on a free loopback port, the engine stepped frame by frame, and a socket peer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using SocketIO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class TestServer : IDisposable
{
	Process process;
	public string Url { get; private set; }

	static TestServer shared;
	/// One server for the whole run; the settings point the game at it before any HTTP client exists.
	public static TestServer Shared
	{
		get
		{
			if (shared != null) return shared;
			shared = new TestServer();
			Environment.SetEnvironmentVariable("PARSE_SERVER", shared.Url + "/parse/");
			Environment.SetEnvironmentVariable("GAME_SERVER", shared.Url);
			Environment.SetEnvironmentVariable("HTTP_PROXY", shared.Url);
			Environment.SetEnvironmentVariable("NO_PROXY", "127.0.0.1,localhost");
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "racing-game-tests-" + Environment.ProcessId);
			AppDomain.CurrentDomain.ProcessExit += (s, e) => shared.Dispose();
			return shared;
		}
	}

	public TestServer(params string[] settings)
	{
		string dir = typeof(TestServer).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepoRoot").Value;
		var info = new ProcessStartInfo("node", Path.Combine(dir, "stubs", "server", "server.js") + " 0") { RedirectStandardOutput = true };
		foreach (string s in settings) info.Environment[s.Split('=')[0]] = s.Split('=')[1];
		process = Process.Start(info);
		string line = process.StandardOutput.ReadLine();
		Url = line.Substring(line.IndexOf("http://"));
	}

	public void Dispose() { if (!process.HasExited) process.Kill(); }
}

public static class TestGame
{
	/// Starts afresh at a scene of the player's layouts, against the shared server.
	public static void Load(string scene)
	{
		_ = TestServer.Shared;
		Engine.Reset();
		Scenes.RegisterAll();
		Engine.LoadScene(scene);
	}

	/// Steps frames until the condition holds, giving the network real time; fails after the timeout.
	public static void RunUntil(Func<bool> condition, float seconds = 15)
	{
		var clock = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
			Engine.Step(1f / 60);
			Thread.Sleep(1);
		}
	}

	/// Steps the given game time without waiting.
	public static void Run(float seconds) { Engine.Run(seconds); }
}

/// A socket.io peer kept across scenes: plays the other side of the game's socket.
public sealed class Peer
{
	public SocketIOComponent Socket { get; private set; }
	public List<SocketIOEvent> Received = new List<SocketIOEvent>();

	public Peer(params string[] events)
	{
		var go = new GameObject("Peer");
		UnityEngine.Object.DontDestroyOnLoad(go);
		Socket = go.AddComponent<SocketIOComponent>();
		Socket.url = TestServer.Shared.Url;
		foreach (string e in events) Socket.On(e, Received.Add);
		Socket.Connect();
		bool open = false;
		Socket.On("connect", e => open = true);
		TestGame.RunUntil(() => open);
	}

	public SocketIOEvent Last(string name) { return Received.FindLast(e => e.name == name); }
}
