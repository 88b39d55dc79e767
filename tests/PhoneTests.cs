// The phone's jobs, through its scenes as laid out by the player, with a socket peer playing the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NorriLix;
using Parse;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PhoneTests : IDisposable
{
	const string A = "100001234567890", B = "100045678901234", C = "100078901234567", D = "100090123456789";
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own Parse server.
	/// </summary>
	readonly TestServer own;

	/// A Parse backend of this test's own, so counts and queue places start afresh (the socket relay stays shared).
	public PhoneTests()
	{
		// The shared server used by the socket relay is started before this test's own server.
		_ = TestServer.Shared;
		own = new TestServer();
		Environment.SetEnvironmentVariable("PARSE_SERVER", own.Url + "/parse/");
	}

	public void Dispose()
	{
		// Parse is pointed back at the shared server and the two settings are cleared, so the next
		// test inherits neither this server nor a camera frame or user.
		Environment.SetEnvironmentVariable("PARSE_SERVER", TestServer.Shared.Url + "/parse/");
		foreach (string setting in new[] { "CAMERA_FRAME", "FB_USER" }) Environment.SetEnvironmentVariable(setting, null);
		own.Dispose();
	}

	static bool Scene(string name) { return Application.loadedLevelName == name; }
	/// <summary>
	/// Returns the first component of type T whose object has that name, or null.
	/// </summary>
	static T Find<T>(string name) where T : Component { return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name); }
	/// <summary>
	/// A missing object counts as not on screen instead of throwing.
	/// </summary>
	static bool On(string name) { Transform t = Find<Transform>(name); return t != null && Program.OnScreen(t); }
	static string Text(string name) { return Find<Text>(name).text; }
	static void Tap(string name) { Program.Run("tap " + name); }

	/// <summary>
	/// Waits on wall-clock time while still stepping the game. This gives late socket messages time
	/// to arrive before counting.
	/// </summary>
	static void Wait(double seconds) { DateTime until = DateTime.Now.AddSeconds(seconds); TestGame.RunUntil(() => DateTime.Now > until); }

	/// <summary>
	/// Collects everything act writes to the console. The earlier writer comes back even if act
	/// throws.
	/// </summary>
	static string Output(Action act)
	{
		TextWriter old = Console.Out;
		var s = new StringWriter();
		Console.SetOut(s);
		try { act(); } finally { Console.SetOut(old); }
		return s.ToString();
	}

	/// <summary>
	/// kv alternates a string key and its value; Save blocks until the row is stored.
	/// </summary>
	static void Save(string cls, params object[] kv) { Saving(cls, kv).Wait(); }
	static Task Saving(string cls, params object[] kv)
	{
		var row = new ParseObject(cls);
		for (int i = 0; i < kv.Length; i += 2) row[(string)kv[i]] = kv[i + 1];
		return row.SaveAsync();
	}

	static List<ParseObject> Rows(string cls, string key, object value)
	{
		return ParseObject.GetQuery(cls).WhereEqualTo(key, value).FindAsync().Result.ToList();
	}

	static JSONObject J(params string[] kv)
	{
		var j = new JSONObject(JSONObject.Type.OBJECT);
		for (int i = 0; i < kv.Length; i += 2) j.AddField(kv[i], kv[i + 1]);
		return j;
	}

	/// <summary>
	/// FB_USER is set before Init loads. PlayerPrefs are cleared after the load but before any
	/// frame runs, and saved then sets only IsLoggedIn.
	/// </summary>
	static void Start(string user, bool saved = false)
	{
		Environment.SetEnvironmentVariable("FB_USER", user);
		TestGame.Load("Init");
		PlayerPrefs.DeleteAll();
		if (saved) PlayerPrefs.SetInt("IsLoggedIn", 1);
	}

	static void ToLobby(string user)
	{
		Start(user);
		TestGame.RunUntil(() => On("LoginButton"));
		Tap("LoginButton");
		TestGame.RunUntil(() => Scene("Lobby") && On("PlayButton"));
	}

	/// <summary>
	/// The peer listens for the events the phone sends to its host and registers itself under uid
	/// "Host". A short run lets that registration land before any phone joins.
	/// </summary>
	static Peer Host()
	{
		var peer = new Peer("addUserToHost", "hostaction", "hostselectrace", "hostplaynow");
		peer.Socket.Emit("adduser", J("uid", "Host"));
		TestGame.Run(0.2f);
		return peer;
	}

	/// Play, skip the scan, and wait in Waiting until the host has the join number `joins`.
	static Peer Join(Peer host, int joins = 1)
	{
		Tap("PlayButton");
		TestGame.RunUntil(() => On("SkipButton"));
		Tap("SkipButton");
		// joins counts every addUserToHost this peer has received, so a second join on the same
		// host must wait for 2.
		TestGame.RunUntil(() => Scene("Waiting") && host.Received.Count(e => e.name == "addUserToHost") == joins);
		return host;
	}

	static Peer ToWaiting(string user)
	{
		ToLobby(user);
		return Join(Host());
	}

	static string QR(string text)
	{
		var px = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 160, Height = 160 } }.Write(text);
		var png = BigGustave.PngBuilder.Create(px.Width, px.Height, false);
		// The pixel data has 4 bytes per pixel, so pixel i starts at i*4. Its position is x = i %
		// width and y = i / width.
		for (int i = 0; i < px.Width * px.Height; i++) png.SetPixel(px.Pixels[i * 4], px.Pixels[i * 4 + 1], px.Pixels[i * 4 + 2], i % px.Width, i / px.Width);
		// The text and the process id go into the file name, so different codes and parallel
		// processes never share a file.
		string path = Path.Combine(Path.GetTempPath(), "qr-" + text + Environment.ProcessId + ".png");
		File.WriteAllBytes(path, png.Save());
		return path;
	}

	[Fact]
	public void StartUpLoadsTheCarAdsThenTitleTwoSecondsLater()
	{
		Start(A);
		Assert.True(Scene("Init"));
		TestGame.RunUntil(() => Scene("Title"));
		// Title must not appear before two seconds of game time.
		Assert.True(Time.time >= 2);
		Assert.NotNull(ClientParseController.Instance.GetCarAds());
	}

	[Fact]
	public void TitleSendsAnOldVersionToTheStore()
	{
		// Requiring version 9 makes the version check fail. Title shows UpdateButton instead of
		// LoginButton, and a tap writes an OpenURL line to the console.
		using (var old = new TestServer("MIN_VERSION=9"))
		{
			Environment.SetEnvironmentVariable("PARSE_SERVER", old.Url + "/parse/");
			Start(A);
			TestGame.RunUntil(() => On("UpdateButton"));
			Assert.False(On("LoginButton"));
			Assert.Contains("[OpenURL] https://play.google.com/store/apps/details?id=com.privoto.TheRacingGame", Output(() => Tap("UpdateButton")));
		}
	}

	[Fact]
	public void TitleLogsInThroughSocialOrAtOnceWhenSaved()
	{
		// An unknown user fails to log in. Title comes back with the button usable again and no
		// IsLoggedIn saved.
		Start("999");
		TestGame.RunUntil(() => On("LoginButton"));
		Assert.False(On("RootPanel"));
		Tap("LoginButton");
		TestGame.RunUntil(() => !On("Loading"));
		Assert.True(Scene("Title") && On("LoginButton") && Find<Button>("LoginButton").interactable);
		Assert.False(PlayerPrefs.HasKey("IsLoggedIn"));

		// A known user brings up the Black fade and disables the button while it runs, then
		// reaches Lobby with IsLoggedIn saved.
		Environment.SetEnvironmentVariable("FB_USER", B);
		Tap("LoginButton");
		TestGame.RunUntil(() => Find<Image>("Black").color.a > 0);
		Assert.False(Find<Button>("LoginButton").interactable);
		TestGame.RunUntil(() => Scene("Lobby"));
		Assert.True(PlayerPrefs.HasKey("IsLoggedIn"));

		// With the saved flag, Lobby is reached without any tap.
		Start(C, saved: true);
		TestGame.RunUntil(() => Scene("Lobby"));
		Assert.Equal(C, Social.UserID);

		// The saved flag with an unknown user falls back to the login button.
		Start("999", saved: true);
		TestGame.RunUntil(() => On("LoginButton") && !On("Loading"));
	}

	[Fact]
	public void LobbyOpensWithTheSavedCarUnreadCountsAndTheDoor()
	{
		// C has car02 saved and two chat channels, named userA:userB.
		Save("UserInfo", "network", "Facebook", "uid", C, "carId", "car02");
		Save("Chat", "userA", A, "userB", C, "channel", A + ":" + C);
		Save("Chat", "userA", B, "userB", C, "channel", B + ":" + C);
		// A:C gets 102 messages, 100 from A and 2 from C; B:C gets 3 from B. All are saved in
		// parallel.
		Task.WaitAll(Enumerable.Range(0, 102).Select(i => Message(A + ":" + C, i < 100 ? A : C, "m" + i)).ToArray());
		Task.WaitAll(Enumerable.Range(0, 3).Select(i => Message(B + ":" + C, B, "b" + i)).ToArray());
		Save("Score", "uid", A, "score", 10, "first_name", "Anong");
		Save("Score", "uid", B, "score", 20, "first_name", "Bunmi");

		ToLobby(C);
		// The saved car02 shows as 02/3. More than 99 unread messages show as "99+".
		Assert.Equal(("02/3", "99+"), (Text("CarCount"), Text("MailNotiText")));
		Assert.True(On("MailNoti") && On("car02") && !On("car01") && !On("Black"));
		Assert.Equal(new Vector3(0, 5, -8), Find<Transform>("Door").localPosition);
		Assert.Equal(100, ClientParseChatHistoryController.Instance.GetChatHistoryDataByChannel(A + ":" + C).Count);

		Tap("LeaderboardButton");
		TestGame.RunUntil(() => On("TopFriendContent"));
		var rows = TopManager.Instance.topFriendContentGroup.GetComponentsInChildren<SocialUserInfoScript>().ToDictionary(s => s.nameText.text);
		// Each friend row shows its own unread count: A's 100 as "99+" and B's 3.
		Assert.Equal(("99+", "3"), (rows["Anong"].notiText.text, rows["Bunmi"].notiText.text));
		Assert.True(Program.OnScreen(rows["Anong"].notiGroupRectTrf));
	}

	static Task Message(string channel, string sender, string msg)
	{
		// time is the current UTC ticks as a string. guid makes every message distinct, and every
		// message is saved unread.
		var data = new Dictionary<string, object> { { "sender", sender }, { "msg", msg }, { "time", DateTime.UtcNow.Ticks + "" }, { "guid", Guid.NewGuid() + "" } };
		return Saving("ChatHistory", "channel", channel, "sender", sender, "read", false, "data", data);
	}

	[Fact]
	public void CarSelectionWrapsShowsStatsRotatesAndShowsAds()
	{
		// D has no saved car, so the count starts at 01/3.
		ToLobby(D);
		Assert.Equal("01/3", Text("CarCount"));
		// Prev wraps from the first car to the last, 03/3. The brake slider is that car's brake
		// over 70000.
		Tap("PrevCarButton");
		var ui = SelectCarUIController.Instance;
		Assert.Equal(("03/3", 1f, 1f, 0.5f), (Text("CarCount"), ui.speedSld.value, ui.accSld.value, ui.handSld.value));
		Assert.Equal(40000f / 70000, ui.breakSld.value, 4);
		// Two taps of Next go 3 to 1 to 2, wrapping at the end.
		Tap("NextCarButton");
		Tap("NextCarButton");
		Assert.Equal("02/3", Text("CarCount"));
		Assert.True(On("car02"));
		ui.PickCar(12, 12);
		Assert.Equal("12/12", Text("CarCount"));

		Transform cars = Find<Transform>("CarGroup");
		// Holding rotate for 0.5 s turns the cars between 25° and 35°. Nothing more turns after
		// release.
		Program.Run("down RotateLeftButton");
		TestGame.Run(0.5f);
		Program.Run("up RotateLeftButton");
		float turned = cars.localEulerAngles.y;
		TestGame.Run(0.5f);
		Assert.Equal(turned, cars.localEulerAngles.y);
		Assert.InRange(turned, 25, 35);

		// A drag of -400 turns 25° at once, then the spin carries on and stops, 140-150° on,
		// within about 3 s.
		Program.Run("drag DragArea -400");
		Assert.InRange(cars.localEulerAngles.y, turned + 24.9f, turned + 25.1f);
		TestGame.Run(3);
		float spun = cars.localEulerAngles.y;
		TestGame.Run(1);
		Assert.Equal(spun, cars.localEulerAngles.y);
		Assert.InRange(spun, turned + 140, turned + 150);

		// Every ad renderer must be active and carry a texture.
		foreach (CarAdsScript ads in Object.FindObjectsOfType<CarAdsScript>())
			Assert.All(ads.meshRenList, r => Assert.True(r.gameObject.activeSelf && r.material.mainTexture != null));
	}

	[Fact]
	public void LeaderboardListsWorldAndFriendsHighlightsMeAndLogsOut()
	{
		// The scores are A 30, B 50, C 10 and D 90, and A is the one who logs in.
		foreach (var (uid, score) in new[] { (A, 30), (B, 50), (C, 10), (D, 90) })
			Save("Score", "uid", uid, "score", score, "first_name", "P" + score, "network", "Facebook");
		ToLobby(A);
		Tap("LeaderboardButton");
		TestGame.RunUntil(() => On("LogoutButton"));
		TopManager top = TopManager.Instance;
		Func<RectTransform, string[]> names = content => content.GetComponentsInChildren<SocialUserInfoScript>().Select(s => s.nameText.text).ToArray();
		// World lists all four from high to low. Friends leave out D.
		Assert.Equal(new[] { "P90", "P50", "P30", "P10" }, names(top.topWorldContentGroup));
		Assert.Equal(new[] { "P50", "P30", "P10" }, names(top.topFriendContentGroup));
		Assert.True(On("TopFriendContent") && !On("TopWorldContent") && !top.topFriendBT.interactable);
		// Row 1 is P30, A's own row: highlighted and without a chat button. The two buttons
		// counted are the other friends' chat buttons.
		SocialUserInfoScript me = top.topFriendContentGroup.GetComponentsInChildren<SocialUserInfoScript>()[1];
		Assert.Same(me.highlightTex, me.GetComponent<Image>().sprite.texture);
		Assert.False(me.chatBT.gameObject.activeSelf);
		Assert.Equal(2, top.topFriendContentGroup.GetComponentsInChildren<Button>().Length);
		TestGame.RunUntil(() => me.profileImg.sprite != null);

		Tap("TopWorldButton");
		Assert.True(On("TopWorldContent") && !On("TopFriendContent") && !top.topWorldBT.interactable);
		// The world list has no chat buttons at all.
		Assert.Empty(top.topWorldContentGroup.GetComponentsInChildren<Button>());
		Tap("BackButton");
		TestGame.RunUntil(() => On("PlayButton"));
		Assert.False(On("LogoutButton"));

		Tap("LeaderboardButton");
		TestGame.RunUntil(() => On("LogoutButton"));
		// Logout goes back to Title and clears both UserID and IsLoggedIn.
		Tap("LogoutButton");
		TestGame.RunUntil(() => Scene("Title") && On("LoginButton"));
		Assert.Null(Social.UserID);
		Assert.False(PlayerPrefs.HasKey("IsLoggedIn"));
	}

	static SocialUserInfoScript Row(string name)
	{
		// First throws when no on-screen row has that name.
		return Object.FindObjectsOfType<SocialUserInfoScript>().First(s => s.nameText.text == name && Program.OnScreen(s));
	}

	/// <summary>
	/// Text of the chat lines that are on screen.
	/// </summary>
	static string[] Lines() { return Object.FindObjectsOfType<ChatMessageScript>().Where(Program.OnScreen).Select(m => m.text.text).ToArray(); }

	[Fact]
	public void ChatOpensOrMakesTheChannelSendsAndMarksRead()
	{
		// All three need Score rows to appear on each other's leaderboard.
		foreach (var (uid, name) in new[] { (A, "Anong"), (B, "Bunmi"), (C, "Chai") })
			Save("Score", "uid", uid, "score", 5, "first_name", name, "network", "Facebook");
		ToLobby(B);
		Tap("LeaderboardButton");
		TestGame.RunUntil(() => On("LogoutButton"));
		// B opens a chat with A. The channel checked below is A:B, with A's id first, even though
		// B opened it.
		Row("Anong").chatBT.onClick.Invoke();
		TestGame.RunUntil(() => On("SendButton") && !On("Loading"));
		Program.Run("type ChatInput hi Anong");
		// The second tap finds the input already emptied and sends nothing, so exactly one line is
		// shown.
		Tap("SendButton");
		Tap("SendButton");
		Assert.Equal(new[] { "Me: hi Anong" }, Lines());
		Assert.Equal("", Find<InputField>("ChatInput").text);
		TestGame.RunUntil(() => Rows("ChatHistory", "channel", A + ":" + B).Count == 1);
		Tap("ChatCloseButton");

		// A now sees one unread message. Opening the chat hides both badges, shows the line under
		// the sender's name and marks the row read.
		ToLobby(A);
		Assert.Equal("1", Text("MailNotiText"));
		Tap("LeaderboardButton");
		TestGame.RunUntil(() => On("LogoutButton"));
		Assert.Equal("1", Row("Bunmi").notiText.text);
		Row("Bunmi").chatBT.onClick.Invoke();
		Assert.False(On("MailNoti") || Program.OnScreen(Row("Bunmi").notiGroupRectTrf));
		TestGame.RunUntil(() => On("SendButton") && !On("Loading"));
		Assert.Equal(new[] { "Bunmi: hi Anong" }, Lines());
		TestGame.RunUntil(() => Rows("ChatHistory", "channel", A + ":" + B)[0].Get<bool>("read"));

		// A new unread message is counted on request, a reopened chat reuses its rows, and a failed save is reported.
		ClientParseChatHistoryController history = ClientParseChatHistoryController.Instance;
		// A new unread message from B is counted only once GetNotiCount asks for it.
		Message(A + ":" + B, B, "again").Wait();
		history.GetNotiCount(A + ":" + B, B);
		TestGame.RunUntil(() => history.GetNotiCountByChannel(A + ":" + B) == 1);
		Tap("ChatCloseButton");
		Row("Bunmi").chatBT.onClick.Invoke();
		TestGame.RunUntil(() => On("SendButton") && !On("Loading"));
		Assert.Equal(new[] { "Bunmi: hi Anong" }, Lines());
		Assert.Empty(ChatPanelManager.Instance.inActiveParent.GetComponentsInChildren<ChatMessageScript>(true));
		string shared = Environment.GetEnvironmentVariable("PARSE_SERVER");
		// The server is disposed right away, so Parse points at an address that no longer answers.
		// The send fails and logs that the save went wrong. The finally restores the console and
		// the server.
		using (var gone = new TestServer()) Environment.SetEnvironmentVariable("PARSE_SERVER", gone.Url + "/parse/");
		TextWriter old = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try
		{
			Program.Run("type ChatInput lost");
			Tap("SendButton");
			TestGame.RunUntil(() => log.ToString().Contains("SaveHistory IsFaulted"));
		}
		finally { Console.SetOut(old); Environment.SetEnvironmentVariable("PARSE_SERVER", shared); }

		// Chatting with C creates the A:C channel. B still has exactly one Chat row as userA.
		Row("Chai").chatBT.onClick.Invoke();
		TestGame.RunUntil(() => Rows("Chat", "channel", A + ":" + C).Count == 1);
		Assert.Single(Rows("Chat", "userA", B));
	}

	[Fact]
	public void QRScanStartsPlayOnlyForTheGamesCode()
	{
		ToLobby(A);
		// The camera frame is a QR code for some other text. The scanner stays open in Lobby, and
		// Back turns the camera off.
		Environment.SetEnvironmentVariable("CAMERA_FRAME", QR("some-other-code"));
		Tap("PlayButton");
		TestGame.RunUntil(() => On("QRBackButton"));
		Assert.True(VuforiaScanner.Instance.vuforiaCam.enabled);
		TestGame.Run(2);
		Assert.True(Scene("Lobby") && On("QRBackButton"));
		Tap("QRBackButton");
		Assert.True(On("PlayButton") && !On("QRBackButton"));
		Assert.False(VuforiaScanner.Instance.vuforiaCam.enabled);

		// The game's code moves straight on to Waiting.
		Environment.SetEnvironmentVariable("CAMERA_FRAME", QR("future-racing"));
		Tap("PlayButton");
		TestGame.RunUntil(() => Scene("Waiting"));
	}

	[Fact]
	public void PlaySavesTheCarQueuesAndJoinsOrShowsThePopup()
	{
		ToLobby(A);
		Tap("NextCarButton");
		Tap("PlayButton");
		TestGame.RunUntil(() => On("SkipButton"));
		// An unreachable address makes the queue fail and brings up the popup. The server is
		// restored before OK is tapped.
		Environment.SetEnvironmentVariable("PARSE_SERVER", "http://127.0.0.1:9/parse/");
		Tap("SkipButton");
		TestGame.RunUntil(() => On("PopupOkButton"));
		Assert.Equal("ตอนนี้ยังไม่เปิดบริการ  กรุณาลองใหม่อีกครั้งภายหลัง", Text("PopupText"));
		Environment.SetEnvironmentVariable("PARSE_SERVER", own.Url + "/parse/");
		Tap("PopupOkButton");
		TestGame.RunUntil(() => On("PlayButton"));
		Assert.True(Scene("Lobby") && !On("PopupOkButton"));

		// The next try works. The join carries A's uid, name and car02, the car that Next picked.
		Peer host = Join(Host());
		JSONObject join = host.Last("addUserToHost").data;
		Assert.Equal((A, "Anong", "car02"), (join.GetField("uid").str, join.GetField("username").str, join.GetField("carid").str));
		TestGame.RunUntil(() => Rows("UserInfo", "uid", A)[0].ContainsKey("carId"));
		Assert.Equal("car02", Rows("UserInfo", "uid", A)[0].Get<string>("carId"));
		// Exactly one of A's queue rows has index 1.
		Assert.Equal(1, Rows("Queue", "uid", A).Count(r => r.Get<int>("index") == 1));
	}

	[Fact]
	public void WaitingFirstDriverPicksTheTrackOthersFollow()
	{
		// A, first in the queue, gets PlayNow. A double tap must send a single hostplaynow, and
		// Wait lets any duplicate arrive before counting.
		Peer host = ToWaiting(A);
		Assert.True(On("WaitingPanel") && On("PlayNowButton") && !On("SelectRacePanel"));
		Tap("PlayNowButton");
		Tap("PlayNowButton");
		TestGame.RunUntil(() => host.Last("hostplaynow") != null);
		Wait(0.3);
		Assert.Single(host.Received, e => e.name == "hostplaynow");

		// When the host names A, A becomes the picker. Next twice reaches Track3, where Next
		// hides, and Prev goes back, so three choices are sent in order.
		host.Socket.Emit("hostshowselectrace", J("uid", A));
		TestGame.RunUntil(() => On("NextRaceButton"));
		Assert.False(On("PrevRaceButton") || On("WaitingPanel"));
		Tap("NextRaceButton");
		Tap("NextRaceButton");
		Assert.False(On("NextRaceButton"));
		Tap("PrevRaceButton");
		TestGame.RunUntil(() => host.Received.Count(e => e.name == "hostselectrace") == 3);
		Wait(0.3);
		Assert.Equal(new[] { "Track2", "Track3", "Track2" }, host.Received.Where(e => e.name == "hostselectrace").Select(e => e.data.GetField("scene").str));
		// The picker ignores the echoes of its own choices: the slides stay as its taps left them.
		Assert.Equal(("Track3", "Track2", "Track2Name"), (Find<Image>("RaceImageA").sprite.name, Find<Image>("RaceImageB").sprite.name, ClientSelectRaceController.Instance.nameRaceImg.sprite.texture.name));
	}

	[Fact]
	public void WaitingOthersFollowTheChoiceAndCannotSkip()
	{
		// An earlier queue row for C keeps B from being first, so B has no PlayNow and no arrows
		// and only follows the clientselectrace choice.
		Save("Queue", "uid", C, "session", 0);
		Peer host = ToWaiting(B);
		Assert.False(On("PlayNowButton"));
		host.Socket.Emit("hostshowselectrace", J("uid", C));
		TestGame.RunUntil(() => On("SelectRacePanel"));
		Assert.False(On("NextRaceButton") || On("PrevRaceButton"));
		host.Socket.Emit("clientselectrace", J("scene", "Track3"));
		TestGame.RunUntil(() => Find<Image>("RaceImageB").sprite?.name == "Track3");
		Assert.Equal("Track3Name", ClientSelectRaceController.Instance.nameRaceImg.sprite.texture.name);
	}

	[Fact]
	public void ControllerSendsActionsShowsItemsScoresAndResult()
	{
		Peer host = ToWaiting(A);
		host.Socket.Emit("broadcastchangescene", J("scene", "Mobile"));
		TestGame.RunUntil(() => Scene("Mobile"));
		TestGame.Run(0.1f);
		// Each button sends its action on down and its no_ action on up. With the skill that makes
		// 9 events, all under A's uid.
		foreach (string b in new[] { "AccButton", "BrakeButton", "LeftButton", "RightButton" }) { Program.Run("down " + b); Program.Run("up " + b); }
		Tap("SkillButton");
		TestGame.RunUntil(() => host.Received.Count(e => e.name == "hostaction") == 9);
		Assert.Equal("acc no_acc break no_break left no_left right no_right skill", string.Join(" ", host.Received.Where(e => e.name == "hostaction").Select(e => e.data.GetField("action").str)));
		Assert.All(host.Received.Where(e => e.name == "hostaction"), e => Assert.Equal(A, e.data.GetField("uid").str));

		// The item and score meant for B leave A's screen alone. A's own item shows its icon and
		// plays a sound, and the score stays 0.
		host.Socket.Emit("hostsenditemid", J("uid", B, "itemid", "glue"));
		host.Socket.Emit("broadcastscore", J(B, "99"));
		string sound = Output(() => { host.Socket.Emit("hostsenditemid", J("uid", A, "itemid", "ice")); TestGame.RunUntil(() => On("ItemIcon")); });
		Assert.Contains("[Audio] play pick_item", sound);
		Assert.Equal(("ice", "0"), (Find<Image>("ItemIcon").sprite.name, Text("ScoreText")));
		host.Socket.Emit("broadcastscore", J(A, "150", B, "99"));
		TestGame.RunUntil(() => Text("ScoreText") == "150");

		// Game over alone shows Close but not the result. The following score opens EndGame with
		// 170 in white.
		host.Socket.Emit("broadcastgameover");
		TestGame.RunUntil(() => On("CloseButton"));
		Assert.False(On("EndGame"));
		host.Socket.Emit("broadcastscore", J(A, "170"));
		TestGame.RunUntil(() => On("EndGame"));
		Assert.Equal(("170", Color.white), (Text("ScoreText"), Find<Text>("ScoreText").color));
		// Share goes back to Lobby without the popup.
		Tap("ShareButton");
		TestGame.RunUntil(() => Scene("Lobby"));
		Assert.False(On("PopupOkButton"));

		// Game over and the final score handled in one frame still open the result.
		TestGame.RunUntil(() => On("PlayButton"));
		Join(host, 2);
		host.Socket.Emit("broadcastchangescene", J("scene", "Mobile"));
		TestGame.RunUntil(() => Scene("Mobile"));
		TestGame.Run(0.1f);
		host.Socket.Emit("broadcastgameover");
		host.Socket.Emit("broadcastscore", J(A, "20"));
		// Sleeping without stepping lets both events queue up before the next frame.
		System.Threading.Thread.Sleep(500);
		TestGame.RunUntil(() => On("EndGame"));
	}

	[Fact]
	public void HostLeavingShowsThePopupAForcedLeaveDoesNot()
	{
		Peer host = ToWaiting(A);
		// A forced leave goes back to Lobby with no popup.
		host.Socket.Emit("hostforceclientleave");
		TestGame.RunUntil(() => On("PlayButton"));
		Assert.False(On("PopupOkButton"));

		Join(host, 2);
		host.Socket.Emit("broadcastchangescene", J("scene", "Mobile"));
		TestGame.RunUntil(() => Scene("Mobile"));
		// When the host's socket closes during Mobile, the popup appears and the scene stays
		// Mobile until OK.
		host.Socket.Close();
		TestGame.RunUntil(() => On("PopupOkButton"));
		Assert.Equal("ออกจากระบบ กรุณาเล่นใหม่ภายหลัง", Text("PopupText"));
		Assert.True(Scene("Mobile"));
		Tap("PopupOkButton");
		TestGame.RunUntil(() => Scene("Lobby"));
	}
}
