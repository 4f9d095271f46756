// The start: plays the host's part for one small gameplay level. It builds the level from the game's components as
// a scene would hold them, holds a touch on the move joystick, taps attack once the enemy is near, and runs the loop, printing what happens.
using System;
using System.Globalization;
using UnityEngine;

public static class Play {
	/// <summary>
	/// Set by BuildLevel and read by Main's report. player must be assigned before Weapon&lt;T&gt;
	/// runs, because each weapon is parented to player.transform.
	/// </summary>
	public static GameObject player, enemy, bone;

	public static void Main(string[] args) {
		// Run length in seconds comes from the first argument, read with the invariant culture so
		// "3.5" means three and a half on any machine. With no argument the run lasts 8 seconds.
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 8f;
		EngineHost.Reset();
		EngineHost.RegisterLevel(2, "level", BuildLevel);
		Application.LoadLevel("level");
		EngineHost.Step();
		// Touch 0 at (160, 300) lies inside the move joystick's area Rect(0, 0, 320, 320) and well
		// left of the aim area, which starts at x = 640. It stays held until TouchUp after the
		// loop.
		EngineHost.TouchDown(0, new Vector2(160f, 300f));
		// Each pass advances the host by 0.5 s, so the default 8 s gives 16 passes (t = 0 to 7.5).
		// A quit request ends the loop early.
		for (float t = 0; t < seconds && !EngineHost.QuitRequested; t += 0.5f) {
			EngineHost.Run(0.5f);
			// From the pass where t reaches 2, the attack button is tapped once per pass, which is
			// 12 taps in the default run. A tap reaches the weapon only while SceneManager's
			// blockInput is false.
			if (t >= 2f) PlayerController.Instance.buttonAttack.Tap();
			EnemyController e = enemy != null ? enemy.GetComponent<EnemyController>() : null;
			// Placeholder {6} is the player's health, the last argument. The reported time is
			// Time.time, not the loop counter t, and a missing EnemyController reports "gone" with
			// health 0.
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0:F1}s player {1} health {6} | enemy {2} health {3} | bones {4}{5}",
				Time.time, player.transform.position, e != null ? e.state.ToString() : "gone",
				e != null ? e.GetComponent<HealthController>().health : 0f, GameManager.Instance.bonesCount, bone == null ? " (bone picked up)" : "", player.GetComponent<HealthController>().health));
		}
		EngineHost.TouchUp(0);
	}

	/// <summary>
	/// Creates a new GameObject with the given name, optionally under parent, and returns the
	/// component of type T added to it.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Makes one 1-second clip per name. Each of the enemy's animation slots gets a one-element
	/// array from it.
	/// </summary>
	static AnimationClip[] Clips(params string[] names) {
		return Array.ConvertAll(names, n => new AnimationClip(n, 1f));
	}

	static UIButton Button(string name) { return Add<UIButton>(name); }

	/// <summary>
	/// Order matters where one object needs another: player is set before Weapon&lt;T&gt; is
	/// called, and the camera reuses the joysticks made for the SceneManager.
	/// </summary>
	public static void BuildLevel() {
		Add<GameManager>("GameManager");
		Add<AudioManager>("AudioManager");
		// A 200 × 1 × 200 box centred at y = -0.5 puts the ground's top at y = 0, just under the
		// player and enemy, which are placed at y = 0.01.
		BoxCollider ground = Add<BoxCollider>("Ground");
		ground.size = new Vector3(200f, 1f, 200f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);

		SceneManager scene = Add<SceneManager>("SceneManager");
		scene.joystickMove = Add<Joystick>("JoystickMove");
		scene.joystickMove.area = new Rect(0f, 0f, 320f, 320f);
		scene.joystickAim = Add<Joystick>("JoystickAim");
		scene.joystickAim.area = new Rect(640f, 0f, 320f, 320f);
		scene.weaponCount = Add<SpriteText>("WeaponCount");
		scene.revivePrompt = new GameObject("RevivePrompt");
		scene.buttonRevive = Button("Revive");
		scene.buttonEndGame = Button("EndGame");

		player = new GameObject("Player");
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		player.transform.position = new Vector3(0f, 0.01f, 0f);
		player.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
		HealthController health = player.AddComponent<HealthController>();
		health.maxHealth = health.health = 100f;
		health.lifeBar = new GameObject("LifeBar").transform;
		PlayerController controller = player.AddComponent<PlayerController>();
		controller.buttonAttack = Button("Attack");
		controller.buttonCharge = Button("Charge");
		controller.buttonMelee = Button("Melee");
		controller.buttonRanged = Button("Ranged");
		controller.buttonSpecial = Button("Special");
		controller.buttonNextWeapon = Button("Next");
		controller.buttonPrevWeapon = Button("Prev");
		player.AddComponent<PhysicsController>();
		Animation model = Add<Animation>("Model", player.transform);
		model.AddClip(new AnimationClip("idleNormal", 1f), "idleNormal");
		Transform spine = new GameObject("Spine").transform;
		spine.parent = model.transform;
		Transform upperBody = new GameObject("UpperBody").transform;
		upperBody.parent = spine;
		AnimationController anims = player.AddComponent<AnimationController>();
		// These are non-public inspector fields, so they are set through SetField. upperBody
		// serves as both upperBodyBone and aimingBone.
		SetField(anims, "upperBodyBone", upperBody);
		SetField(anims, "lowerBodyBone", spine);
		SetField(anims, "aimingBone", upperBody);
		SetField(anims, "meleeAttacks", new[] { "attackMelee1", "attackMelee2" });
		SetField(anims, "meleeAttacksFx", new[] { Add<Renderer>("Fx1").transform, Add<Renderer>("Fx2").transform });
		SetField(anims, "specialAttacks", new[] { "attackChainsaw1" });
		SetField(anims, "specialAttacksFx", new[] { Add<Renderer>("SawFx").transform });
		SetField(anims, "sfxStepDirt", new[] { new AudioClip(0.3f) });
		WeaponManager weapons = player.AddComponent<WeaponManager>();
		RangedWeapon pistol = Weapon<RangedWeapon>("pistol");
		// The bullet is only the template handed to the pistol as its projectile. With gravity off
		// and a trigger collider, it keeps the velocity Projectile gives it at Start.
		GameObject bullet = EngineHost.Prefab("Bullet");
		bullet.AddComponent<Rigidbody>().useGravity = false;
		bullet.AddComponent<BoxCollider>().isTrigger = true;
		bullet.AddComponent<Projectile>();
		SetField(pistol, "projectile", bullet);
		MeleeWeapon tireIron = Weapon<MeleeWeapon>("tire iron");
		tireIron.damage = 10f;
		// Sits 1 unit up and 1 unit forward of the player. Its trigger box collects the
		// Enemy-tagged roots that the tire iron then hits.
		MeleeHitbox strike = Add<MeleeHitbox>("Strike", player.transform);
		strike.transform.localPosition = new Vector3(0f, 1f, 1f);
		strike.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		SetField(tireIron, "hitbox", strike);
		SetField(weapons, "weapons", new Weapon[] { tireIron, pistol, Weapon<SpecialWeapon>("chainsaw") });

		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		PlayerCamera playerCamera = cam.AddComponent<PlayerCamera>();
		playerCamera.aimTarget = new GameObject("AimTarget").transform;
		playerCamera.reticle = new GameObject("Reticle").transform;
		playerCamera.joystickMove = scene.joystickMove;
		playerCamera.joystickAim = scene.joystickAim;
		playerCamera.buttonAutoTarget = Add<UIStateToggleBtn>("AutoTarget");

		enemy = new GameObject("Zombie");
		enemy.tag = "Enemy";
		// The enemy starts 12 units ahead of the player along z, and the bone at z = 6 lies
		// halfway between them.
		enemy.transform.position = new Vector3(0f, 0.01f, 12f);
		enemy.AddComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
		enemy.AddComponent<Rigidbody>().isKinematic = true;
		HealthController enemyHealth = enemy.AddComponent<HealthController>();
		enemyHealth.maxHealth = 30f;
		EnemyController zombie = enemy.AddComponent<EnemyController>();
		zombie.characterAnimation = Add<Animation>("ZombieModel", enemy.transform);
		zombie.myRenderer = zombie.characterAnimation.gameObject.AddComponent<Renderer>();
		zombie.idle = Clips("idle");
		zombie.walk = Clips("walk");
		zombie.run = Clips("run");
		zombie.alert = Clips("alert");
		zombie.attack = Clips("attack");
		zombie.gethitFront = Clips("gethitFront");
		zombie.gethitBack = Clips("gethitBack");
		zombie.deathFront = Clips("deathFront");
		zombie.deathBack = Clips("deathBack");
		zombie.deadIdleFront = Clips("deadFront");
		zombie.deadIdleBack = Clips("deadBack");
		EnemyHitbox hitbox = Add<EnemyHitbox>("Hitbox", enemy.transform);
		hitbox.transform.localPosition = new Vector3(0f, 1f, 1f);
		BoxCollider reach = hitbox.gameObject.AddComponent<BoxCollider>();
		reach.isTrigger = true;
		// The enemy's reach is a 1 × 2 × 1.5 trigger box one unit in front of it, dealing 10 per
		// attack to a player inside it.
		reach.size = new Vector3(1f, 2f, 1.5f);
		hitbox.damage = 10f;
		zombie.attackHitbox = new[] { hitbox };

		bone = new GameObject("Bone");
		bone.transform.position = new Vector3(0f, 0.5f, 6f);
		bone.AddComponent<SphereCollider>().isTrigger = true;
		bone.AddComponent<Rigidbody>().useGravity = false;
		bone.AddComponent<Renderer>();
		Bone pickup = bone.AddComponent<Bone>();
		pickup.boneCount = 5;
		// A pickup worth 5 bones whose method name "AddBones" matches PlayerController.AddBones,
		// which adds the count to GameManager.bonesCount.
		pickup.onCollectedMethod = "AddBones";
		pickup.collectDistance = 2f;
	}

	/// <summary>
	/// Adds a weapon of type T under the player and gives it a new, unparented object named
	/// "&lt;name&gt; model" as its weaponObject.
	/// </summary>
	static T Weapon<T>(string name) where T : Weapon {
		T weapon = Add<T>(name, player.transform);
		SetField(weapon, "weaponObject", new GameObject(name + " model").transform);
		return weapon;
	}

	// an inspector field the scene would set ([SerializeField] private)
	static void SetField(object target, string field, object value) {
		// Walks from the runtime type up through its base types with DeclaredOnly, so a private
		// field declared on a base class is still found. The first match is set, and an unknown
		// name changes nothing.
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
	}
}
