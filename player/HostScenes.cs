// The host's scenes: HostInit, HostLockerRoom, Track1, Track2, Track3.
using System.Collections.Generic;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
	/// <summary>
	/// Parks an object 10000 units up. Program.OnScreen treats any local coordinate of 5000 or more
	/// as off screen, so a state posed here hides its panel.
	/// </summary>
	static readonly Vector3 Away = Vector3.up * 10000;

	/// <summary>
	/// Registers the host scenes by name: HostInit, HostLockerRoom, and Track1 to Track3, each
	/// track built by Track with its own number.
	/// </summary>
	static void RegisterHost()
	{
		Engine.RegisterScene("HostInit", HostInit);
		Engine.RegisterScene("HostLockerRoom", HostLockerRoom);
		for (int n = 1; n <= 3; n++)
		{
			// A for loop's variable is one variable shared by all iterations, so each lambda needs
			// this copy. Without it, all three tracks would be built with the loop's final value,
			// 4.
			int number = n;
			Engine.RegisterScene("Track" + n, () => Track(number));
		}
	}

	static void HostInit()
	{
		GameObject manager = Obj("HostManager");
		manager.Add<HostController>();
		manager.Add<HostParseController>(p => p.TextureDummy = BlankTexture("TextureDummy"));
		SocketObject(manager.transform);
		// Label has already added the Text, so GetComponent inside the lambda finds it, and
		// ShowTextScript writes to that label.
		Label("ShowText", null).gameObject.Add<ShowTextScript>(s => s.text = s.GetComponent<Text>());
		Obj("HostInitController").Add<HostInitController>();
	}

	static void HostLockerRoom()
	{
		Transform canvas = UI("Canvas").transform;
		GameObject video = UI("VideoPanel", canvas);
		video.Add<RawImage>(r => r.texture = BlankTexture("LockerRoomMovie"));
		video.Add<MovieTextureScript>();
		// The countdown label sits 300 units above centre and is handed to HostLobbyController at
		// the end of the scene.
		Text countText = Label("CountDownText", canvas, "", 0, 300);
		var lockers = new List<LockerInfoScript>();
		for (int i = 1; i <= 4; i++)
		{
			// Lockers are spaced 300 apart: for i from 1 to 4 the x positions are -150, 150, 450
			// and 750.
			Transform locker = UI("Locker" + i, canvas, -450 + 300 * i, -100).transform;
			// The init lambda runs before Add returns, so the locker's three children exist and
			// are linked as soon as its LockerInfoScript does. The list keeps locker order 1 to 4.
			lockers.Add(locker.gameObject.Add<LockerInfoScript>(l =>
			{
				l.fbImage = Picture("FBImage", locker, null, 0, 80);
				l.carImage = Picture("CarImage", locker);
				l.nameText = Label("NameText", locker, "", 0, -80);
			}));
		}
		GameObject panel = UI("TopWorldPanel", canvas);
		Animator panelAnim = panel.Add<Animator>();
		// Hidden sits 20000 to the left, off screen. Shown centres the panel for a length of 10
		// and then returns to Hidden, and the trigger move enters Shown.
		panelAnim.AddState("Hidden").Pose = Vector3.left * 20000;
		panelAnim.AddState("Shown", 10, "Hidden").Pose = Vector3.zero;
		panelAnim.AddTrigger("move", "Shown");
		var capsoons = new List<Capsoon>();
		for (int i = 1; i <= 5; i++)
		{
			// Five slots stacked 100 apart: y is 150, 50, -50, -150 and -250 for i from 1 to 5.
			Transform slot = UI("Capsoon" + i, panel.transform, 0, 250 - 100 * i).transform;
			capsoons.Add(slot.gameObject.Add<Capsoon>(c =>
			{
				c.profilePic = Picture("ProfilePic", slot, Blank("profile"), -200);
				c.name = Label("NameText", slot);
				c.score = Label("ScoreText", slot, "", 200);
			}));
		}
		// topWorldLimit is the slot count, 5, so it matches the number of Capsoon entries made
		// above.
		panel.Add<TopWorldPanel>(t => { t.capsoonList = capsoons; t.topWorldLimit = capsoons.Count; });
		NotesAndFade(canvas);
		// Placed at y 10000, the loading picture starts off screen. The cast holds because UI gave
		// the object a RectTransform.
		Picture("Loading", canvas, Blank("loading"), 0, 10000).gameObject.Add<LoadingScript>(l => l.rectTrf = (RectTransform)l.transform);
		// One blank sprite per car id, in the order CarConfig lists the cars.
		Obj("LockerRoomCarData").Add<LockerRoomCarData>(d => d.carSprList = CarIds().Select(id => Blank(id)).ToList());
		Obj("LockerRoomController").Add<LockerRoomController>(c => c.lockerInfoList = lockers);
		Obj("HostLobbyController").Add<HostLobbyController>(c => { c.showText = countText; c.videoPanelRectTrf = (RectTransform)video.transform; });
	}

	static void Track(int number)
	{
		// The track width in world units: 80 for Track1, 100 for Track2 and 120 for Track3.
		// Waypoints, checkpoints, item boxes, ad boards and the camera are all placed from it.
		float w = 60 + 20 * number;
		Transform canvas = UI("Canvas").transform;
		Transform balloons = UI("BalloonPanel", canvas).transform;
		GameObject countDown = Picture("CountDownPanel", canvas, Blank("countdown10")).gameObject;
		Animator countAnim = countDown.Add<Animator>();
		countAnim.AddState("Idle").Pose = Away;
		// Idle and Result park the panel away. Count shows it for a length of 10 with
		// CountWaitPlayer attached and then moves to Result, which carries ShowResultState and has
		// no next state. TrigNewCount starts Count.
		countAnim.AddState("Count", 10, "Result", new CountWaitPlayer()).Pose = Vector3.zero;
		countAnim.AddState("Result", 0, null, new ShowResultState()).Pose = Away;
		countAnim.AddTrigger("TrigNewCount", "Count");
		GameObject ranking = UI("RankPanel", canvas);
		var rows = new List<SubRank>();
		for (int i = 1; i <= 4; i++)
		{
			// Four rank rows at y 150, 50, -50 and -150. Each row's picture and two labels are
			// made before its SubRank is added.
			Transform row = UI("Rank" + i, ranking.transform, 0, 250 - 100 * i).transform;
			Picture("ImageFB", row, null, -200);
			Label("Name_Text", row);
			Label("Score_Text", row, "", 200);
			rows.Add(row.gameObject.Add<SubRank>());
		}
		GameObject hud = UI("InterfacePanel", canvas);
		Text time = Label("TimeText", hud.transform, "", 0, 320);
		Obj("GamePlayUI").Add<GamePlayUICtrl>(u =>
		{
			// These components go onto other objects from inside the GamePlayUI lambda, so the
			// rank, countdown and interface panels get their scripts only as GamePlayUICtrl is
			// created.
			u.rankPanel = ranking.Add<UIRankingScript>(r => r.listSubRank = rows);
			u.countDownPanel = countDown.Add<CountDownPanel>(c => c.anim = countAnim);
			u.BalloonPanel = (RectTransform)balloons;
			u.interfacePanel = hud.Add<InterfacePanel>(p => p.textTime = time);
		});
		GameObject start = Picture("StartCountDown", canvas, Blank("countdown321")).gameObject;
		Animator startAnim = start.Add<Animator>();
		// CountStart shows the start picture for a length of 4 with CountTimeStartScript. Game
		// then parks it away with StartGameAnimationScript.
		startAnim.AddState("CountStart", 4, "Game", new CountTimeStartScript()).Pose = Vector3.zero;
		startAnim.AddState("Game", 0, null, new StartGameAnimationScript()).Pose = Away;
		NotesAndFade(canvas);

		// The camera sits over the middle of the track width, 150 up and 100 along z. The result
		// pose moves it to (w/2, 40, -40), which is (40, 40, -40) for Track1.
		GameObject cam = Obj("Main Camera", null, w / 2, 150, 100);
		Animator camAnim = cam.Add<Animator>();
		camAnim.AddState("Race");
		camAnim.AddState("Result").Pose = new Vector3(w / 2, 40, -40);
		camAnim.AddTrigger("result", "Result");
		// The Camera is added inside the lambda, so mainCamera is the object's own Camera
		// component.
		cam.Add<CameraController>(c => { c.mainCamera = cam.Add<Camera>(); c.listDestroy = new List<GameObject>(); });

		Transform waypoints = Obj("Waypoints").transform;
		// Twelve waypoints trace the rectangle: up the x 0 side to z 200, across the top to x w,
		// down the far side to z 0, and back across to the origin. For Track1, w/2 is 40.
		foreach (var p in new[] { (0, 50), (0, 100), (0, 150), (0, 200), (w / 2, 200), (w, 200), (w, 150), (w, 100), (w, 50), (w, 0), (w / 2, 0), (0, 0) })
			Obj("Waypoint", waypoints, p.Item1, 0, p.Item2);
		// Enumerating a Transform yields its children in sibling order, which here is creation
		// order, so the list follows the array above.
		waypoints.gameObject.Add<RCCAIWaypointsContainer>(c => c.waypoints = waypoints.Cast<Transform>().ToList());
		var checkpoints = new List<Transform>();
		// Four checkpoints, one on each side of the rectangle, named Checkpoint1 to Checkpoint4
		// from the list's count. The flag picks the box: true gives 30 along x and 4 along z,
		// across the straights that run along z; false gives the turned box across the top and
		// bottom sides.
		foreach (var p in new[] { (0, 20, true), (w / 2, 200, false), (w, 100, true), (w / 2, 0, false) })
		{
			GameObject cp = Obj("Checkpoint" + (checkpoints.Count + 1), null, p.Item1, 0, p.Item2);
			cp.Add<BoxCollider>(b => { b.isTrigger = true; b.size = p.Item3 ? new Vector3(30, 5, 4) : new Vector3(4, 5, 30); });
			cp.Add<checkpoint>();
			checkpoints.Add(cp.transform);
		}
		// Three laps; the finish-line list starts empty.
		Obj("CheckPointData").Add<CheckPointData>(d => { d.checkPointArray = checkpoints; d.lap = 3; d.setFinishLine = new List<GameObject>(); });

		// Short effects with duration 1 for hits and traps; the car effects below use 1000.
		GameObject hit = Effect("CFX_Hit", 1), glue = Effect("CFX_Glue", 1), ice = Effect("CFX_Ice", 1), rockFx = Effect("CFX_Rock", 1);
		// Trap effect times: Glue 3, Ice 5, Electric 3, Rock and Barrier 0. Every trap gets the
		// same glue and ice effects, and this list order is the order ItemManager receives.
		var items = new List<GameObject> { Trap("Glue", 3, glue, ice), Trap("Ice", 5, glue, ice), Trap("Electric", 3, glue, ice), Trap("Rock", 0, glue, ice), Trap("Barrier", 0, glue, ice) };
		// Index 3 is the Rock trap: only it gets the Rock tag and a RockTrap with its own effect.
		items[3].tag = "Rock";
		items[3].Add<RockTrap>(r => r.effectRock = rockFx);
		Obj("ItemManager").Add<ItemManager>(m => m.itemPrf = items);
		// Six item boxes 3.5 up. Three sit across the x 0 side at x -7, 0 and 7, z 80. Three sit
		// across the x w side at z 120, which for Track1 is x 73, 80 and 87.
		foreach (var p in new[] { (-7, 80), (0, 80), (7, 80), (w - 7, 120), (w, 120), (w + 7, 120) })
		{
			GameObject box = Obj("ItemBox", null, p.Item1, 3.5f, p.Item2);
			box.Add<BoxCollider>(b => { b.isTrigger = true; b.size = new Vector3(3, 3, 3); });
			Obj("Point light", box.transform, 0, 2);
			box.Add<ItemBox>(b => { b.cfxHit = hit; b.rotateSpeed = 90; });
		}

		GameObject balloon = Engine.Prefab(Balloon());
		// These are the keys Car reads. Each must be present, because the dictionary indexer
		// throws KeyNotFoundException on a missing key.
		var car = new Dictionary<string, GameObject>
		{
			{ "barrier", Effect("CFX_Barrier", 1000) }, { "glue", Effect("CFX_GlueOnCar", 1000) },
			{ "ice", Effect("CFX_IceOnCar", 1000) }, { "elec", Effect("CFX_Elec", 1000) }, { "balloon", balloon }
		};
		// One car prefab per car id, without the AI controller. The local car below reuses the
		// first id with the AI controller and stays inactive, 3.5 up.
		List<GameObject> carPrefabs = CarIds().Select(id => Engine.Prefab(Car(id, car, false))).ToList();
		GameObject local = Car(CarIds().First(), car, true);
		local.name = "LocalCar";
		local.transform.position = new Vector3(0, 3.5f, 0);
		local.SetActive(false);
		Transform slots = Obj("StartPositions").transform;
		// Start1 and Start2 sit 6 apart at height 3.5; Start3 and Start4 stay at the
		// StartPositions origin.
		var starts = new List<Transform> { Obj("Start1", slots, 0, 3.5f, 0).transform, Obj("Start2", slots, 6, 3.5f, 0).transform, Obj("Start3", slots).transform, Obj("Start4", slots).transform };
		// Four ad boards on alternating sides: odd i at x -15, even i at x w + 15, at z 50, 100,
		// 150 and 200.
		var ads = Enumerable.Range(1, 4).Select(i => Obj("AdBoard" + i, null, i % 2 == 0 ? w + 15 : -15, 5, 50 * i).Add<MeshRenderer>()).ToList<MeshRenderer>();
		// HostInit creates a HostParseController. This builds one only when none exists, as when a
		// track scene is the first one loaded, and gives it this track's four ad textures.
		if (Object.FindObjectOfType<HostParseController>() == null)
			Obj("HostParseController").Add<HostParseController>(p =>
			{
				p.TextureDummy = BlankTexture("TextureDummy");
				p.dicAdsTrack[number] = Enumerable.Range(1, 4).Select(i => BlankTexture("Ad" + i)).ToList();
			});
		Obj("HostGamePlayController").Add<HostGamePlayController>(g =>
		{
			g.trackNumber = number;
			g.carPFList = carPrefabs;
			g.startCarPosList = starts;
			g.localCar = local.GetComponent<CarScript>();
			// Four colours, red, blue, green and yellow, as many as the start positions.
			g.listColor = new List<Color> { new Color(1, 0, 0, 1), new Color(0, 0, 1, 1), new Color(0, 1, 0, 1), new Color(1, 1, 0, 1) };
			g.meshAdsList = ads;
			g.aiPicture = BlankTexture("AIPicture");
		});
		Obj("HostCarController").Add<HostCarController>();
		GameObject sfx = Obj("SFXController");
		sfx.Add<AudioSource>();
		sfx.Add<SFXController>(s =>
		{
			s.countDownSec = Clip("countdown_sec"); s.startrace = Clip("start_race"); s.barriersfx = Clip("barrier");
			s.shocksfx = Clip("shock"); s.gluesfx = Clip("glue"); s.icesfx = Clip("ice");
		});
		Obj("ParseSubmit").Add<ParseSubmit>();
		GameObject debug = Obj("Debug");
		debug.Add<Cheat>();
		debug.Add<Pauser>();
	}

	/// <summary>
	/// Car ids in CarConfig order. The locker-room sprites, the car prefabs and the local car all
	/// follow this order.
	/// </summary>
	static IEnumerable<string> CarIds() { return (Local.GetConfig(typeof(CarConfig)) as CarConfig).cars.Select(c => c.Id); }

	/// <summary>
	/// Shared by the locker room and the tracks. It builds a Notes panel whose moveIn and zoomIn
	/// states last 3 and fall back to Idle, then a FadeBlack picture created after it as the later
	/// sibling.
	/// </summary>
	static void NotesAndFade(Transform canvas)
	{
		GameObject notes = UI("Notes", canvas);
		Animator anim = notes.Add<Animator>();
		anim.AddState("Idle");
		anim.AddState("moveIn", 3, "Idle", new NotesMoveInState());
		anim.AddState("zoomIn", 3, "Idle", new NotesZoomInState());
		anim.AddTrigger("moveIn", "moveIn");
		anim.AddTrigger("zoomIn", "zoomIn");
		notes.Add<Notes>(n =>
		{
			n.Bg = Picture("NoteBg", notes.transform, Blank("note_bg"));
			n.noteImage = Picture("NoteImage", notes.transform);
			n.text = Label("NoteText", notes.transform);
			n.text.gameObject.Add<LayoutElement>();
			n.firstSelectRace = Blank("firstSelectRace"); n.countdownTenMin = Blank("countdownTenMin"); n.timeout = Blank("timeout");
			n.connecting = Blank("connecting"); n.connected = Blank("connected"); n.waitingForPlayer = Blank("waitingForPlayer"); n.ready = Blank("ready");
		});
		Picture("FadeBlack", canvas, Blank("black")).gameObject.Add<FadeBlack>();
	}

	/// An effect prefab: a particle system alive for `seconds`, removed by DestroyEffect when it ends.
	static GameObject Effect(string name, float seconds)
	{
		GameObject go = Obj(name);
		// The particle system's duration is the seconds argument.
		go.Add<ParticleSystem>(p => p.duration = seconds);
		go.Add<Renderer>();
		go.Add<SetParticleSortingLayer>(s => s.sortingLayerName = "Effect");
		go.Add<DestroyEffect>();
		return Engine.Prefab(go);
	}

	static GameObject Trap(string name, float effectTime, GameObject glue, GameObject ice)
	{
		GameObject go = Obj(name);
		// A 3 by 2 by 3 trigger box.
		go.Add<BoxCollider>(b => { b.isTrigger = true; b.size = new Vector3(3, 2, 3); });
		go.Add<Traps>(t => { t.effectTime = effectTime; t.cfxGlue = glue; t.cfxIce = ice; });
		return Engine.Prefab(go);
	}

	static GameObject Balloon()
	{
		// A UI object. Track turns it into a prefab and hands it to every car as balloonPf.
		GameObject go = UI("Balloon");
		Transform t = go.transform;
		go.Add<BalloonScript>(b =>
		{
			b.bg = Picture("BalloonBg", t, Blank("balloon_bg"));
			b.arrow = Picture("Arrow", t, Blank("balloon_arrow"), 0, -40);
			b.profileImg = Picture("Profile", t, Blank("profile_default"));
			b.bgItem = Picture("ItemBg", t, Blank("item_bg"), 50);
			b.itemImg = Picture("Item", t, null, 50);
			b.defaultPic = Blank("item_default"); b.gluePic = Blank("item_glue"); b.icePic = Blank("item_ice");
			b.elecPic = Blank("item_elec"); b.rockPic = Blank("item_rock"); b.barrierPic = Blank("item_barrier");
		});
		return go;
	}

	/// A car named by its id; the local test car also has the computer driver.
	static GameObject Car(string id, Dictionary<string, GameObject> parts, bool ai)
	{
		GameObject go = Obj(id);
		// Every car, both the prefabs and the local car, carries the Player tag.
		go.tag = "Player";
		go.Add<BoxCollider>(b => b.size = new Vector3(2, 1.5f, 4));
		// Only the local car gets RCCAICarController, added ahead of the car controller.
		if (ai) go.Add<RCCAICarController>();
		go.Add<RCCCarControllerV2>();
		go.Add<MovementCarControl>();
		go.Add<ScoreData>();
		go.Add<Laps>();
		go.Add<CarScript>(c =>
		{
			// parts must hold the balloon, barrier, glue, ice and elec keys, as the dictionary
			// built in Track does.
			c.id = id; c.balloonPf = parts["balloon"];
			c.cfxBarrier = parts["barrier"]; c.cfxGlue = parts["glue"]; c.cfxIce = parts["ice"]; c.cfxElec = parts["elec"];
		});
		return go;
	}
}
