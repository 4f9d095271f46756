using System;
using System.Linq;
using UnityEngine;
using Xunit;
using S = Enemy.State;

public class EnemyTests {
	public GameObject player, bone, boom;
	public HealthController playerHealth;

	static AnimationClip[] A(params string[] names) { return names.Select(n => new AnimationClip(n, 1)).ToArray(); }

	static GameObject Obj(string name, Vector3 pos, Transform parent = null) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.position = pos;
		return g;
	}

	static bool Until(Func<bool> done, float seconds = 10) {
		for (float t = 0; t < seconds && !done(); t += 1 / 30f) EngineHost.Step();
		return done();
	}

	static void Hit(Component c, float damage) {
		c.SendMessage("OnHit", new RayAndHit(new Ray(c.transform.position, Vector3.forward), new RaycastHit(), damage, 0), SendMessageOptions.DontRequireReceiver);
	}

	// what a level holds around its enemies: ground, GameManager, dialog box, the player, item and explosion prefabs
	public void Level(float playerZ) {
		Obj("Ground", new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(300, 1, 300);
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("DialogBox").AddComponent<DialogBox>().text = new GameObject("Text").AddComponent<SpriteText>();
		player = Obj("Player", new Vector3(0, 1, playerZ));
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		player.AddComponent<CapsuleCollider>();
		playerHealth = player.AddComponent<HealthController>();
		bone = EngineHost.Prefab("Bone");
		bone.AddComponent<Rigidbody>();
		boom = EngineHost.Prefab("Boom");
	}

	// an enemy's body: collider, rigidbody, health, animation, renderer
	static GameObject Body(GameObject g, float z) {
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
		GameObject h = Obj("Hitbox", g.transform.position + new Vector3(0, 0, 1.5f), g.transform);
		BoxCollider box = h.AddComponent<BoxCollider>();
		box.size = new Vector3(2, 2, 4);
		box.isTrigger = true;
		return h.AddComponent<EnemyHitbox>();
	}

	public EnemyController Zombie(GameObject g, float z) {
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
		EngineHost.Run(1);
		Assert.Equal(S.PATROL, z.state);
		Assert.Equal(25, z.transform.position.z, 1);
		player.transform.position = new Vector3(0, 1, 12);
		Assert.True(Until(() => z.state == S.ALERT));
		Assert.True(Until(() => z.state == S.CHASE));
		Hit(z, 10);
		EngineHost.Step();
		Assert.Equal(S.GETHIT, z.state);
		Assert.True(Until(() => z.state == S.CHASE, 1.1f));
		Assert.True(Until(() => playerHealth.health < 100));
		Assert.True(z.transform.position.z < 17);
		Hit(z, 1000);
		EngineHost.Step();
		Assert.Equal(S.DEATH, z.state);
		Assert.Equal(10, GameManager.Instance.points);
		Assert.NotNull(GameObject.Find("Bone(Clone)"));
		Assert.True(Until(() => z == null, 3));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void GeneratorsSpawnEnemiesThatChaseAtOnceAndKillThem() {
		EngineHost.Reset();
		EnemyGeneratorManager gen = null;
		EngineHost.BuildScene(() => {
			Level(0);
			gen = new GameObject("Generators").AddComponent<EnemyGeneratorManager>();
			gen.enemyPrefabs = new[] { Zombie(EngineHost.Prefab("Zombie"), 0).gameObject };
			gen.spawnPoints = new[] { Obj("Spawn", new Vector3(0, 1, 50)).transform };
			gen.spawnDelay = 1;
			gen.speed = 2;
			gen.scale = 1.5f;
		});
		EngineHost.Run(2);
		Assert.Null(GameObject.Find("Zombie(Clone)"));
		gen.EnableGenerators(true);
		EngineHost.Run(1.1f);
		EnemyController z = GameObject.Find("Zombie(Clone)").GetComponent<EnemyController>();
		EngineHost.Run(1);
		Assert.Equal(S.CHASE, z.state);
		Assert.Equal(8, z.moveSpeed);
		Assert.Equal(1.5f, z.transform.localScale.x);
		Assert.True(z.transform.position.z < 49);
		gen.EnableGenerators(false);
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
	public void TinyBossIntroDefeatDialogAndRetreatToTheBoss() {
		EngineHost.Reset();
		EnemyController tiny = null;
		Enemy boss = null;
		ExplodingMachine machine = null;
		EngineHost.BuildScene(() => {
			Level(0);
			tiny = Zombie(new GameObject("Prefab_Tiny_Niklas"), 8);
			tiny.stateNext = S.INTRO;
			tiny.intro = A("laugh");
			tiny.deadIdleFront = A("lie");
			tiny.explosion = boom;
			tiny.retreatPoint = Obj("Lair", new Vector3(6, 1, 8)).transform;
			boss = Obj("Niklas", new Vector3(6, 1, 12)).AddComponent<Enemy>();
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
		Hit(tiny, 1000);
		Assert.True(Until(() => tiny.state == S.DEFEATED));
		Assert.Equal(DialogData.dialogTinyNiklasEndMsg, DialogBox.Instance.text.Text);
		Assert.True(Until(() => tiny.state == S.RETREAT));
		Assert.True(Until(() => tiny == null));
		Assert.True(boss.gameObject.active);
		Assert.Equal(S.ENTER, boss.stateNext);
		Assert.True(machine == null);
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
			d.items = new[] { bone };
		});
		EngineHost.Run(1);
		Assert.NotNull(d.GetComponent<SimpleMoveController>());
		Assert.Equal(S.ENTER, d.state);
		Assert.False(d.myRenderer.enabled);
		player.transform.position = new Vector3(0, 1, 20);
		Assert.True(Until(() => d.myRenderer.enabled));
		Assert.True(Until(() => d.state == S.CHASE));
		Assert.True(Until(() => d.state == S.ATTACK));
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
}
