// The phone's scenes: Init, Title, Lobby, Waiting, Mobile.
using System.Collections.Generic;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
	/// <summary>
	/// Offset for hidden panels. 10000 is beyond the 5000 that Program.OnScreen uses, so a panel at
	/// y Off, and everything under it, counts as off screen until its controller moves it.
	/// </summary>
	const float Off = 10000;

	/// <summary>
	/// Registers the five phone scenes; Program maps the argument phone, or no argument, to Init.
	/// </summary>
	static void RegisterPhone()
	{
		Engine.RegisterScene("Init", Init);
		Engine.RegisterScene("Title", Title);
		Engine.RegisterScene("Lobby", Lobby);
		Engine.RegisterScene("Waiting", Waiting);
		Engine.RegisterScene("Mobile", Mobile);
	}

	static RectTransform Panel(string name, Transform parent, float x = 0, float y = 0)
	{
		// The cast holds because UI adds a RectTransform to every object it makes.
		return (RectTransform)UI(name, parent, x, y).transform;
	}

	/// A press-and-release button: EventTrigger pointer down and up.
	static EventTrigger HoldBtn(string name, Transform parent, UnityAction down, UnityAction up, float x = 0, float y = 0)
	{
		// The button gets no click listener. It acts only through the EventTrigger, calling down
		// on press and up on release.
		EventTrigger trigger = Btn(name, parent, null, x, y).gameObject.Add<EventTrigger>();
		trigger.pointerDown.AddListener(down);
		trigger.pointerUp.AddListener(up);
		return trigger;
	}

	static RectTransform List(string name, Transform parent)
	{
		GameObject go = UI(name, parent);
		// Content object for the scroll views; the layout group stacks the rows placed under it.
		go.Add<VerticalLayoutGroup>();
		return (RectTransform)go.transform;
	}

	static Slider Bar(string name, Transform parent) { return UI(name, parent).Add<Slider>(); }

	/// <summary>
	/// clip may stay null, as it does for the SFX source.
	/// </summary>
	static AudioSource Source(string name, Transform parent, AudioClip clip = null) { return Obj(name, parent).Add<AudioSource>(a => a.clip = clip); }

	static AnimatorState State(Animator anim, string name, Vector3 pose, float length = 0, string next = null, params StateMachineBehaviour[] behaviours)
	{
		// Poses the object for that state and returns the state, so callers can set more on it,
		// such as EventMethod.
		AnimatorState state = anim.AddState(name, length, next, behaviours);
		state.Pose = pose;
		return state;
	}

	// Objects kept by DontDestroyOnLoad live here only.
	static void Init()
	{
		// The manager carries the client controllers and the socket object.
		GameObject manager = Obj("Manager");
		manager.Add<ClientController>();
		manager.Add<ClientParseController>();
		SocketObject(manager.transform);

		GameObject popup = UI("Popup", UI("PopupCanvas").transform);
		// The popup panel starts at y Off. PopupController exists before the OK button is made,
		// because the button's listener is that controller's Close method.
		RectTransform panel = Panel("PopupPanel", popup.transform, 0, Off);
		PopupController pc = popup.Add<PopupController>(p => { p.panelRectTrf = panel; p.popupText = Label("PopupText", panel); });
		Btn("PopupOkButton", panel, pc.Close, 0, -100);

		GameObject sound = Obj("SoundManager");
		AudioClip bgm = Clip("bgm");
		sound.Add<ClientSoundManager>(s =>
		{
			// The BGM source gets the bgm clip, and the same clip is kept as bgmClip; the SFX
			// source starts with none.
			s.audioBMG = Source("BGM", sound.transform, bgm);
			s.audioSFX = Source("SFX", sound.transform);
			s.bgmClip = bgm;
			s.joyButtonClip = Clip("joy_button");
			s.openDoorClip = Clip("open_door");
			s.pickItemClip = Clip("pick_item");
			s.useItemClip = Clip("use_item");
		});

		GameObject scanner = Obj("VuforiaScanner");
		// The AR camera is a child of the scanner and is handed to VuforiaScanner.
		scanner.Add<VuforiaScanner>(v => v.vuforiaCam = Obj("ARCamera", scanner.transform).Add<Camera>());

		Obj("InitController").Add<InitController>();
		// The splash picture has a Canvas of its own.
		Picture("Splash", UI("Canvas").transform, Blank("Splash"));
	}

	static void Title()
	{
		Transform c = UI("Canvas").transform;
		Picture("TitleBackground", c, Blank("TitleBackground"));
		Obj("TitleCar", null, 0, 0, 5).Add<RotateCarScript>();
		// TitleController is added first and its fields set afterwards, because the buttons need
		// its LogIn and OpenUrl methods as listeners.
		TitleController title = Obj("TitleController").Add<TitleController>();
		title.loginBT = Btn("LoginButton", c, title.LogIn, 0, -200);
		// The login button starts inactive.
		title.loginBT.gameObject.SetActive(false);
		// The old version popup starts at y Off, with its text and update button inside it.
		title.oldVersionPopupRectTrf = Panel("OldVersionPopup", c, 0, Off);
		Label("OldVersionText", title.oldVersionPopupRectTrf, "A new version is out. Please update the game.");
		Btn("UpdateButton", title.oldVersionPopupRectTrf, title.OpenUrl, 0, -100);
		title.rootPanel = Panel("RootPanel", c);
		Label("RootText", title.rootPanel, "This device is rooted. The game can't run on it.");
		// The root panel starts inactive, not moved away.
		title.rootPanel.gameObject.SetActive(false);
		title.loadingRectTrf = Panel("Loading", c);
		Label("LoadingText", title.loadingRectTrf, "Loading...");
		title.blackImg = Picture("Black", c, Blank("Black"), 0, Off);
		// Color.clear makes the black image transparent, and Program.Show leaves out images whose
		// alpha is zero.
		title.blackImg.color = Color.clear;
	}

	static void Lobby()
	{
		Transform c = UI("Canvas").transform;
		GameObject chat = Obj("ChatController");
		chat.Add<ClientChatParseController>();
		chat.Add<ClientParseChatHistoryController>();

		// The camera's animation event ShowLeaderboard reaches LobbyController on the camera.
		GameObject cam = Obj("Main Camera", null, 0, 1, -10);
		cam.Add<Camera>();
		// LobbyController shares the camera object with its Camera and Animator, and cameraAnim is
		// the same Animator as camAnim.
		LobbyController lobby = cam.Add<LobbyController>();
		Animator camAnim = lobby.cameraAnim = cam.Add<Animator>();
		// Camera path: Start is at z -10, and each To state lasts 1 and leads on to its view.
		// SelectCar is at x 0, Leaderboard 6 to the right and QR 6 to the left.
		State(camAnim, "Start", new Vector3(0, 1, -10));
		State(camAnim, "ToSelectCar", new Vector3(0, 1, -7), 1, "SelectCar");
		State(camAnim, "SelectCar", new Vector3(0, 1, -5), 0, null, new SelectCarAnimationScript());
		State(camAnim, "ToLeaderboard", new Vector3(3, 1, -5), 1, "Leaderboard");
		State(camAnim, "Leaderboard", new Vector3(6, 1, -5)).EventMethod = "ShowLeaderboard";
		State(camAnim, "ToQR", new Vector3(-3, 1, -5), 1, "QR");
		State(camAnim, "QR", new Vector3(-6, 1, -5), 0, null, new QRAnimation());
		// Three triggers lead back to ToSelectCar, one each from Start, Leaderboard and QR; the
		// next two leave SelectCar.
		foreach (string t in new[] { "fromStartToSelectCar", "fromLeaderboardToSelectCar", "fromQRToSclectCar" }) camAnim.AddTrigger(t, "ToSelectCar");
		camAnim.AddTrigger("fromSelectCarToLeaderboard", "ToLeaderboard");
		camAnim.AddTrigger("fromSclectCarToQR", "ToQR");

		GameObject door = Obj("Door", null, 0, 0, -8);
		Animator doorAnim = lobby.doorAnim = door.Add<Animator>();
		State(doorAnim, "Closed", new Vector3(0, 0, -8));
		// The door opens by rising from y 0 to 5, and the trigger open enters Open.
		State(doorAnim, "Open", new Vector3(0, 5, -8), 0, null, new LobbyDoorAnimationScript());
		doorAnim.AddTrigger("open", "Open");

		// Car models: their names are the car ids of CarConfig.
		GameObject cars = Obj("CarGroup");
		// SelectAndRotateCarScript gets the group itself; its car list is filled below in config
		// order.
		SelectAndRotateCarScript carScript = cars.Add<SelectAndRotateCarScript>(s => s.carGroups = cars);
		foreach (CarData data in (Local.GetConfig(typeof(CarConfig)) as CarConfig).cars)
		{
			// Each car is a child named by its id, with an ad board child 1 up whose renderer goes
			// to that car's CarAdsScript.
			GameObject car = Obj(data.Id, cars.transform);
			car.Add<MeshRenderer>();
			MeshRenderer ad = Obj("AdBoard", car.transform, 0, 1, 0).Add<MeshRenderer>();
			car.Add<CarAdsScript>(a => a.meshRenList.Add(ad));
			carScript.carObjList.Add(car);
		}

		// The car selection panel starts off screen. Its controller gets the panel, a count label
		// and four sliders.
		RectTransform select = Panel("SelectCarPanel", c, 0, Off);
		SelectCarUIController ui = select.gameObject.Add<SelectCarUIController>(u =>
		{
			u.panelRectTrf = select;
			u.amountCarText = Label("CarCount", select, "", 0, 300);
			u.speedSld = Bar("SpeedSlider", select);
			u.accSld = Bar("AccSlider", select);
			u.handSld = Bar("HandlingSlider", select);
			u.breakSld = Bar("BrakeSlider", select);
		});
		// DragArea is where Program's drag command lands; DragRotateCarScript turns the whole car
		// group.
		UI("DragArea", select).Add<DragRotateCarScript>(d => d.carGroup = cars);
		Btn("PrevCarButton", select, carScript.PrevCar, -500);
		Btn("NextCarButton", select, carScript.NextCar, 500);
		// Holding a rotate button turns the cars, and releasing it calls StopRotate.
		HoldBtn("RotateLeftButton", select, carScript.RotateLeft, carScript.StopRotate, -300, -250);
		HoldBtn("RotateRightButton", select, carScript.RotateRight, carScript.StopRotate, 300, -250);
		// Play leads to the QR view; the top-right button leads to the leaderboard.
		Btn("PlayButton", select, lobby.MoveCameraFromSclectCarToQR, 0, -300);
		Btn("LeaderboardButton", select, lobby.MoveCameraFromSelectCarToLeaderboard, 500, 300);
		RectTransform mail = Panel("Mail", c, 560, 320);
		Picture("MailIcon", mail, Blank("MailIcon"));
		// The mail badge starts at y Off, under the mail icon at (560, 320).
		RectTransform badge = Panel("MailNoti", mail, 0, Off);
		mail.gameObject.Add<MailNotiController>(m => { m.groupRectTrf = badge; m.notiText = Label("MailNotiText", badge); });

		LeaderboardPanel(c, lobby);
		ChatPanel(c);

		RectTransform qr = Panel("QRPanel", c, 0, Off);
		qr.gameObject.Add<WebCamDecoder>();
		QRCodeDecodeController qrc = qr.gameObject.Add<QRCodeDecodeController>(q =>
		{
			q.rectTrf = qr;
			q.bgCameraImg = Picture("CameraBackground", qr, Blank("CameraBackground"));
			q.cameraRawImg = UI("CameraImage", qr).Add<RawImage>();
		});
		Label("QRHint", qr, "Scan the QR code on the big screen", 0, 300);
		// Skip and back come after the QR controller, since they use its methods.
		Btn("SkipButton", qr, qrc.Skip, 300, -300);
		Btn("QRBackButton", qr, qrc.Back, -300, -300);

		RectTransform loading = Panel("Loading", c, 0, Off);
		// The loading panel starts off screen, and LoadingScript gets the panel's own
		// RectTransform.
		loading.gameObject.Add<LoadingScript>(l => l.rectTrf = loading);
		Label("LoadingText", loading, "Loading...");
		lobby.blackImg = Picture("Black", c, Blank("Black"));
		// Unlike the one in Title, the lobby's black image starts opaque and on screen.
		lobby.blackImg.color = Color.black;
	}

	static void LeaderboardPanel(Transform c, LobbyController lobby)
	{
		// The row is laid out as a template, made a prefab, and given to TopManager as userInfoPF.
		GameObject row = UI("UserRow");
		row.Add<Image>(i => i.sprite = Blank("RowBackground"));
		SocialUserInfoScript info = row.Add<SocialUserInfoScript>();
		info.profileImg = Picture("Picture", row.transform, null, -200);
		info.nameText = Label("Name", row.transform);
		info.scoreText = Label("Score", row.transform, "", 200);
		info.highlightTex = BlankTexture("RowHighlight");
		// Each row's chat button calls that row's own SocialUserInfoScript.
		info.chatBT = Btn("ChatButton", row.transform, info.Chat, 300);
		info.notiGroupRectTrf = Panel("Noti", row.transform, 0, Off);
		info.notiText = Label("NotiText", info.notiGroupRectTrf);
		Engine.Prefab(row);

		RectTransform board = Panel("LeaderboardPanel", c, 0, Off);
		TopManager top = board.gameObject.Add<TopManager>(t =>
		{
			t.panelRectTrf = board;
			t.userInfoPF = row;
			// Both scroll views share position (0, -50), and each has a List child as its content.
			t.topWorldScrollRect = UI("TopWorldScroll", board, 0, -50).Add<ScrollRect>();
			t.topWorldContentGroup = List("TopWorldContent", t.topWorldScrollRect.transform);
			t.topFriendScrollRect = UI("TopFriendScroll", board, 0, -50).Add<ScrollRect>();
			t.topFriendContentGroup = List("TopFriendContent", t.topFriendScrollRect.transform);
		});
		// The tab buttons use TopManager methods, so they are made after it.
		top.topWorldBT = Btn("TopWorldButton", board, top.OpenTopWorld, -200, 300);
		top.topFriendBT = Btn("TopFriendButton", board, top.OpenTopFriend, 200, 300);
		Btn("BackButton", board, lobby.MoveCameraFromLeaderboardToSelectCar, -500, 300);
		Btn("LogoutButton", board, top.Logout, 500, 300);
	}

	static void ChatPanel(Transform c)
	{
		GameObject msg = UI("ChatMessage");
		// The Text is added inside the lambda, so m.text is the message object's own Text. The
		// panel's chatMsgPF is this script, not the GameObject.
		ChatMessageScript msgScript = msg.Add<ChatMessageScript>(m => m.text = msg.Add<Text>());
		Engine.Prefab(msg);

		RectTransform panel = Panel("ChatPanel", c, 0, Off);
		ChatPanelManager chat = panel.gameObject.Add<ChatPanelManager>(m =>
		{
			m.chatMsgPF = msgScript;
			m.panelRectTrf = panel;
			m.scrollRect = UI("ChatScroll", panel).Add<ScrollRect>();
			m.contentRectTrf = List("ChatContent", m.scrollRect.transform);
			// The inactive parent starts at y Off, so anything placed under it counts as off
			// screen.
			m.inActiveParent = Panel("ChatInactive", panel, 0, Off);
			m.inputMsg = UI("ChatInput", panel, 0, -300).Add<InputField>();
		});
		// Send and close use ChatPanelManager methods and come after it.
		chat.SendBT = Btn("SendButton", panel, chat.SendText, 400, -300);
		Btn("ChatCloseButton", panel, chat.Close, 500, 300);
	}

	static void Waiting()
	{
		Transform c = UI("Canvas").transform;
		RectTransform select = Panel("SelectRacePanel", c, 0, Off);
		// One blank sprite per track, Track1 to Track3. The name textures below follow as
		// Track1Name to Track3Name.
		List<Sprite> races = new[] { "Track1", "Track2", "Track3" }.Select(n => Blank(n)).ToList();
		// Image A starts with Track1; image B sits 647 to the right with no sprite.
		Image a = Picture("RaceImageA", select, races[0]), b = Picture("RaceImageB", select, null, 647);
		select.gameObject.Add<MoveRaceAnimationScript>(m =>
		{
			m.imgList.AddRange(new[] { a, b });
			m.imgRectTrf.AddRange(new[] { a.rectTransform, b.rectTransform });
		});
		// The waiting panel is on screen from the start, while the race panel starts at y Off.
		RectTransform waiting = Panel("WaitingPanel", c);
		Label("WaitingText", waiting, "Waiting for the other drivers...");
		ClientSelectRaceController race = select.gameObject.Add<ClientSelectRaceController>(r =>
		{
			r.rectTrf = select;
			r.waitingRectTrf = waiting;
			r.raceList = races;
			r.raceNameList = races.Select(s => BlankTexture(s.name + "Name")).ToList();
			r.nameRaceImg = Picture("RaceNameImage", select, null, 0, -200);
		});
		// The play-now button sits on the waiting panel, and its RectTransform goes to the
		// controller.
		race.skipToPlayBTRectTrf = (RectTransform)Btn("PlayNowButton", waiting, race.PlayNow, 0, -200).transform;
		race.prevBT = Btn("PrevRaceButton", select, race.PrevRace, -500);
		race.nextBT = Btn("NextRaceButton", select, race.NextRace, 500);
	}

	static void Mobile()
	{
		Transform c = UI("Canvas").transform;
		// Game over moves the block in: the result panel over the controls.
		RectTransform result = Picture("ResultPanel", c, Blank("ResultPanel"), 0, Off).rectTransform;
		GameObject controller = Obj("Controller");
		// ClientCarController receives the result panel as its block.
		ClientCarController car = controller.Add<ClientCarController>(cc => cc.rectTrfBlock = result);
		// Pedals are on the right, accelerate at x 500 and brake at 300. Steering is on the left,
		// left at -500 and right at -300. All sit at y -200.
		Pad("AccButton", c, car, car.DownAcc, car.UpAcc, 500, -200);
		Pad("BrakeButton", c, car, car.DownBreak, car.UpBreak, 300, -200);
		Pad("LeftButton", c, car, car.DownLeft, car.UpLeft, -500, -200);
		Pad("RightButton", c, car, car.DownRight, car.UpRight, -300, -200);

		Button skill = Btn("SkillButton", c, car.Skill, 400, 100);
		ClientSkillButtonScript skillScript = skill.gameObject.Add<ClientSkillButtonScript>(s =>
		{
			s.itemImg = Picture("ItemIcon", skill.transform);
			// Item sprites in the order glue, ice, elec, rock, barrier.
			s.itemSprList = new[] { "glue", "ice", "elec", "rock", "barrier" }.Select(n => Blank(n)).ToList();
		});
		// The item icon starts inactive.
		skillScript.itemImg.gameObject.SetActive(false);
		// Added after car.Skill, so a click runs the skill before the icon is cleared.
		skill.onClick.AddListener(skillScript.ClearImg);

		Label("ResultTitle", result, "Game over", 0, 200);
		RectTransform endGame = Panel("EndGame", result, 0, 100);
		Label("EndGameText", endGame, "Final score");
		// MobileScore sits on the canvas. Its score label starts at 0, and its end-game group is
		// inside the result panel.
		MobileScore score = c.gameObject.Add<MobileScore>(m => { m.scoreTex = Label("ScoreText", c, "0", 0, 300); m.rectTrfEndGame = endGame; });
		Btn("CloseButton", result, score.CloseButton, -200, -200);
		Btn("ShareButton", result, score.FaceBookShareButton, 200, -200);
		Label("DevText", c, "dev", 0, -330).gameObject.Add<DevTextScript>();
	}

	/// A drive button: sends press and release, clicks, and keeps its held state (Mobile_touch_bt).
	static void Pad(string name, Transform c, ClientCarController car, UnityAction down, UnityAction up, float x, float y)
	{
		// HoldBtn has already wired down and up. A press then also calls SoundButton and
		// testtouchDown, in that order, and a release also calls testtouchUp.
		EventTrigger trigger = HoldBtn(name, c, down, up, x, y);
		Mobile_touch_bt touch = trigger.gameObject.Add<Mobile_touch_bt>();
		trigger.pointerDown.AddListener(car.SoundButton);
		trigger.pointerDown.AddListener(touch.testtouchDown);
		trigger.pointerUp.AddListener(touch.testtouchUp);
	}
}
