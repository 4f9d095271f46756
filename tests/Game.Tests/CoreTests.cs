/*
 * Drives game components one at a time through the EngineHost loop and checks what they leave
 * behind after given amounts of game time. Each test calls EngineHost.Reset and builds its objects
 * inside EngineHost.BuildScene. It then advances with Run, which takes seconds, or Step, which
 * takes one frame. Results are read from component fields, from EngineHost's records (Drawn,
 * Played, AndroidCalls, LoadedLevel) and from scene lookups. Catcher records messages sent to an
 * object, and Add and Set shorten setup. Every test except the Timer test ends by requiring
 * EngineHost.Errors to be empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CoreTests {
	/// <summary>
	/// Its private OnBone and OnGotHit are reached only by message name. Tests use it to add up
	/// collected bones, count accepted hits and keep the last RayAndHit passed on.
	/// </summary>
	class Catcher : MonoBehaviour {
		public int bones, hits;
		public RayAndHit got;
		void OnBone(int n) { bones += n; }
		void OnGotHit(RayAndHit h) { hits++; got = h; }
	}

	/// <summary>
	/// Creates a named GameObject, parents it when a parent is given, and returns the component of
	/// type T added to it.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Writes a non-public instance field by reflection. If the name is misspelt, GetField returns
	/// null and the SetValue call throws NullReferenceException.
	/// </summary>
	static void Set(object o, string field, object value) {
		o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(o, value);
	}

	[Fact]
	public void Logo_FadesSecondTextureInAndOut_ThenLoadsLevel1() {
		EngineHost.Reset();
		bool loaded = false;
		EngineHost.RegisterLevel(1, "menu", () => loaded = true);
		Texture[] texs = { new Texture(10, 4), new Texture(20, 8) };
		GUITexture gt = null;
		EngineHost.BuildScene(() => {
			gt = Add<GUITexture>("Logo");
			Logo logo = gt.gameObject.AddComponent<Logo>();
			logo.logo = gt;
			logo.texs = texs;
		});
		// At 1.9 s the second texture is showing and mostly faded in. Its 640x256 inset is the
		// 20x8 texture scaled by 32.
		EngineHost.Run(1.9f);
		Assert.Same(texs[1], gt.texture);
		Assert.True(gt.color.a > 0.5f);
		Assert.Equal(new Rect(160, 192, 640, 256), gt.pixelInset);
		// By 3.9 s it has faded almost out, yet level 1 loads only between 3.9 and 4.1 s.
		EngineHost.Run(2f);
		Assert.True(gt.color.a < 0.1f);
		Assert.False(loaded);
		EngineHost.Run(0.2f);
		Assert.True(loaded);
		Assert.Equal(1, EngineHost.LoadedLevel);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AntiPiracy_FindsNonGenuineCopy_ShowsLabel_QuitsThreeSecondsLater() {
		EngineHost.Reset();
		GameObject label = null;
		EngineHost.BuildScene(() => {
			label = new GameObject("LabelOfPri");
			label.active = false;
			Add<ProtectCheck>("Protect").gameObject.AddComponent<test>().LabelOfPri = label;
		});
		// Within half a second the check has rejected the copy and switched the label on.
		EngineHost.Run(0.5f);
		Assert.True(label.active);
		// Quit is still pending at 2.8 s and requested by 3.3 s, so the three-second delay in the
		// test name falls between the two checks.
		EngineHost.Run(2.3f);
		Assert.False(EngineHost.QuitRequested);
		EngineHost.Run(0.5f);
		Assert.True(EngineHost.QuitRequested);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void GUI_91_DrawsCentredNearTop_EveryPass_AndSurvivesLevelLoad() {
		EngineHost.Reset();
		EngineHost.RegisterLevel(1, "next", () => { });
		Texture tex = new Texture(460, 120);
		EngineHost.BuildScene(() => Add<GUI_91>("91").Gui_91 = tex);
		// One step before LoadLevel(1) and two after it show the object still drawing after the
		// load. Single then requires exactly one recorded draw: the 460x120 texture at (384, 42,
		// 184, 64).
		EngineHost.Step();
		Application.LoadLevel(1);
		EngineHost.Step();
		EngineHost.Step();
		var drawn = EngineHost.Drawn.Single();
		Assert.Same(tex, drawn.Value);
		Assert.Equal(new Rect(384, 42, 184, 64), drawn.Key);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ONGUIS_ButtonTakesScreenshotAndSharesOnWeibo_AndSurvivesLevelLoad() {
		EngineHost.Reset();
		EngineHost.RegisterLevel(1, "next", () => { });
		EngineHost.BuildScene(() => Add<ONGUIS>("share"));
		// Loading a level after the first frame checks that the share button outlives the load.
		EngineHost.Step();
		Application.LoadLevel(1);
		EngineHost.Step();
		string shot = System.IO.Path.Combine(Application.persistentDataPath, "Screenshot.png");
		// Deleting the old screenshot first means the Exists check can only pass on a file written
		// by this press.
		System.IO.File.Delete(shot);
		// Pressing at (100, 540) saves the screenshot but calls nothing on Android. The ShareWeiBo
		// call with the data path comes only after the touch is released.
		EngineHost.TouchDown(0, new Vector2(100, 540));
		EngineHost.Step();
		Assert.Empty(EngineHost.AndroidCalls);
		Assert.True(System.IO.File.Exists(shot));
		EngineHost.TouchUp(0);
		EngineHost.Step();
		Assert.Equal(new[] { "ShareWeiBo(" + Application.persistentDataPath + ")" }, EngineHost.AndroidCalls);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void PickableBone_DrawnToPlayer_CollectedOnce_OrExpiresWithParticles() {
		EngineHost.Reset();
		AudioClip pickup = new AudioClip(0.5f);
		GameObject expire = EngineHost.Prefab("Expire");
		Catcher player = null;
		Bone near = null, far = null, forever = null;
		EngineHost.BuildScene(() => {
			player = Add<Catcher>("Player");
			player.tag = "Player";
			player.gameObject.AddComponent<CapsuleCollider>();
			// near is 4 units from the player at the origin, close enough to be pulled in during
			// the first frame. far and forever are 40 units away.
			near = NewBone(new Vector3(4, 0, 0), pickup, expire);
			far = NewBone(new Vector3(40, 0, 0), pickup, expire);
			// A lifetime of 1 s makes far expire between 0.5 and 1.1 s. A lifetime of 0 keeps
			// forever in the scene.
			far.lifetime = 1f;
			forever = NewBone(new Vector3(-40, 0, 0), pickup, expire);
			forever.lifetime = 0f;
		});
		EngineHost.Step();
		Assert.True(near.transform.position.x < 4f);
		Assert.NotEqual(Quaternion.identity, near.transform.rotation);
		EngineHost.Run(0.5f);
		// After 0.5 s near is collected: OnBone added its boneCount of 3, and the one pickup clip
		// played.
		Assert.True(near == null);
		Assert.Equal(3, player.bones);
		Assert.Equal(new[] { pickup }, EngineHost.Played);
		Assert.True(far != null);
		EngineHost.Run(0.6f);
		Assert.True(far == null);
		Assert.True(forever != null);
		// far's expiry left an Expire(Clone) behind, and bones is still 3, so an expired bone
		// gives the player nothing.
		Assert.NotNull(GameObject.Find("Expire(Clone)"));
		Assert.Equal(3, player.bones);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Builds a gravity-free trigger bone worth 3, reported to the collector through OnBone, with
	/// the pickup clip and the expire prefab set.
	/// </summary>
	static Bone NewBone(Vector3 at, AudioClip pickup, GameObject expire) {
		Bone bone = Add<Bone>("Bone");
		bone.transform.position = at;
		bone.gameObject.AddComponent<Renderer>();
		bone.gameObject.AddComponent<Rigidbody>().useGravity = false;
		bone.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		bone.boneCount = 3;
		bone.onCollectedMethod = "OnBone";
		bone.pickupSound = new[] { pickup };
		bone.expireParticles = expire;
		return bone;
	}

	[Fact]
	public void DamageRadius_HitsTaggedTargetsInRange_HealthTakesIt_CountsPlayerShots() {
		EngineHost.Reset();
		AudioClip boom = new AudioClip(0.5f);
		GameManager manager = null;
		HealthController near = null, far = null;
		DamageRadius blast = null;
		EngineHost.BuildScene(() => {
			manager = Add<GameManager>("GameManager");
			GameObject player = new GameObject("Player");
			player.tag = "Player";
			// near is 1 unit from the blast at (0, 0, 1), inside range 2. far is sqrt(16 + 1),
			// about 4.1 units away, so it is untouched.
			near = Target(new Vector3(1, 0, 1));
			far = Target(new Vector3(4, 0, 0));
			blast = Add<DamageRadius>("Blast");
			blast.transform.position = new Vector3(0, 0, 1);
			blast.damage = 30;
			blast.force = 2;
			blast.damageTag = "Enemy";
			blast.range = 2;
			blast.soundEffect = new[] { boom };
			// The owner is a child of the Player-tagged object, and with that parent the hit is
			// counted in manager.shotsHit as 1.
			blast.Owner = new GameObject("Shot");
			blast.Owner.transform.parent = player.transform;
		});
		EngineHost.Step();
		RayAndHit hit = near.GetComponent<Catcher>().got;
		// 30 damage takes near from 100 to 70, and its damage field reads 0.3, which is 30 of 100.
		// The RayAndHit carries the blast's damage and force, with near's position as the hit
		// point.
		Assert.Equal(new[] { 70f, 0.3f, 30f, 2f }, new[] { near.health, near.damage, hit.damage, hit.force });
		Assert.Equal(new Vector3(1, 0, 1), hit.hit.point);
		Assert.Equal(100f, far.health);
		Assert.Null(far.GetComponent<Catcher>().got);
		Assert.Equal(1, manager.shotsHit);
		// After one step the blast has disabled itself and left an AudioSource playing boom at its
		// position. That source is gone 0.6 s later, after the 0.5 s clip.
		Assert.False(blast.enabled);
		AudioSource sound = Object.FindObjectOfType(typeof(AudioSource)) as AudioSource;
		Assert.Equal(new Vector3(0, 0, 1), sound.transform.position);
		Assert.Same(boom, sound.clip);
		EngineHost.Run(0.6f);
		Assert.True(sound == null);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// An Enemy-tagged HealthController with a Catcher on it, so any OnGotHit it passes on is
	/// recorded.
	/// </summary>
	static HealthController Target(Vector3 at) {
		HealthController target = Add<HealthController>("Zombie");
		target.tag = "Enemy";
		target.transform.position = at;
		target.gameObject.AddComponent<Catcher>();
		return target;
	}

	[Fact]
	public void HealthController_InvincibleWhileTimerRuns_StopsAtZero_LifeBarFollowsHealth() {
		EngineHost.Reset();
		HealthController health = null;
		Transform bar = null;
		EngineHost.BuildScene(() => {
			health = Add<HealthController>("Player");
			bar = new GameObject("LifeBar").transform;
			bar.localScale = new Vector3(1, 0.2f, 1);
			health.lifeBar = bar;
			health.gameObject.AddComponent<Catcher>();
			health.invincibleTimer = 0.5f;
		});
		RayAndHit hit = new RayAndHit(new Ray(Vector3.zero, Vector3.forward), new RaycastHit(), 60, 0);
		// Both this hit at time 0 and the one at 0.4 s fall inside the 0.5 s invincibility, so
		// health stays 100 and no OnGotHit is passed on.
		health.gameObject.SendMessage("OnHit", hit);
		EngineHost.Run(0.4f);
		health.gameObject.SendMessage("OnHit", hit);
		Assert.Equal(100f, health.health);
		Assert.Equal(0, health.GetComponent<Catcher>().hits);
		EngineHost.Run(0.2f);
		// At 0.6 s the timer has counted down and stops at 0, not below.
		Assert.Equal(0f, health.invincibleTimer);
		health.gameObject.SendMessage("OnHit", hit);
		EngineHost.Step();
		// The third 60 hit leaves 40 of 100, and the bar's x scale follows as 0.4 while y and z
		// keep their values.
		Assert.Equal(new Vector3(0.4f, 0.2f, 1), bar.localScale);
		health.gameObject.SendMessage("OnHit", hit);
		// The fourth hit would give -20, but health is held at 0 and damage reads 0.6 for the 60
		// dealt. Only the two hits taken after invincibility reached the Catcher, and the bar is
		// switched off at zero.
		Assert.Equal(0f, health.health);
		Assert.Equal(0.6f, health.damage);
		Assert.Same(hit, health.GetComponent<Catcher>().got);
		Assert.Equal(2, health.GetComponent<Catcher>().hits);
		Assert.False(bar.gameObject.active);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void DelayAnimation_ReplaysClipAtRandomSpeeds_AfterRandomDelays() {
		EngineHost.Reset();
		Animation anim = null;
		EngineHost.BuildScene(() => {
			anim = Add<Animation>("Crow");
			anim.AddClip(new AnimationClip("flap", 1f), "flap");
			anim.gameObject.AddComponent<DelayAnimation>();
		});
		System.Collections.Generic.List<float> speeds = new System.Collections.Generic.List<float>();
		// Over 300 frames the clip must not start during the first 29. It must play at two or more
		// distinct speeds, each between 0.25 and 2.
		for (int frame = 0; frame < 300; frame++) {
			EngineHost.Step();
			if (frame < 29) Assert.False(anim.isPlaying);
			// A speed is recorded only when it differs from the last one seen, so each replay at a
			// new random speed adds one entry.
			if (anim.isPlaying && (speeds.Count == 0 || speeds[speeds.Count - 1] != anim["flap"].speed)) speeds.Add(anim["flap"].speed);
		}
		Assert.True(speeds.Count >= 2);
		Assert.All(speeds, s => Assert.InRange(s, 0.25f, 2f));
		Assert.Equal(WrapMode.Once, anim["flap"].wrapMode);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void DestroyWhenDone_DestroysWhenClipEnds_FadingFirstWhenFadeTimeSet() {
		EngineHost.Reset();
		DestroyWhenDone plain = null, faded = null;
		Renderer look = null;
		EngineHost.BuildScene(() => {
			plain = Clip("Splash");
			faded = Clip("Corpse");
			faded.fadeTime = 1f;
			look = Add<Renderer>("Body", faded.transform);
		});
		// Both 0.5 s clips are still alive at 0.4 s. At 0.6 s plain is gone, while faded has
		// switched its child renderer to a transparent shader and begun fading.
		EngineHost.Run(0.4f);
		Assert.True(plain != null && faded != null);
		EngineHost.Run(0.2f);
		Assert.True(plain == null);
		Assert.Equal("Transparent/Diffuse", look.material.shader.name);
		// At 1.1 s, halfway through the 1 s fade, alpha is mid-range. By 1.7 s, past 0.5 + 1 = 1.5
		// s, the faded object is destroyed.
		EngineHost.Run(0.5f);
		Assert.InRange(look.material.color.a, 0.3f, 0.7f);
		EngineHost.Run(0.6f);
		Assert.True(faded == null);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// An object playing one 0.5 s clip named play, with DestroyWhenDone attached.
	/// </summary>
	static DestroyWhenDone Clip(string name) {
		Animation anim = Add<Animation>(name);
		anim.AddClip(new AnimationClip("play", 0.5f), "play");
		return anim.gameObject.AddComponent<DestroyWhenDone>();
	}

	[Fact]
	public void DisableOutsideRadius_TargetActiveOnlyWhilePlayerInside() {
		EngineHost.Reset();
		GameObject house = null, player = null;
		SphereCollider zone = null;
		EngineHost.BuildScene(() => {
			house = new GameObject("House");
			house.transform.position = new Vector3(10, 0, 0);
			// The zone sits at the house's position, x = 10, with radius 5. The player at x = 0 is
			// 10 units outside, and at x = 7 is 3 units inside.
			zone = Add<DisableOutsideRadius>("Zone", house.transform).GetComponent<SphereCollider>();
			zone.transform.localPosition = Vector3.zero;
			zone.isTrigger = true;
			zone.radius = 5;
			player = new GameObject("Player");
			player.tag = "Player";
			player.AddComponent<CapsuleCollider>();
		});
		bool[] seen = new bool[3];
		for (int i = 0; i < 3; i++) {
			player.transform.position = new Vector3(i == 1 ? 7 : 0, 0, 0);
			EngineHost.Step();
			// Switching the house off and on while the player is inside checks that the
			// reactivated house is active again after the next step.
			if (i == 1) {
				house.active = false;
				house.active = true;
				EngineHost.Step();
			}
			seen[i] = house.active;
		}
		Assert.Equal(new[] { false, true, false }, seen);
		Assert.Equal(5f, zone.radius);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void EnableFPSAndExtras_ChildrenFollowGameManagerSettings() {
		EngineHost.Reset();
		GameManager manager = null;
		GameObject fps = null, extra = null;
		EngineHost.BuildScene(() => {
			manager = Add<GameManager>("GameManager");
			// Each controller gets one child. The children's active flags must follow
			// manager.enableFPS and enableExtras on the next step, in both directions.
			fps = Add<Transform>("Counter", Add<EnableFPS>("FPS").transform).gameObject;
			extra = Add<Transform>("Splash", Add<EnableExtras>("Extras").transform).gameObject;
		});
		manager.enableFPS = false;
		manager.enableExtras = true;
		EngineHost.Step();
		Assert.Equal(new[] { false, true }, new[] { fps.active, extra.active });
		manager.enableFPS = true;
		manager.enableExtras = false;
		EngineHost.Step();
		Assert.Equal(new[] { true, false }, new[] { fps.active, extra.active });
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void RigidbodyInterpolationSlave_FollowsInterpolatedPoseBetweenFixedSteps() {
		EngineHost.Reset();
		Rigidbody body = null;
		Transform slave = null;
		EngineHost.BuildScene(() => {
			body = Add<Rigidbody>("Body");
			body.useGravity = false;
			body.velocity = new Vector3(3, 0, 0);
			RigidbodyInterpolator interpolator = body.gameObject.AddComponent<RigidbodyInterpolator>();
			RigidbodyInterpolationSlave follower = Add<RigidbodyInterpolationSlave>("Model");
			// interpolator is private, so it is filled through Set.
			Set(follower, "interpolator", interpolator);
			slave = follower.transform;
		});
		// From 0.2 s on, the follower's x must equal 3 * (time - 0.04) to three decimals. That
		// trails the body by 0.04 s of travel, 0.12 units at 3 per second, so it never matches the
		// body's own x.
		EngineHost.Run(0.2f);
		for (int frame = 0; frame < 3; frame++) {
			EngineHost.Step();
			Assert.Equal(3f * (Time.time - 0.04f), slave.position.x, 3);
			Assert.NotEqual(body.transform.position.x, slave.position.x, 3);
		}
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void Enemy_VisibleFollowsMainCamerasView() {
		EngineHost.Reset();
		Enemy enemy = null;
		EngineHost.BuildScene(() => {
			Add<Camera>("Camera").tag = "MainCamera";
			enemy = Add<Enemy>("Zombie");
			enemy.gameObject.AddComponent<Renderer>();
		});
		bool[] seen = new bool[3];
		for (int i = 0; i < 3; i++) {
			// z = 10 puts the enemy in front of the MainCamera-tagged camera and z = -10 puts it
			// behind, so visible must read true, false, true.
			enemy.transform.position = new Vector3(0, 0, i == 1 ? -10 : 10);
			EngineHost.Step();
			seen[i] = enemy.visible;
		}
		Assert.Equal(new[] { true, false, true }, seen);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void Timer_FiresOnceWhenRunOut_StopRestartDestroy_TicksAcrossLevelLoads() {
		EngineHost.Reset();
		EngineHost.RegisterLevel(1, "next", () => { });
		int done = 0, later = 0, killed = 0;
		// These timers are plain objects. The level load before the first Run checks that they
		// keep ticking across it.
		Timer timer = new Timer(1f, () => done++, true);
		Timer waiting = new Timer(0.5f);
		waiting.OnTimerDone += () => later++;
		// destroyed is destroyed before it can run, so killed stays 0. silent has no callback but
		// still runs out, and reads Running false at 0.6 s.
		Timer destroyed = new Timer(0.5f, () => killed++, true);
		Timer silent = new Timer(0.5f, null, true);
		destroyed.Destroy();
		Application.LoadLevel(1);
		EngineHost.Run(0.6f);
		// At 0.6 s the 1 s timer has 0.4 s left. It fires once by 1.1 s, while waiting, never
		// started, has not fired.
		Assert.Equal(0.4f, timer.TimeLeft, 3);
		Assert.True(timer.Running);
		Assert.False(silent.Running);
		EngineHost.Run(0.5f);
		Assert.Equal(new[] { 1, 0, 0 }, new[] { done, later, killed });
		Assert.False(timer.Running);
		// timer is restarted and then stopped after 0.5 s, so the following second brings no
		// second done. waiting.Start(0.2f) fires within the 0.5 s.
		timer.Start();
		waiting.Start(0.2f);
		EngineHost.Run(0.5f);
		timer.Stop();
		EngineHost.Run(1f);
		Assert.Equal(new[] { 1, 1 }, new[] { done, later });
		// Firing within 0.25 s shows that Start() with no argument reuses the 0.2 s last given,
		// not the constructor's 0.5 s.
		waiting.Start();
		EngineHost.Run(0.25f);
		Assert.Equal(2, later);
	}
}
