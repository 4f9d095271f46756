/*
 * Plays out whole enemy and boss encounters through EngineHost and asserts the states each enemy
 * passes through, along with its effects on the player, GameManager, DialogBox and scene. Level
 * builds the shared surroundings and fills the player, bone and boom fields that Zombie and Boss
 * then read, so it must run first inside BuildScene. Body, Hitbox, Shot and Zombie assemble
 * enemies from components, and Boss adds the further scene objects a boss fight needs. Until steps
 * frames at a nominal 30 per second until a condition holds or its budget runs out, and Hit
 * delivers damage as an OnHit message.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using S = Enemy.State;

public class EnemyTests {
	/// <summary>
	/// Set by Level and read by the builders and asserts. xunit makes a new instance per test, so
	/// each test fills them anew.
	/// </summary>
	GameObject player, bone, boom;
	HealthController playerHealth;

	/// <summary>
	/// One clip of 1 s for each name given, named as given.
	/// </summary>
	static AnimationClip[] A(params string[] names) { return names.Select(n => new AnimationClip(n, 1)).ToArray(); }

	static GameObject Obj(string name, Vector3 pos, Transform parent = null) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.position = pos;
		return g;
	}

	/// <summary>
	/// seconds is a budget counted at 30 steps per second by t, not by game time, so the default of
	/// 10 allows up to 300 steps. done is checked before each step and again for the result, so a
	/// condition that is already true costs no step.
	/// </summary>
	static bool Until(Func<bool> done, float seconds = 10) {
		for (float t = 0; t < seconds && !done(); t += 1 / 30f) EngineHost.Step();
		return done();
	}

	static void Hit(Component c, float damage) {
		// DontRequireReceiver keeps the send free of errors on objects without an OnHit handler.
		// The ray starts at the target, and the RaycastHit is empty.
		c.SendMessage("OnHit", new RayAndHit(new Ray(c.transform.position, Vector3.forward), new RaycastHit(), damage, 0), SendMessageOptions.DontRequireReceiver);
	}

	// what a level holds around its enemies: ground, GameManager, dialog box, the player, item and explosion prefabs
	void Level(float playerZ) {
		// The 300x1x300 box centred at y = -0.5 has its top at y = 0, below bodies placed at y =
		// 1.
		Obj("Ground", new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(300, 1, 300);
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("DialogBox").AddComponent<DialogBox>().text = new GameObject("Text").AddComponent<SpriteText>();
		player = Obj("Player", new Vector3(0, 1, playerZ));
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		player.AddComponent<CapsuleCollider>();
		playerHealth = player.AddComponent<HealthController>();
		// bone is the item killed enemies drop, and boom is an explosion prefab used by the tiny
		// boss test.
		bone = EngineHost.Prefab("Bone");
		bone.AddComponent<Rigidbody>();
		boom = EngineHost.Prefab("Boom");
	}

	// a shot that flies and hits what it meets
	static GameObject Shot(string name, float damage) {
		GameObject g = EngineHost.Prefab(name);
		g.AddComponent<Rigidbody>().useGravity = false;
		g.AddComponent<SphereCollider>().isTrigger = true;
		g.AddComponent<Projectile>().damage = damage;
		return g;
	}

	// an enemy's body: collider, rigidbody, health, animation, renderer
	static GameObject Body(GameObject g, float z) {
		// Every body starts at y = 1 on the line x = 0, so its distance to the player runs along
		// z.
		g.transform.position = new Vector3(0, 1, z);
		g.AddComponent<CapsuleCollider>();
		g.AddComponent<Rigidbody>();
		g.AddComponent<HealthController>();
		g.AddComponent<Animation>();
		g.AddComponent<Renderer>();
		return g;
	}

	// a trigger in front of the enemy that hits the player inside it
	static EnemyHitbox Hitbox(GameObject g) {
		// A child placed 1.5 ahead in z. With a depth of 4, the box reaches from 0.5 behind the
		// body to 3.5 in front of it.
		GameObject h = Obj("Hitbox", g.transform.position + new Vector3(0, 0, 1.5f), g.transform);
		BoxCollider box = h.AddComponent<BoxCollider>();
		box.size = new Vector3(2, 2, 4);
		box.isTrigger = true;
		return h.AddComponent<EnemyHitbox>();
	}

	/// <summary>
	/// Reads bone from Level, so it must be called after Level. Each animation role gets one clip,
	/// and the enemy is worth 10 points with move speed 4.
	/// </summary>
	EnemyController Zombie(GameObject g, float z) {
		EnemyController e = Body(g, z).AddComponent<EnemyController>();
		e.myRenderer = g.renderer;
		e.idle = A("idle");
		e.walk = A("walk");
		e.alert = A("alert");
		e.attack = A("attack");
		e.gethitFront = A("gethit");
		e.deathFront = A("death");
		e.attackHitbox = new[] { Hitbox(g) };
		e.items = new[] { bone };
		e.points = 10;
		e.moveSpeed = 4;
		return e;
	}

	[Fact]
	public void ZombiePatrolsAlertsChasesAttacksGetsHitDiesDropsItemsAndFades() {
		EngineHost.Reset();
		EnemyController z = null;
		EngineHost.BuildScene(() => { Level(0); z = Zombie(new GameObject("Zombie"), 25); });
		// With the player 25 units away the zombie patrols but is still at z 25 to one decimal
		// after 1 s.
		EngineHost.Run(1);
		Assert.Equal(S.PATROL, z.state);
		Assert.Equal(25, z.transform.position.z, 1);
		// At z 12 the player is 13 units off, close enough to raise ALERT and then CHASE.
		player.transform.position = new Vector3(0, 1, 12);
		Assert.True(Until(() => z.state == S.ALERT));
		Assert.True(Until(() => z.state == S.CHASE));
		// A 10-point hit switches it to GETHIT on the next step, and chasing resumes within 1.1 s.
		Hit(z, 10);
		EngineHost.Step();
		Assert.Equal(S.GETHIT, z.state);
		Assert.True(Until(() => z.state == S.CHASE, 1.1f));
		Assert.True(Until(() => playerHealth.health < 100));
		// By the time the player is hurt, the zombie has come within 5 units of the player at z
		// 12.
		Assert.True(z.transform.position.z < 17);
		// 1000 damage kills it at once: 10 points scored, a bone dropped, and the body gone within
		// 3 s.
		Hit(z, 1000);
		EngineHost.Step();
		Assert.Equal(S.DEATH, z.state);
		Assert.Equal(10, GameManager.Instance.points);
		Assert.NotNull(GameObject.Find("Bone(Clone)"));
		Assert.True(Until(() => z == null, 3));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void GunnerZombieShootsThePlayerInRange() {
		EngineHost.Reset();
		EnemyController z = null;
		RangedWeapon gun = null;
		EngineHost.BuildScene(() => {
			Level(0);
			SceneManager sm = new GameObject("SceneManager").AddComponent<SceneManager>();
			sm.enabled = false;
			sm.weaponCount = sm.gameObject.AddComponent<SpriteText>();
			z = Zombie(new GameObject("Gunner"), 9);
			z.alert = new AnimationClip[0];
			// At z 9 with attackRange 10 the player is in range from the start, and the empty
			// alert list leaves no alert clip to play.
			z.attackRange = 10;
			z.gun = gun = Obj("Gun", new Vector3(0, 1.5f, 9), z.transform).AddComponent<RangedWeapon>();
			gun.fxObject = Obj("Muzzle", new Vector3(0, 1.5f, 8), gun.transform).transform;
			// projectile is private on RangedWeapon, so the 1-damage bullet prefab is set by
			// reflection.
			typeof(RangedWeapon).GetField("projectile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gun, Shot("Bullet", 1));
			new GameObject("WeaponManager").AddComponent<WeaponManager>().activeWeapon = gun;
		});
		Assert.True(Until(() => GameObject.Find("Bullet(Clone)") != null));
		Assert.Equal(S.ATTACK, z.state);
		// One bullet takes the player from 100 to 99, and the gun's contents read 99.
		Assert.True(Until(() => playerHealth.health == 99, 1));
		Assert.Equal(99, gun.contents);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void GeneratorsSpawnEnemiesThatChaseAtOnceAndKillThem() {
		EngineHost.Reset();
		EnemyGeneratorManager gen = null;
		EngineHost.BuildScene(() => {
			Level(0);
			gen = new GameObject("Generators").AddComponent<EnemyGeneratorManager>();
			// The prefab is built at z 0 but spawns at the point at z 50. spawnDelay, speed and
			// scale are expected to apply to what spawns.
			gen.enemyPrefabs = new[] { Zombie(EngineHost.Prefab("Zombie"), 0).gameObject };
			gen.spawnPoints = new[] { Obj("Spawn", new Vector3(0, 1, 50)).transform };
			gen.spawnDelay = 1;
			gen.speed = 2;
			gen.scale = 1.5f;
		});
		// Generators start disabled, so nothing spawns in the first 2 s.
		EngineHost.Run(2);
		Assert.Null(GameObject.Find("Zombie(Clone)"));
		gen.EnableGenerators(true);
		EngineHost.Run(1.1f);
		EnemyController z = GameObject.Find("Zombie(Clone)").GetComponent<EnemyController>();
		EngineHost.Run(1);
		Assert.Equal(S.CHASE, z.state);
		// moveSpeed 8 is the prefab's 4 times speed 2. The spawn chases at once and is already
		// past z 49 by 2.1 s.
		Assert.Equal(8, z.moveSpeed);
		Assert.Equal(1.5f, z.transform.localScale.x);
		Assert.True(z.transform.position.z < 49);
		gen.EnableGenerators(false);
		// KillEnemies puts the live enemy in DEATH on the next step, and 3 s later no
		// EnemyController is left in the scene.
		gen.KillEnemies();
		EngineHost.Step();
		Assert.Equal(S.DEATH, z.state);
		EngineHost.Run(3);
		Assert.Empty(UnityEngine.Object.FindSceneObjectsOfType(typeof(EnemyController)));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ExplodingZombieSelfDestructsNearThePlayer() {
		EngineHost.Reset();
		EnemyController z = null;
		EngineHost.BuildScene(() => {
			Level(0);
			z = Zombie(new GameObject("Bomber"), 10);
			z.alert = new AnimationClip[0];
			// With doExplode set, the hit that hurts the player must come with the bomber in DEATH
			// and an explosion carrying a range-5 DamageRadius spawned.
			z.doExplode = true;
			z.explosion = EngineHost.Prefab("Explosion");
			z.explosion.AddComponent<DamageRadius>().range = 5;
			z.attackHitbox[0].damage = 30;
		});
		Assert.True(Until(() => playerHealth.health < 100));
		Assert.Equal(S.DEATH, z.state);
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TinyBossIntroDefeatDialogAndRetreatCallTheBoss() {
		EngineHost.Reset();
		EnemyController tiny = null;
		BossController boss = null;
		ExplodingMachine machine = null;
		EngineHost.BuildScene(() => {
			Level(0);
			tiny = Zombie(new GameObject("Prefab_Tiny_Niklas"), 8);
			// INTRO shows the tiny start dialog, while the Niklas boss, built HIDDEN, stays
			// inactive.
			tiny.stateNext = S.INTRO;
			tiny.intro = A("laugh");
			tiny.deadIdleFront = A("lie");
			tiny.explosion = boom;
			// After defeat, tiny retreats to the Lair point and then calls retreatObject, the
			// boss. The machine goes off with boom as well.
			tiny.retreatPoint = Obj("Lair", new Vector3(6, 1, 8)).transform;
			boss = Boss(BossController.BossType.NIKLAS, 12);
			tiny.retreatObject = boss.transform;
			tiny.machine = machine = Obj("Machine", new Vector3(6, 1, 14)).AddComponent<ExplodingMachine>();
			machine.explosion = boom;
		});
		EngineHost.Step();
		Assert.Equal(S.INTRO, tiny.state);
		Assert.False(boss.gameObject.active);
		Assert.Equal(DialogData.dialogTinyNiklasStartMsg, DialogBox.Instance.text.Text);
		Assert.True(Until(() => tiny.state == S.IDLE));
		Assert.False(DialogBox.Instance.isActive);
		// A killing hit while IDLE leads to DEFEATED with the end dialog, then RETREAT. Once tiny
		// is destroyed, the boss must reach ENTER within 0.1 s and show its enter dialog.
		Hit(tiny, 1000);
		Assert.True(Until(() => tiny.state == S.DEFEATED));
		Assert.Equal(DialogData.dialogTinyNiklasEndMsg, DialogBox.Instance.text.Text);
		Assert.True(Until(() => tiny.state == S.RETREAT));
		Assert.True(Until(() => tiny == null));
		Assert.True(Until(() => boss.state == S.ENTER, 0.1f));
		Assert.Equal(DialogData.dialogNIklasEnterMsg, DialogBox.Instance.text.Text);
		Assert.True(machine == null);
		// boom is both tiny's and the machine's explosion, and exactly two untagged Boom(Clone)
		// objects must be found.
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == "Boom(Clone)"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ZombieDogEntersNearThePlayerLeapsWithItsHitboxGetsHitAndDies() {
		EngineHost.Reset();
		ZombieDogController d = null;
		EngineHost.BuildScene(() => {
			Level(0);
			GameObject g = Body(new GameObject("Dog"), 45);
			d = g.AddComponent<ZombieDogController>();
			d.myRenderer = g.renderer;
			d.doEnter = true;
			d.idle = A("idle");
			d.walk = A("walk");
			d.enter = A("howl");
			d.attack = A("bite");
			d.gethitFront = A("yelp");
			d.deathFront = A("die");
			d.attackHitbox = new[] { Hitbox(g) };
			d.attackJump = 0.3f;
			d.moveSpeed = 6;
			d.items = new[] { bone };
		});
		EngineHost.Run(1);
		// The dog gains a SimpleMoveController at runtime and waits in ENTER with its renderer off
		// while the player is 45 units away.
		Assert.NotNull(d.GetComponent<SimpleMoveController>());
		Assert.Equal(S.ENTER, d.state);
		Assert.False(d.myRenderer.enabled);
		// At z 32 the player is 13 units from the dog, which then appears and chases.
		player.transform.position = new Vector3(0, 1, 32);
		Assert.True(Until(() => d.myRenderer.enabled));
		Assert.True(Until(() => d.state == S.CHASE));
		Assert.True(Until(() => d.state == S.ATTACK));
		// attackJump lifts the dog above y 1.2 during the attack, before its hitbox hurts the
		// player.
		Assert.True(Until(() => d.transform.position.y > 1.2f));
		Assert.True(Until(() => playerHealth.health < 100));
		Until(() => d.state == S.IDLE);
		Hit(d, 10);
		EngineHost.Step();
		Assert.Equal(S.GETHIT, d.state);
		Hit(d, 1000);
		EngineHost.Step();
		Assert.Equal(S.DEATH, d.state);
		Assert.NotNull(GameObject.Find("Bone(Clone)"));
		Assert.True(Until(() => d == null, 3));
		Assert.Empty(EngineHost.Errors);
	}

	// a boss and what its level holds: camera, scene manager with the music, generators, the zones the win unlocks
	BossController Boss(BossController.BossType type, float z) {
		// Call this after Level: it gives player a disabled PlayerController and writes map items
		// through GameManager.Instance.
		GameObject g = Body(new GameObject(type.ToString()), z);
		BossController b = g.AddComponent<BossController>();
		b.bossType = type;
		b.stateNext = S.HIDDEN;
		b.points = 100;
		b.deathAnimSpeed = 1;
		b.enterAnims = A("roar", "pose");
		b.prepareAnims = A("flex");
		b.idleAnims = A("idle");
		b.attackType1Anims = A("punch");
		b.attackType2Anims = A("swipe");
		b.attackType3Anims = A("stomp");
		b.gethitAnims = A("ouch");
		b.deathAnims = A("fall");
		new GameObject("Camera").AddComponent<Camera>().tag = "MainCamera";
		SceneManager sm = new GameObject("SceneManager").AddComponent<SceneManager>();
		sm.enabled = false;
		sm.gameplayMusic = new AudioClip(60);
		player.AddComponent<PlayerController>().enabled = false;
		EnemyGeneratorManager gen = new GameObject("Generators").AddComponent<EnemyGeneratorManager>();
		gen.enemyPrefabs = new[] { Zombie(EngineHost.Prefab("Walker"), 0).gameObject };
		gen.spawnPoints = new[] { Obj("Spawn", new Vector3(30, 1, 30)).transform };
		gen.spawnDelay = 2;
		// The boss item unlocks zone b, which starts locked. The Edgar test reads the result as
		// PlayerPrefs key zone b.unlocked = 1.
		GameManager.Instance.mapItems = new[] { new MapItem { itemName = "boss", itemsUnlocked = new[] { "zone b" } }, new MapItem { itemName = "zone b", itemUnlocked = false } };
		EngineHost.RegisterLevel(2, "market", () => { });
		return b;
	}

	[Fact]
	public void EdgarEntersPreparesInvincibleDashesStompsTakesHitsDiesAndTheMarketLoads() {
		EngineHost.Reset();
		BossController b = null;
		EngineHost.BuildScene(() => {
			Level(0);
			b = Boss(BossController.BossType.EDGAR, 40);
			b.gameObject.AddComponent<EnemyMoveController>();
			b.moveSpeed = 5;
			b.runAnims = A("run");
			b.stompHitbox = Hitbox(b.gameObject).transform;
		});
		// The boss stays HIDDEN with its renderer off until stateNext is set to ENTER.
		EngineHost.Step();
		Assert.Equal(S.HIDDEN, b.state);
		Assert.False(b.renderer.enabled);
		b.stateNext = S.ENTER;
		EngineHost.Step();
		Assert.True(b.renderer.enabled);
		Assert.Equal(DialogData.dialogEdgarEnterMsg, DialogBox.Instance.text.Text);
		Assert.Contains(SceneManager.Instance.gameplayMusic, EngineHost.Played);
		// Hits during enter and prepare do no damage: health is still 100 at IDLE. From then on
		// the boss is Enemy-tagged, the dialog is closed and the generators are on.
		Hit(b, 1000);
		Assert.True(Until(() => b.state == S.PREPARE));
		Hit(b, 1000);
		Assert.True(Until(() => b.state == S.IDLE));
		Assert.Equal(100, b.GetComponent<HealthController>().health);
		Assert.False(DialogBox.Instance.isActive);
		Assert.Equal("Enemy", b.tag);
		Assert.True(EnemyGeneratorManager.Instance.generatorsEnabled);
		// The dash may take up to 12 s to come, and the stomp that follows hurts the player.
		Assert.True(Until(() => b.state == S.DASH, 12));
		Assert.True(Until(() => b.state == S.STOMP));
		Assert.True(Until(() => playerHealth.health < 100, 3));
		// Putting the player 12 units back in z from the boss lets it return to IDLE.
		player.transform.position = new Vector3(0, 1, b.transform.position.z - 12);
		Assert.True(Until(() => b.state == S.IDLE));
		Hit(b, 10);
		EngineHost.Step();
		Assert.Equal(S.GETHIT, b.state);
		// A generator-spawned walker is fetched before the kill so that its DEATH can be checked
		// with the boss's.
		EnemyController minion = GameObject.Find("Walker(Clone)").GetComponent<EnemyController>();
		Hit(b, 1000);
		EngineHost.Step();
		Assert.Equal(S.DEATH, b.state);
		Assert.Equal(100, GameManager.Instance.points);
		Assert.False(EnemyGeneratorManager.Instance.generatorsEnabled);
		Assert.Equal(S.DEATH, minion.state);
		Assert.Equal(DialogData.dialogEdgarDeathMsg, DialogBox.Instance.text.Text);
		// Within 4 s of the death the market level loads and zone b is stored as unlocked.
		Assert.True(Until(() => EngineHost.LoadedLevelName == "market", 4));
		Assert.Equal(1, PlayerPrefs.GetInt("zone b.unlocked", 0));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void NiklasStaysPutGrowsAttacksAndShrinksHisTentaclesAndCallsMinions() {
		EngineHost.Reset();
		BossController b = null;
		EngineHost.BuildScene(() => {
			Level(0);
			b = Boss(BossController.BossType.NIKLAS, 15);
			// Two tentacles stand at x = 3 and x = -3. The seven clip names are the ones IsPlaying
			// checks below.
			b.tentacles = new[] { 3, -3 }.Select(x => Obj("Tentacle", new Vector3(x, 0, 15)).AddComponent<NiklasTentacle>()).ToArray();
			foreach (NiklasTentacle t in b.tentacles) {
				t.gameObject.AddComponent<Animation>();
				t.stateAnims = A("down", "grow", "shrink", "attack", "attack1", "attack2", "attack3");
			}
			b.minion = Zombie(EngineHost.Prefab("Zombie"), 0).gameObject;
			b.minionPoint = Obj("Pit", new Vector3(0, 1, 20)).transform;
			// minionMax of 2 matches the exactly 2 Enemy-tagged Zombie(Clone) objects the test
			// expects.
			b.minionMax = 2;
		});
		Animation tentacle = b.tentacles[1].animation;
		EngineHost.Step();
		b.stateNext = S.ENTER;
		// Entering makes the tentacles grow and then attack within 15 s, while the boss itself
		// stays at (0, 1, 15).
		Assert.True(Until(() => tentacle.IsPlaying("grow")));
		Assert.True(Until(() => tentacle.IsPlaying("attack1"), 15));
		Assert.Equal(new Vector3(0, 1, 15), b.transform.position);
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("Enemy").Count(g => g.name == "Zombie(Clone)"));
		Until(() => b.state == S.IDLE);
		// A killing hit makes the tentacles shrink at once and shows the death dialog, and the
		// minions are gone within 3 s.
		Hit(b, 1000);
		EngineHost.Step();
		Assert.True(tentacle.IsPlaying("shrink"));
		Assert.Equal(DialogData.dialogNIklasDeathMsg, DialogBox.Instance.text.Text);
		Assert.True(Until(() => GameObject.Find("Zombie(Clone)") == null, 3));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void CayhilleFiresAtAFarPlayerAndSummonsFlyingMinions() {
		EngineHost.Reset();
		BossController b = null;
		EngineHost.BuildScene(() => {
			Level(0);
			b = Boss(BossController.BossType.CAYHILLE, 25);
			// Each fireball does 50, so health <= 50 means at least one fireball landed.
			b.projectile = Shot("Fireball", 50);
			b.projectile.GetComponent<SphereCollider>().radius = 1.5f;
			b.firePoint = Obj("Hand", new Vector3(3, 3, 26), b.transform).transform;
			b.minionPoint = Obj("Nest", new Vector3(6, 4, 25)).transform;
			b.minion = Zombie(EngineHost.Prefab("Zombie"), 0).gameObject;
		});
		EngineHost.Step();
		b.stateNext = S.ENTER;
		Assert.True(Until(() => playerHealth.health <= 50, 30));
		Assert.True(Until(() => GameObject.Find("Zombie(Clone)") != null, 30));
		// The summoned minion must not be grounded.
		Assert.False(GameObject.Find("Zombie(Clone)").GetComponent<EnemyMoveController>().grounded);
		Assert.True(Until(() => b.state == S.IDLE));
		// A 4x8x1 pillar at z 12 stands between the player at z 0 and the boss at z 25. The boss
		// must switch to CHASE and stop firing, and it fires again once the pillar is destroyed.
		GameObject pillar = Obj("Pillar", new Vector3(0, 2, 12));
		pillar.AddComponent<BoxCollider>().size = new Vector3(4, 8, 1);
		Assert.True(Until(() => b.state == S.CHASE, 15));
		Assert.True(Until(() => GameObject.Find("Fireball(Clone)") == null, 5));
		UnityEngine.Object.Destroy(pillar);
		Assert.True(Until(() => GameObject.Find("Fireball(Clone)") != null, 15));
		Assert.Empty(EngineHost.Errors);
	}
}
