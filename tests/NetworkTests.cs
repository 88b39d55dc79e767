// The game's own Parse and socket controllers over the server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using NorriLix;
using Parse;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Build;
using Social = NorriLix.Social;

public class NetworkTests
{
	/// <summary>
	/// Uid: "N" formatting gives 32 hex digits with no dashes. Each call is new, so rows saved
	/// under one uid never mix with rows from other tests on the same server.
	/// </summary>
	static string Uid() { return Guid.NewGuid().ToString("N"); }

	/// <summary>
	/// Make: the shared server is touched before the engine is reset and Parse is set up. The new
	/// component is therefore the only object in a fresh engine.
	/// </summary>
	static T Make<T>() where T : MonoBehaviour
	{
		_ = TestServer.Shared;
		Engine.Reset();
		PB.Init();
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}

	/// Points Parse at another server for the action.
	static void Against(TestServer server, Action act)
	{
		// Shared is touched before PARSE_SERVER is read, so the value that gets restored is the
		// one in force once the shared server is running. The finally puts it back even when an
		// assertion inside act throws.
		_ = TestServer.Shared;
		string shared = Environment.GetEnvironmentVariable("PARSE_SERVER");
		Environment.SetEnvironmentVariable("PARSE_SERVER", server.Url + "/parse/");
		try { act(); }
		finally { Environment.SetEnvironmentVariable("PARSE_SERVER", shared); }
	}

	/// <summary>
	/// Turns the callback into a blocking call. ok stays null until CheckVersion answers, RunUntil
	/// steps the game until then, and the result is unwrapped.
	/// </summary>
	static bool CheckVersion(ClientParseController parse)
	{
		bool? ok = null;
		parse.CheckVersion(r => ok = r);
		TestGame.RunUntil(() => ok != null);
		return ok.Value;
	}

	[Fact]
	public void CheckVersionFailsOnlyWhenTheServerNeedsANewerApp()
	{
		ClientParseController parse = Make<ClientParseController>();
		Assert.True(CheckVersion(parse));
		// The second server demands one version above AppInfo.Version, e.g. 6 when the app is 5.
		// The same controller must then report false.
		using (var strict = new TestServer("MIN_VERSION=" + (AppInfo.Version + 1)))
			Against(strict, () => Assert.False(CheckVersion(parse)));
	}

	[Fact]
	public void HostSessionTakesMaxPlayerAndStartsAFreshQueue()
	{
		// Each GetSessionAndMaxPlayer call moves the session on by one. The check is therefore
		// made against the first result plus one, not a fixed value.
		using (var server = new TestServer("MAX_PLAYER=3"))
			Against(server, () => {
				HostParseController host = Make<HostParseController>();
				// The client is added directly rather than through Make, because Make would reset
				// the engine and drop the host.
				ClientParseController client = new GameObject("Client").AddComponent<ClientParseController>();
				int done = 0;
				host.GetSessionAndMaxPlayer(() => done++);
				TestGame.RunUntil(() => done == 1);
				int session = host.session;
				host.GetSessionAndMaxPlayer(() => done++);
				TestGame.RunUntil(() => done == 2);
				Assert.Equal((3, session + 1), (host.maxPlayer, host.session));

				var first = new List<bool>();
				// Each pass sets a new Social.UserID before queueing, so the two AddQueue calls
				// are two players. Only the first may see IsFirstInQueue, giving {true, false}.
				for (int i = 1; i <= 2; i++) {
					Social.UserID = Uid();
					client.AddQueue(ok => first.Add(ok && client.IsFirstInQueue));
					// Waiting for Count == i keeps the second AddQueue from starting before the
					// first reply, which fixes the queue order.
					TestGame.RunUntil(() => first.Count == i);
				}
				Assert.Equal(new[] { true, false }, first);
			});
	}

	[Fact]
	public void GetAdsFillsThreeTracksWithFourTextures()
	{
		HostParseController host = Make<HostParseController>();
		bool done = false;
		host.GetAds(() => done = true);
		TestGame.RunUntil(() => done);
		// The keys are sorted because dictionary enumeration order is not part of the check.
		Assert.Equal(new[] { 1, 2, 3 }, host.dicAdsTrack.Keys.OrderBy(k => k));
		Assert.All(host.dicAdsTrack.Values, ads => {
			Assert.Equal(4, ads.Count);
			Assert.All(ads, tex => Assert.Equal(64, tex.width));
		});
	}

	[Fact]
	public void SubmitKeepsOneRowWithTheHigherScore()
	{
		ParseSubmit submit = Make<ParseSubmit>();
		string uid = Uid();
		// Each tuple is (name, score, kept). 50 is stored, 30 leaves 50, and 80 replaces it. The
		// name changes every round, so the wait can tell that the newest submission has landed
		// even when the score does not move.
		foreach (var (name, score, kept) in new[] { ("a", 50, 50), ("b", 30, 50), ("c", 80, 80) }) {
			submit.SubmmitScore(new ClientData { uid = uid, userName = name }, score);
			ParseObject row = null;
			// SingleOrDefault throws if the uid ever has two rows, so every round also proves that
			// only one row is kept.
			TestGame.RunUntil(() => (row = ParseObject.GetQuery("Score").WhereEqualTo("uid", uid).FindAsync().Result.SingleOrDefault()) != null
				&& row.Get<string>("first_name") == name);
			Assert.Equal(kept, row.Get<int>("score"));
		}
	}

	/// The host's lobby and one car: only what HostLobbyController and MovementCarControl reach.
	static MovementCarControl HostLobby()
	{
		_ = TestServer.Shared;
		Engine.Reset();
		MovementCarControl car = null;
		// car is captured by the factory and set only when LoadScene runs it. It is non-null only
		// after the scene has loaded.
		Engine.RegisterScene("NetHost", () => {
			Obj("SocketIO").Add<SocketIOComponent>(s => s.url = TestServer.Shared.Url);
			GameObject host = Obj("Host");
			host.Add<HostController>();
			host.Add<HostParseController>();
			host.Add<HostCarController>();
			host.Add<ShowTextScript>(s => s.text = Label("Status", null));
			host.Add<LockerRoomCarData>(d => d.carSprList.Add(Blank("car01")));
			Text noteText = Label("NoteText", null);
			UI("Notes").Add<Notes>(n => { n.noteImage = Picture("Note", null); n.Bg = Picture("Bg", null); n.text = noteText; });
			LockerInfoScript locker = Obj("Locker").Add<LockerInfoScript>(l => {
				l.fbImage = Picture("Fb", null); l.carImage = Picture("CarImage", null); l.nameText = Label("Name", null);
			});
			Obj("Lockers").Add<LockerRoomController>(l => l.lockerInfoList.Add(locker));
			Obj("Lobby").Add<HostLobbyController>(l => { l.showText = Label("Count", null); l.videoPanelRectTrf = (RectTransform)UI("Video").transform; });
			// The gameplay controller is present in the scene but disabled.
			Obj("Game").Add<HostGamePlayController>(g => g.enabled = false);
			GameObject obj = Obj("car01");
			obj.Add<RCCCarControllerV2>();
			obj.Add<CarScript>(c => c.id = "car01");
			car = obj.Add<MovementCarControl>();
		});
		Engine.LoadScene("NetHost");
		return car;
	}

	/// <summary>
	/// pairs must have an even length: key, value, key, value.
	/// </summary>
	static JSONObject Fields(params string[] pairs)
	{
		var j = new JSONObject(JSONObject.Type.OBJECT);
		for (int i = 0; i < pairs.Length; i += 2) j.AddField(pairs[i], pairs[i + 1]);
		return j;
	}

	[Fact]
	public void PhoneJoinsTheLobbyAndDrivesItsCar()
	{
		MovementCarControl car = HostLobby();
		// adduser is sent only after the host reports IsOpen.
		TestGame.RunUntil(() => HostController.Instance.IsOpen);
		string uid = Uid();
		var phone = new Peer();
		phone.Socket.Emit("adduser", Fields("uid", uid, "username", "Nok", "picurl", TestServer.Shared.Url + "/parse/files/blank.png", "carid", "car01"));
		// ClientCount alone is not enough. The wait also covers the picture fetched from picurl,
		// so the locker name check runs after the join has been handled.
		TestGame.RunUntil(() => HostController.Instance.ClientCount == 1 && HostController.Instance.ClientDataList[0].picture != null);
		ClientData driver = HostController.Instance.ClientDataList[0];
		Assert.Equal((uid, "Nok", "car01"), (driver.uid, driver.userName, driver.carId));
		Assert.Equal("Nok", LockerRoomController.Instance.lockerInfoList[0].nameText.text);

		HostCarController.Instance.ConnectCar(driver, car);
		// The first action comes from an unknown uid and must be ignored, so brake stays UP. acc
		// and left come from the driver, and left is sent last, which is why the wait watches it.
		foreach (var (who, action) in new[] { (Uid(), "break"), (uid, "acc"), (uid, "left") })
			phone.Socket.Emit("clientaction", Fields("uid", who, "action", action));
		TestGame.RunUntil(() => car.bt_act_Left == ActionBUTTON.DOWN);
		// Half a second lets the car turn its button states into inputs: gas above 0.5, steering
		// below -0.5 for left.
		TestGame.Run(0.5f);
		RCCCarControllerV2 ctrl = car.GetComponent<RCCCarControllerV2>();
		Assert.Equal((ActionBUTTON.DOWN, ActionBUTTON.UP), (car.bt_act_Acc, car.bt_act_Break));
		Assert.True(ctrl.gasInput > 0.5f && ctrl.steerInput < -0.5f && car.GetComponent<CarScript>().isForward);
	}
}
