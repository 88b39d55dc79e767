// The sample scenes: SocketTest (the socket test panels) and Sample2D.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
	/// <summary>
	/// Maps each sample scene's name to the method that lays it out; RegisterAll in Scenes.cs calls
	/// this along with the phone and host registrations.
	/// </summary>
	static void RegisterSamples()
	{
		Engine.RegisterScene("SocketTest", SocketTest);
		Engine.RegisterScene("Sample2D", Sample2D);
	}

	static void SocketTest()
	{
		// autoConnect true overrides SocketObject's default of false, so the SocketIOComponent
		// connects to the GameServerUrl address by itself.
		SocketObject(null, autoConnect: true);
		Text label = Label("TextForTest", UI("Canvas").transform);
		GameObject panels = Obj("TestPanels");
		// The lambda hands the label created just above to the TestControlCar, so the label has to
		// be made before this line.
		panels.Add<TestControlCar>(t => { t.UserName = "Tester"; t.textForTest = label; });
		panels.Add<TestSocketIO>();
	}

	// The 2D world lies on the XY plane: ground from x -10 to 10 under the hero, a pool left of it, the sea below.
	static void Sample2D()
	{
		// The explosion effect comes first because the rocket prefab below takes it as its
		// explosion.
		GameObject boom = Effect("explosion");
		GameObject bomb = Obj("bomb");
		bomb.Add<Bomb>(b => b.boom = Clip("bomb"));
		Engine.Prefab(bomb);
		GameObject rocket = Obj("rocket");
		rocket.Add<Rigidbody2D>();
		rocket.Add<Rocket>(r => r.explosion = boom);
		rocket.Add<BoxCollider2D>(c => { c.isTrigger = true; c.size = new Vector2(0.4f, 0.2f); });
		Engine.Prefab(rocket);

		// CameraFollow.Awake finds its target by the "Player" tag, so the hero must carry this tag
		// before the camera wakes.
		GameObject hero = Tagged("hero", "Player", 0, 0);
		hero.Add<BoxCollider2D>();
		Animator anim = hero.Add<Animator>();
		anim.AddState("Idle");
		anim.AddState("Shoot", 0.2f, "Idle");
		anim.AddTrigger("Shoot", "Shoot");
		hero.Add<PlayerControl>(p => p.taunt = Clip("taunt"));
		// LayBombs clones this Bomb component each time B is pressed; the Bomb was added to the
		// bomb object above, otherwise GetComponent would give null here.
		hero.Add<LayBombs>(l => l.bomb = bomb.GetComponent<Bomb>());
		GameObject gun = Obj("Gun", hero.transform, 0.5f, 0);
		gun.Add<AudioSource>(a => a.clip = Clip("bazooka"));
		gun.Add<Gun>(g => g.rocket = rocket.GetComponent<Rigidbody2D>());

		Tagged("ground", "ground", 0, -1).Add<BoxCollider2D>(c => c.size = new Vector2(20, 1));
		GameObject splash = Effect("splash");
		foreach (GameObject water in new[] { Obj("Water", null, -16, 0), Obj("Sea", null, 0, -8) })
		{
			// The lambda sizes each trigger by name: Sea gets 60 by 10, and the pool gets 12 by 4,
			// so centred at x -16 it spans x -22 to -10 and ends where the ground starts.
			water.Add<BoxCollider2D>(c => { c.isTrigger = true; c.size = water.name == "Sea" ? new Vector2(60, 10) : new Vector2(12, 4); });
			water.Add<Remover>(r => r.splash = splash);
		}

		GameObject crate = Obj("bombCrate", null, -5, 6);
		// The crate starts at y 6 falling at 2 units per second, and gravity then speeds it up.
		crate.Add<Rigidbody2D>(r => r.velocity = new Vector2(0, -2));
		crate.Add<BoxCollider2D>();
		Animator crateAnim = crate.Add<Animator>();
		crateAnim.AddState("Floating");
		crateAnim.AddState("Landing");
		crateAnim.AddTrigger("Land", "Landing");
		GameObject pickup = Tagged("crate", "BombPickup", 0, 0);
		// worldPositionStays false makes the pickup's 0, 0 a local position, so it sits on the
		// crate and moves with it.
		pickup.transform.SetParent(crate.transform, false);
		pickup.Add<BoxCollider2D>(c => c.isTrigger = true);
		pickup.Add<BombPickup>(b => b.pickupClip = Clip("bombCollect"));
		pickup.Add<Bomb>(b => b.boom = Clip("bomb"));

		GameObject spawner = Obj("EnemySpawner", null, 4, 0);
		// With Enemy.Hurt taking one HP per hit, enemy1 dies on the second hit and enemy2 on the
		// first.
		spawner.Add<Spawner>(s => s.enemies = new[] { Enemy("enemy1", 2), Enemy("enemy2", 1) });
		Obj("SpawnEffect", spawner.transform).Add<ParticleSystem>();

		GameObject health = Tagged("HealthBar", "HealthBar", 0, 1);
		health.Add<FollowPlayer>(f => f.offset = new Vector3(0, 1, 0));
		health.Add<Image>(i => i.sprite = Blank("Health"));
		// z -10 puts the camera in front of the XY plane, and CameraFollow keeps that z while it
		// follows on x and y.
		GameObject cam = Tagged("Main Camera", "MainCamera", 0, 0, -10);
		cam.Add<Camera>();
		cam.Add<CameraFollow>();
		cam.Add<Pauser>();
		GameObject score = Obj("Score", null, 0.5f, 0.95f);
		score.Add<GUIText>();
		score.Add<Score>();
		GameObject shadow = Obj("ScoreShadow");
		shadow.Add<GUIText>();
		shadow.Add<ScoreShadow>(s => s.guiCopy = score);
	}

	/// <summary>
	/// Makes an object with no parent, then sets its tag; Unity throws when the tag is not in the
	/// project's tag list.
	/// </summary>
	static GameObject Tagged(string name, string tag, float x, float y, float z = 0)
	{
		GameObject go = Obj(name, null, x, y, z);
		go.tag = tag;
		return go;
	}

	/// <summary>
	/// Builds an Enemy-tagged object with a collider and the given HP, and answers what
	/// Engine.Prefab returns for it.
	/// </summary>
	static GameObject Enemy(string name, int hp)
	{
		GameObject go = Tagged(name, "Enemy", 0, 0);
		go.Add<BoxCollider2D>();
		go.Add<Enemy>(e => e.HP = hp);
		return Engine.Prefab(go);
	}

	// A one-second particle effect that removes itself.
	static GameObject Effect(string name)
	{
		GameObject go = Obj(name);
		go.Add<ParticleSystem>();
		go.Add<DestroyEffect>();
		return Engine.Prefab(go);
	}
}
