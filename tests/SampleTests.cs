// The sample scenes: the socket test panels against the server, and the 2D sample's jobs.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SampleTests
{
	/// <summary>
	/// The writer is passed in so act can poll the log while it is still running.
	/// </summary>
	static string Logged(Action<StringWriter> act)
	{
		var log = new StringWriter();
		TextWriter saved = Console.Out;
		Console.SetOut(log);
		try { act(log); } finally { Console.SetOut(saved); }
		return log.ToString();
	}

	/// <summary>
	/// The text is escaped, so it is counted literally.
	/// </summary>
	static int Count(string log, string text) { return Regex.Matches(log, Regex.Escape(text)).Count; }

	[Fact]
	public void ControlCarButtonsSendExeAfterASecondAndShowTheAnswer()
	{
		TestGame.Load("SocketTest");
		var label = GameObject.Find("TextForTest").GetComponent<UnityEngine.UI.Text>();
		TestGame.RunUntil(() => label.text == "Open:open");
		// Each button's answer must come at least one second of game time after the tap.
		foreach (string button in new[] { "acc", "break", "no_acc", "no_break" })
		{
			Program.Run("tap " + button);
			float pressed = Time.time;
			TestGame.RunUntil(() => label.text == "Received:server User:Tester Action:" + button);
			Assert.True(Time.time - pressed >= 1);
		}
		// Exit writes [Quit] and sets QuitRequested. The flag is cleared so later tests do not see
		// it.
		Assert.Contains("[Quit]", Logged(w => { Program.Run("tap Exit"); Engine.Step(0.02f); }));
		Assert.True(Engine.QuitRequested);
		Engine.QuitRequested = false;
	}

	[Fact]
	public void SocketPanelSendsItsTimedSequenceAndLogsTheAnswers()
	{
		int accx = 0;
		string log = Logged(w =>
		{
			TestGame.Load("SocketTest");
			// A second socket counts the accx events.
			var peer = new GameObject("Peer").AddComponent<SocketIO.SocketIOComponent>();
			peer.url = TestServer.Shared.Url;
			bool open = false;
			peer.On("connect", e => open = true);
			peer.On("accx", e => accx++);
			peer.Connect();
			// The sequence runs on game time: hold it at 0 until both sockets are open.
			for (int i = 0; i < 3000 && !(open && w.ToString().Contains("Open received")); i++) { Engine.Step(0); System.Threading.Thread.Sleep(5); }
			TestGame.RunUntil(() => Count(w.ToString(), "Boop received: boop") == 3);
			Assert.True(Time.time > 6);
			TestGame.Run(0.5f);
		});
		// One acc and three boop answers carry the "this" payload, four THIS lines end in #, and
		// the peer sees one accx.
		Assert.Equal((1, 3), (Count(log, "Boop received: acc {\"this\""), Count(log, "Boop received: boop {\"this\"")));
		Assert.Equal(4, Regex.Matches(log, "THIS: [^#]+#").Count);
		Assert.Equal(1, accx);
	}

	static Rocket[] Rockets() { return UnityEngine.Object.FindObjectsOfType<Rocket>(); }

	[Fact]
	public void GunShootsRocketsTheWayTheHeroFacesThatExplodeTheBombCrate()
	{
		TestGame.Load("Sample2D");
		// One rocket is fired facing right, then the hero turns left and fires again, giving
		// speeds of +20 and -20. Both are gone after 2 s. A later shot sets off the crate, logging
		// the bomb sound and removing it.
		Program.Run("key Fire1");
		TestGame.Run(0.1f);
		Program.Run("hold LeftArrow");
		TestGame.Run(0.1f);
		Program.Run("free LeftArrow");
		Program.Run("key Fire1");
		TestGame.Run(0.1f);
		Assert.Equal(new[] { 20f, -20f }, Rockets().Select(r => r.GetComponent<Rigidbody2D>().velocity.x).OrderByDescending(v => v));
		TestGame.Run(2);
		Assert.Empty(Rockets());
		TestGame.Run(1);
		Assert.Contains("play bomb", Logged(w => { Program.Run("key Fire1"); TestGame.Run(0.4f); }));
		Assert.True(GameObject.Find("crate") == null);
	}

	[Fact]
	public void RocketsKillSpawnedEnemiesForScoreAndTheHeroTaunts()
	{
		TestGame.Load("Sample2D");
		// After 3.1 s one enemy has spawned. Up to three shots are fired until the score moves.
		TestGame.Run(3.1f);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Enemy>());
		Score score = UnityEngine.Object.FindObjectOfType<Score>();
		string log = Logged(w =>
		{
			for (int i = 0; i < 3 && score.score == 0; i++) { Program.Run("key Fire1"); TestGame.Run(0.4f); }
			Assert.NotNull(GameObject.Find("explosion(Clone)"));
			TestGame.Run(1.1f);
		});
		// The kill is worth 100, shown in both score texts, and the hero taunts once.
		Assert.Equal((100, "Score: 100", "Score: 100"), (score.score, score.GetComponent<GUIText>().text, GameObject.Find("ScoreShadow").GetComponent<GUIText>().text));
		Assert.Equal(1, Count(log, "play taunt"));
	}

	[Fact]
	public void BombCrateLandsOnTheGroundAndTheHeroPicksItUp()
	{
		TestGame.Load("Sample2D");
		// After 3.2 s the crate is free of any parent and has a Rigidbody2D.
		TestGame.Run(3.2f);
		GameObject crate = GameObject.Find("crate");
		Assert.Null(crate.transform.parent);
		Assert.NotNull(crate.GetComponent<Rigidbody2D>());
		// Walking left reaches it. bombCount becomes 1 and the crate is removed.
		Program.Run("hold LeftArrow");
		LayBombs hero = UnityEngine.Object.FindObjectOfType<LayBombs>();
		TestGame.RunUntil(() => hero.bombCount == 1, 5);
		TestGame.Run(0.1f);
		Assert.True(crate == null);
	}

	[Fact]
	public void HeroInTheWaterSplashesHidesHealthStopsCameraAndReloads()
	{
		TestGame.Load("Sample2D");
		GameObject hero = GameObject.FindGameObjectWithTag("Player"), health = GameObject.FindGameObjectWithTag("HealthBar");
		Program.Run("hold LeftArrow");
		TestGame.Run(1);
		// The health bar sits one unit above the hero.
		Assert.Equal(hero.transform.position + Vector3.up, health.transform.position);
		// Walking left into the water removes the hero, hides the health bar, stops the camera
		// follow and leaves a splash.
		TestGame.RunUntil(() => hero == null, 5);
		Assert.Equal((false, false), (health.activeSelf, GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>().enabled));
		Assert.NotNull(GameObject.Find("splash(Clone)"));
		// The old bar still exists at 1.9 s. By 2.1 s the scene has reloaded with a new bar and a
		// new hero.
		TestGame.Run(1.9f);
		Assert.True(health != null);
		TestGame.Run(0.2f);
		Assert.True(health == null && GameObject.FindGameObjectWithTag("HealthBar").activeSelf && GameObject.FindGameObjectWithTag("Player") != null);
	}

	[Fact]
	public void PKeyPausesAndResumes()
	{
		TestGame.Load("Sample2D");
		Transform hero = GameObject.FindGameObjectWithTag("Player").transform;
		// P sets timeScale to 0, so holding right does not move the hero.
		Program.Run("key P");
		TestGame.Run(0.1f);
		Program.Run("hold RightArrow");
		TestGame.Run(0.5f);
		Assert.Equal((0f, 0f), (Time.timeScale, hero.position.x));
		// A second P sets timeScale back to 1, and the hero moves past x = 2.
		Program.Run("key P");
		TestGame.Run(0.5f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(hero.position.x > 2);
	}
}
