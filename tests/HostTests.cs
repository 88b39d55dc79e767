// The host's scenes as the player lays them out, socket peers playing the phones.
using System;
using System.Globalization;
using System.Linq;
using Parse;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test drives scenes through TestGame, which runs either for a span of game seconds or until
/// a condition holds. Peer objects act as phones on the socket, and Last and Received give what the
/// host sent them.
/// </summary>
public class HostTests
{
	const string Pic = "http://graph.facebook.com/100001234567890/picture?type=large";
	/// <summary>
	/// Each call gives a fresh 32-hex-digit id (Guid "N" format), so no two players in a test share
	/// a uid.
	/// </summary>
	static string Uid() { return Guid.NewGuid().ToString("N"); }
	/// <summary>
	/// The display name is "N" plus the uid's first five characters; a uid starting "3f2a9c" gives
	/// "N3f2a9". Tests use it to find a player's name on screen.
	/// </summary>
	static string Name(string uid) { return "N" + uid.Substring(0, 5); }

	/// <summary>
	/// Builds a JSON object from alternating keys and values, so J("uid", a, "action", "acc") has
	/// two fields and J() is empty. An odd count makes kv[i + 1] throw.
	/// </summary>
	static JSONObject J(params string[] kv)
	{
		var j = new JSONObject(JSONObject.Type.OBJECT);
		for (int i = 0; i < kv.Length; i += 2) j.AddField(kv[i], kv[i + 1]);
		return j;
	}

	/// <summary>
	/// Matches on the GameObject's name. First throws when no live component matches, which fails
	/// the test at once.
	/// </summary>
	static T Find<T>(string name) where T : Component { return Object.FindObjectsOfType<T>().First(c => c.name == name); }
	/// <summary>
	/// Gives the sprite name only when the shown alpha (color alpha times the faded canvas alpha)
	/// is above zero and Program.OnScreen accepts the image. Otherwise it gives null, so a faded or
	/// off-screen note reads as null.
	/// </summary>
	static string Shown(string name) { Image i = Find<Image>(name); return i.color.a * i.canvasAlpha > 0 && Program.OnScreen(i) ? i.sprite.name : null; }
	static CarScript CarOf(string uid) { return Object.FindObjectsOfType<CarScript>().First(c => c.driverData.uid == uid); }
	/// <summary>
	/// Sends the same clientaction event a phone's controls send, with the uid and an action such
	/// as "acc" or "skill".
	/// </summary>
	static void Act(Peer p, string uid, string action) { p.Socket.Emit("clientaction", J("uid", uid, "action", action)); }

	static void Lobby()
	{
		// The later tests that need phones start from this point: HostInit loads the locker room
		// and the host opens for joining.
		TestGame.Load("HostInit");
		TestGame.RunUntil(() => Application.loadedLevelName == "HostLockerRoom" && HostController.Instance.IsOpen);
	}

	/// <summary>
	/// The peer listens for the six host-to-phone events the tests read. It joins with adduser,
	/// carrying uid, name, the picture URL and a car id.
	/// </summary>
	static Peer Phone(string uid, string car = "car02")
	{
		var p = new Peer("clientshowselectrace", "changescene", "clientscore", "clientgameover", "clientforceleave", "clientrecieveitemid");
		p.Socket.Emit("adduser", J("uid", uid, "username", Name(uid), "picurl", Pic, "carid", car));
		return p;
	}

	/// The lobby with these phones, Space, the countdown, and the race started.
	static Peer[] Race(params string[] uids)
	{
		Lobby();
		Peer[] phones = uids.Select(u => Phone(u, "car03")).ToArray();
		// Space is pressed only once every joined phone's picture has loaded.
		TestGame.RunUntil(() => HostController.Instance.ClientDataList.Count(c => c.picture != null) == uids.Length);
		Input.Tap(KeyCode.Space);
		// The 10.2 seconds cover the locker-room countdown. With no race chosen by a phone, the
		// host loads Track1.
		TestGame.Run(10.2f);
		Assert.Equal("Track1", Application.loadedLevelName);
		// A further 4.2 seconds let the race start, so callers can expect timeStarted and
		// controllable cars.
		TestGame.Run(4.2f);
		return phones;
	}

	[Fact]
	public void HostStartLoadsFourAdsPerTrackThenTheLockerRoom()
	{
		TestGame.Load("HostInit");
		TestGame.RunUntil(() => Application.loadedLevelName == "HostLockerRoom");
		// Each of the three tracks must end up with exactly four non-null ad textures.
		Assert.All(new[] { 1, 2, 3 }, n => Assert.Equal(4, HostParseController.Instance.dicAdsTrack[n].Count(t => t != null)));
		Assert.NotNull(GameObject.Find("SocketIO"));

		// A newest ad row with no image, then a backend that is gone: the empty slots get the placeholder.
		string shared = Environment.GetEnvironmentVariable("PARSE_SERVER");
		using (var own = new TestServer())
		{
			// PARSE_SERVER points at a private server for this part. The finally block restores
			// the shared value, so later tests do not reach a disposed server.
			Environment.SetEnvironmentVariable("PARSE_SERVER", own.Url + "/parse/");
			try
			{
				var row = new ParseObject("TrackTwoAds");
				row["title"] = "no image";
				row.SaveAsync().Wait();
				TestGame.Load("HostInit");
				TestGame.RunUntil(() => Application.loadedLevelName == "HostLockerRoom");
				HostParseController ads = HostParseController.Instance;
				// Only the fourth slot of track 2 falls back to TextureDummy; the first three
				// still hold loaded images.
				Assert.Equal(new[] { false, false, false, true }, ads.dicAdsTrack[2].Select(t => t == ads.TextureDummy));
				own.Dispose();
				TestGame.Load("HostInit");
				TestGame.RunUntil(() => Application.loadedLevelName == "HostLockerRoom");
				ads = HostParseController.Instance;
				// With the backend gone, every slot of every track is the same dummy texture.
				Assert.All(new[] { 1, 2, 3 }, n => Assert.All(ads.dicAdsTrack[n], t => Assert.Same(ads.TextureDummy, t)));
			}
			finally { Environment.SetEnvironmentVariable("PARSE_SERVER", shared); }
		}
	}

	[Fact]
	public void LockerRoomSeatsPhonesCountsDownAndLoadsTheChosenTrack()
	{
		Lobby();
		TestGame.RunUntil(() => Shown("NoteImage") == "waitingForPlayer");
		// These values come from the backend: a limit of two players and a positive session
		// number.
		Assert.Equal(2, HostParseController.Instance.maxPlayer);
		Assert.True(HostParseController.Instance.session > 0);
		string a = Uid(), b = Uid();
		Peer pa = Phone(a, "car03");
		LockerInfoScript locker = Find<LockerInfoScript>("Locker1");
		// Locker1 shows the first phone once its picture has faded in.
		TestGame.RunUntil(() => locker.fbImage.color.a > 0);
		Assert.Equal((Name(a), "car03", 1f), (locker.nameText.text, locker.carImage.sprite.name, locker.carImage.color.a));
		// The first phone chooses Track2 before the second one joins, so the later load shows that
		// this choice is kept.
		pa.Socket.Emit("clientselectrace", J("scene", "Track2"));
		Phone(b);
		// Filling the room sends clientshowselectrace to the first phone, naming that phone's own
		// uid.
		TestGame.RunUntil(() => pa.Last("clientshowselectrace") != null);
		Assert.Equal((a, "firstSelectRace"), (pa.Last("clientshowselectrace").data.GetField("uid").str, Shown("NoteImage")));
		// The note changes to "ready" 5.5 seconds later. The screen fades to black 2 seconds after
		// that, and the track loads 3 seconds after the fade with both clients.
		TestGame.Run(5.5f);
		Assert.Equal("ready", Shown("NoteImage"));
		Assert.StartsWith("...", Find<Text>("NoteText").text);
		TestGame.Run(2);
		Assert.Equal("black", Shown("FadeBlack"));
		TestGame.Run(3);
		Assert.Equal(("Track2", 2, 2), (Application.loadedLevelName, HostGamePlayController.Instance.trackNumber, HostController.Instance.ClientCount));
		// The phones are then told to switch to their Mobile scene.
		TestGame.RunUntil(() => pa.Last("changescene") != null);
		Assert.Equal("Mobile", pa.Last("changescene").data.GetField("scene").str);
	}

	[Fact]
	public void SpaceNeedsAPhonePlayNowStartsAndAnIdleRoomSendsPhonesAway()
	{
		Lobby();
		// With no phone seated, Space starts no countdown, so the text stays empty.
		Input.Tap(KeyCode.Space);
		TestGame.Run(1.5f);
		Assert.Equal("", Find<Text>("CountDownText").text);
		string a = Uid();
		// Two peers join with the same uid, but only one locker and one client count result.
		Peer pa = Phone(a), again = Phone(a);
		TestGame.RunUntil(() => Object.FindObjectsOfType<LockerInfoScript>().Count(l => l.clientData != null) == 1 && HostController.Instance.ClientCount == 1);
		// No forceleave arrives at 590 seconds of idling but one does by 601, so the idle limit
		// lies in that window.
		TestGame.Run(590);
		Assert.Null(pa.Last("clientforceleave"));
		TestGame.Run(11);
		TestGame.RunUntil(() => pa.Last("clientforceleave") != null);
		Assert.Equal((0, "HostLockerRoom"), (HostController.Instance.ClientCount, Application.loadedLevelName));
		Peer pb = Phone(Uid());
		TestGame.RunUntil(() => HostController.Instance.ClientCount == 1);
		// An empty clientsentplaynow from a single phone opens race selection without a full room.
		pb.Socket.Emit("clientsentplaynow", J());
		TestGame.RunUntil(() => pb.Last("clientshowselectrace") != null);
		Assert.Equal("firstSelectRace", Shown("NoteImage"));
	}

	[Fact]
	public void DroppedSocketShowsTheDisconnectText()
	{
		// Reading TestServer.Shared creates the shared server before GAME_SERVER is pointed at a
		// private one.
		_ = TestServer.Shared;
		string shared = Environment.GetEnvironmentVariable("GAME_SERVER");
		using (var own = new TestServer())
		{
			Environment.SetEnvironmentVariable("GAME_SERVER", own.Url);
			// GAME_SERVER is restored straight after Lobby. The host's socket stays on the private
			// server, which is then shut down.
			try { Lobby(); }
			finally { Environment.SetEnvironmentVariable("GAME_SERVER", shared); }
			Assert.Equal("", ShowTextScript.Instance.text.text);
			own.Dispose();
			// Losing the server fills the disconnect text and closes the host.
			TestGame.RunUntil(() => ShowTextScript.Instance.text.text != "");
			Assert.False(HostController.Instance.IsOpen);
		}
	}

	[Fact]
	public void TopWorldPanelShowsTheBestScoresAndPicturesOnL()
	{
		TestGame.Load("Track1");
		string[] ids = { "100001234567890", "100045678901234", "100078901234567", "100090123456789" };
		// Four scores above 9000000 are saved so they top the board. The next line waits until all
		// four are stored.
		for (int i = 0; i < ids.Length; i++) ParseSubmit.Instance.SubmmitScore(new ClientData { uid = ids[i], userName = "Top" + i }, 9000000 + i);
		TestGame.RunUntil(() => ParseObject.GetQuery("Score").FindAsync().Result.Count(r => r.Get<int>("score") >= 9000000) == 4);
		Lobby();
		Capsoon[] slots = Enumerable.Range(1, 4).Select(i => Find<Capsoon>("Capsoon" + i)).ToArray();
		// Each slot starts with the "profile" placeholder sprite. The wait ends when every slot
		// has its downloaded picture.
		TestGame.RunUntil(() => slots.All(c => c.profilePic.sprite.name != "profile"));
		// The highest score comes first, and each name carries two trailing spaces.
		Assert.Equal(new[] { "Top3  ", "Top2  ", "Top1  ", "Top0  " }, slots.Select(c => c.name.text));
		Assert.Equal("9000003", slots[0].score.text);
		// The panel stays off screen until L is pressed.
		Assert.False(Program.OnScreen(slots[0]));
		Input.Tap(KeyCode.L);
		TestGame.Run(0.1f);
		Assert.True(Program.OnScreen(slots[0]));
	}

	[Fact]
	public void RaceDrivesPhoneCarsScoresEndsAndReturnsToTheLockerRoom()
	{
		string a = Uid(), b = Uid();
		Peer[] p = Race(a, b);
		HostGamePlayController game = HostGamePlayController.Instance;
		CarScript car = CarOf(a);
		// Two phone cars and one computer car race. Sorting puts false before true.
		Assert.Equal(new[] { false, false, true }, Object.FindObjectsOfType<CarScript>().Select(c => c.isAIControl).OrderBy(x => x));
		// Track 1's ad textures appear on the track meshes in slot order.
		Assert.Equal(HostParseController.Instance.dicAdsTrack[1], game.meshAdsList.Select(m => m.material.mainTexture));
		Assert.True(game.timeStarted && car.carCtrl.canControl);
		Act(p[0], a, "acc");
		TestGame.RunUntil(() => car.carCtrl.speed > 50);
		// The host reports a nonzero score for the driving phone in a clientscore event.
		TestGame.RunUntil(() => p[0].Received.Any(e => e.name == "clientscore" && e.data.GetField(a).str != "0"));
		Assert.StartsWith("01:", Find<Text>("TimeText").text);
		// Closing the second phone's socket hands its car to the computer driver.
		p[1].Socket.Close();
		TestGame.RunUntil(() => CarOf(b).isAIControl);
		// With the timer set to 100, the ten-minute warning panel and note show 9.5 seconds later
		// while the time text is blank.
		game.timer = 100;
		TestGame.Run(9.5f);
		Assert.Equal(("countdown10", "countdownTenMin", ""), (Shown("CountDownPanel"), Shown("NoteImage"), Find<Text>("TimeText").text));
		TestGame.Run(10);
		TestGame.RunUntil(() => p[0].Last("clientgameover") != null);
		int final = car.score.currentScore;
		// The final score is saved to the Score class under the phone's uid.
		TestGame.RunUntil(() => ParseObject.GetQuery("Score").WhereEqualTo("uid", a).FindAsync().Result.Any(r => r.Get<int>("score") == final));
		TestGame.Run(3.1f);
		// The rank panel's scores are parsed allowing thousands separators in the current culture.
		// They must be in descending order and include the phone's player.
		int[] ranks = Enumerable.Range(1, 3).Select(i => int.Parse(Find<Transform>("Rank" + i).FindChild("Score_Text").GetComponent<Text>().text, NumberStyles.AllowThousands)).ToArray();
		Assert.Equal(ranks.OrderByDescending(s => s), ranks);
		Assert.Contains(Name(a), Enumerable.Range(1, 3).Select(i => Find<Transform>("Rank" + i).FindChild("Name_Text").GetComponent<Text>().text));
		Assert.Equal(-40f, Find<Camera>("Main Camera").transform.localPosition.z);
		// About 12 seconds after the results, the phones are sent away and the host returns to an
		// empty locker room.
		TestGame.Run(12);
		TestGame.RunUntil(() => p[0].Last("clientforceleave") != null);
		Assert.Equal(("HostLockerRoom", 0), (Application.loadedLevelName, HostController.Instance.ClientCount));
	}

	[Fact]
	public void ItemBoxGivesThePhoneItsItemAndSkillDropsIt()
	{
		string a = Uid();
		Peer phone = Race(a)[0];
		CarScript car = CarOf(a);
		ItemBox box = Object.FindObjectsOfType<ItemBox>().First();
		// The box is put 30 units ahead of the car and its item is fixed, so accelerating drives
		// straight into it.
		box.transform.position = car.transform.position + Vector3.forward * 30;
		box.typeItem = TypeItem.Obstruct;
		Act(phone, a, "acc");
		TestGame.RunUntil(() => phone.Last("clientrecieveitemid") != null);
		// Picking up the box sends the phone the item id "rock" and adds 10 to the car's item
		// score.
		Assert.Equal((a, "rock", 10), (phone.Last("clientrecieveitemid").data.GetField("uid").str, phone.Last("clientrecieveitemid").data.GetField("itemid").str, car.score.itemScore));
		Assert.Contains(Object.FindObjectsOfType<BalloonScript>(), s => s.itemImg.sprite == s.rockPic && s.itemImg.canvasAlpha > 0);
		// The picked box is hidden by scaling it to zero. It is back at full size by 30 seconds
		// after the skill.
		Assert.Equal(Vector3.zero, box.transform.localScale);
		Act(phone, a, "skill");
		TestGame.RunUntil(() => car.item == null);
		// The dropped rock is taken to be the trap nearest the car.
		Traps rock = Object.FindObjectsOfType<Traps>().OrderBy(t => (t.transform.position - car.transform.position).magnitude).First();
		TestGame.Run(1);
		// One second after dropping, the rock is armed: a solid collider tagged Rock.
		Assert.True(rock.onSetTraps && !rock.GetComponent<Collider>().isTrigger && rock.CompareTag("Rock"));
		TestGame.Run(29);
		Assert.Equal(Vector3.one, box.transform.localScale);
	}

	static CarScript Spawn(float x, float z)
	{
		// Spawns the first car prefab 3.5 units up at the given ground spot. SetDriver(null,
		// white) leaves it without a phone.
		var go = (GameObject)Object.Instantiate(HostGamePlayController.Instance.carPFList[0], new Vector3(x, 3.5f, z), Quaternion.identity);
		CarScript car = go.GetComponent<CarScript>();
		car.SetDriver(null, Color.white);
		return car;
	}

	[Fact]
	public void TrapsArmWhenTheDropperLeavesAndHitTheNextCarOnce()
	{
		TestGame.Load("Track1");
		CarScript dropper = Spawn(300, 0), victim = Spawn(300, 60);
		TestGame.Run(0.1f);
		RCCCarControllerV2 v = victim.carCtrl;
		float steer = v.highspeedsteerAngle, max = v.maxspeed;
		// The hit helper drops a trap at (300, 0) and moves the dropper 40 units away, so the trap
		// is no longer under its own car. It then parks the victim on the trap and brings it back,
		// then checks during, waits time seconds, and checks after. For Electric the victim stays
		// put and 1.5 seconds pass instead.
		Func<TypeItem, Func<bool>, float, Func<bool>, bool> hit = (type, during, time, after) =>
		{
			dropper.transform.position = new Vector3(300, 3.5f, 0);
			dropper.GetItem(type);
			dropper.UseItem();
			TestGame.Run(0.1f);
			dropper.transform.position = new Vector3(340, 3.5f, 0);
			TestGame.Run(0.1f);
			if (type != TypeItem.Electric) victim.transform.position = new Vector3(300, 3.5f, 0);
			TestGame.Run(type == TypeItem.Electric ? 1.5f : 0.1f);
			victim.transform.position = new Vector3(300, 3.5f, 60);
			bool ok = during();
			TestGame.Run(time);
			return ok && after();
		};
		// Glue caps the victim's maxspeed at 5 and lifts the cap within 3.2 seconds.
		Assert.True(hit(TypeItem.Glue, () => v.maxspeed == 5, 3.2f, () => v.maxspeed == max));
		// Ice halves the integer part of the steer angle, so 25.6 gives 12, and restores it within
		// 5.2 seconds.
		Assert.True(hit(TypeItem.Iec, () => v.highspeedsteerAngle == (int)steer / 2, 5.2f, () => v.highspeedsteerAngle == steer));
		Assert.True(hit(TypeItem.Electric, () => !v.engineRunning && !v.canControl, 3.2f, () => v.engineRunning && v.canControl));
		// The rock that was hit is gone afterwards.
		Assert.True(hit(TypeItem.Obstruct, () => !Object.FindObjectsOfType<Traps>().Any(t => t.CompareTag("Rock")), 0, () => true));
		// A barrier absorbs exactly one Glue hit and is used up. The next Glue slows the victim
		// again.
		victim.GetItem(TypeItem.Barrier);
		victim.UseItem();
		Assert.True(hit(TypeItem.Glue, () => v.maxspeed == max && !victim.isBarrier, 0, () => true));
		Assert.True(hit(TypeItem.Glue, () => v.maxspeed == 5, 0, () => true));

		// Under computer control, Ice is still held after 1.5 seconds and spent by 10.5. A new
		// Glue is held at least 1.5 seconds.
		dropper.AIControl();
		dropper.GetItem(TypeItem.Iec);
		TestGame.Run(1.5f);
		Assert.Equal(TypeItem.Iec, dropper.typeItem);
		TestGame.Run(9);
		Assert.Equal(TypeItem.None, dropper.typeItem);
		dropper.GetItem(TypeItem.Glue);
		TestGame.Run(1.5f);
		Assert.Equal(TypeItem.Glue, dropper.typeItem);
	}

	[Fact]
	public void CheckpointsPassedInOrderCountLaps()
	{
		TestGame.Load("Track1");
		CarScript car = Spawn(300, 0);
		Laps laps = car.GetComponent<Laps>();
		TestGame.Run(0.1f);
		// Each tuple gives the checkpoint touched, the expected lap and the expected
		// currentCheckpoint. An out-of-order touch such as 3 first, or 4 after 2, changes nothing.
		// Passing 4 after 3 wraps currentCheckpoint to 0, and touching 1 then counts lap 2.
		foreach (var (cp, lap, next) in new[] { (3, 0, 0), (1, 1, 1), (2, 1, 2), (4, 1, 2), (3, 1, 3), (4, 1, 0), (1, 2, 1) })
		{
			car.transform.position = Find<Transform>("Checkpoint" + cp).position;
			TestGame.Run(0.1f);
			// Moving the car back off the checkpoint makes each later placement a fresh entry.
			car.transform.position = new Vector3(300, 3.5f, 0);
			TestGame.Run(0.1f);
			Assert.Equal((lap, next), (laps.currentLap, laps.currentCheckpoint));
		}
	}

	[Fact]
	public void TrackAloneRacesThePreplacedCarWithTheComputerDriver()
	{
		TestGame.Load("Track1");
		TestGame.Run(0.1f);
		HostGamePlayController game = HostGamePlayController.Instance;
		// Opened alone, the track runs locally with its preplaced car and no socket object.
		Assert.True(game.IsLocal && game.localCar.gameObject.activeSelf && GameObject.Find("SocketIO") == null);
		// Without host data the meshes keep the ads named Ad1 to Ad4.
		Assert.Equal(new[] { "Ad1", "Ad2", "Ad3", "Ad4" }, game.meshAdsList.Select(m => m.material.mainTexture.name));
		Assert.Single(Object.FindObjectsOfType<CarScript>());
		// Within 45 seconds the computer driver starts, moves, and completes at least a lap.
		TestGame.Run(45);
		Assert.True(game.timeStarted && game.localCar.carCtrl.speed > 10);
		Assert.True(game.localCar.GetComponent<Laps>().currentLap >= 2);
	}

	[Fact]
	public void KeysMoveTheClockPauseAndShowTheResult()
	{
		TestGame.Load("Track1");
		TestGame.Run(4.5f);
		HostGamePlayController game = HostGamePlayController.Instance;
		float t = game.timer;
		// Holding K for a tenth of a second moves the timer up by more than 40. Holding L then
		// moves it back to between t and t + 20.
		Input.Hold(KeyCode.K);
		TestGame.Run(0.1f);
		Input.Free(KeyCode.K);
		TestGame.Run(0.1f);
		Assert.True(game.timer > t + 40);
		Input.Hold(KeyCode.L);
		TestGame.Run(0.1f);
		Input.Free(KeyCode.L);
		TestGame.Run(0.1f);
		Assert.InRange(game.timer, t, t + 20);
		Input.Tap(KeyCode.P);
		TestGame.Run(0.1f);
		t = game.timer;
		TestGame.Run(1);
		// P pauses by setting timeScale to 0, so the timer stands still. A second P resumes.
		Assert.Equal((0f, t), (Time.timeScale, game.timer));
		Input.Tap(KeyCode.P);
		TestGame.Run(0.1f);
		// C ends the game. The rank panel shows 3.2 seconds later, with the computer driver first.
		Input.Tap(KeyCode.C);
		TestGame.Run(3.2f);
		Assert.True(game.isEndGame && GamePlayUICtrl.Instance.rankPanel.gameObject.activeSelf);
		Assert.Equal("Computer", Find<Transform>("Rank1").FindChild("Name_Text").GetComponent<Text>().text);
	}
}
