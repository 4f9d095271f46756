/*
 * Runs a boss enemy as a timer-driven state machine. Update calls InitState once whenever
 * stateNext differs from state, then runs per-state polling, which mostly waits for the clip named
 * by curAnim to finish before choosing the next state. Delayed transitions go through
 * ChangeStateTo, whose shared stateTimer later copies stateChange into stateNext through
 * ChangeState. Attacks are picked by player distance and boss type, and timers drive projectiles,
 * stomps and minion spawns. When a move controller exists, UpdateMovement blends idle, walk and
 * run clips every frame, and death ends in a camera fade that loads the market level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossController : Enemy {
	public enum BossType { NIKLAS, EDGAR, CAYHILLE };
	/// <summary>
	/// Selects the enter and death dialog lines and the minion spawning rules, and NIKLAS is also
	/// pinned to its spawn position every frame.
	/// </summary>
	public BossType bossType;

	/// <summary>
	/// Mirrors the last value passed to EnableAnims, but only changes when a move controller
	/// exists; UpdateMovement reads it to decide whether idle may be re-enabled.
	/// </summary>
	private bool animsEnabled;

	public Renderer myRenderer;

	public Transform stompHitbox;
	public Transform firePoint;
	public GameObject projectile;
	public Transform minionPoint;
	public GameObject minion;

	/// <summary>
	/// Tentacles are told to change animation when the boss prepares, uses an attack-2 clip, is hit
	/// or dies.
	/// </summary>
	public NiklasTentacle[] tentacles;

	public AnimationClip[] enterAnims;
	public AnimationClip[] idleAnims;
	public AnimationClip[] walkAnims;
	public AnimationClip[] runAnims;
	public AnimationClip[] tauntAnims;
	public AnimationClip[] prepareAnims;
	public AnimationClip[] attackType1Anims;
	public AnimationClip[] attackType2Anims;
	public AnimationClip[] attackType3Anims;
	public AnimationClip[] gethitAnims;
	public AnimationClip[] injuredStartAnims;
	public AnimationClip[] injuredLoopAnims;
	public AnimationClip[] injuredEndAnims;
	public AnimationClip[] deathAnims;
	public AnimationClip[] deadAnims;

	public AudioClip[] stompSound;
	
	/// <summary>
	/// When true, ENTER plays every enter clip in order; when false, it plays one random enter
	/// clip.
	/// </summary>
	public bool playAllEnterAnims = true;

	public float moveSpeed = 1.0f;
	public float walkSpeed = 1.0f;
	public float runSpeed = 3.0f;

	public float enterRange = 15.0f;
	/// <summary>
	/// Compared with playerDistance; attack1Range is tested first, so it wins wherever both ranges
	/// apply.
	/// </summary>
	public float attack1Range = 11.0f;
	public float attack2Range = 18.0f;
	/// <summary>
	/// The STOMP state repeats while the player stays closer than this.
	/// </summary>
	public float stompRange = 6.0f;

	/// <summary>
	/// Speed multiplier for death clips, so 0.25 stretches a 2 s clip to 8 s.
	/// </summary>
	public float deathAnimSpeed = 0.25f;

	public float stompDelay = 1.0f;
	public float fireDelay = 1.0f;

	/// <summary>
	/// Caps the minions list; SpawnMinion skips instantiation at the cap, and ATTACK taunts instead
	/// of firing when a projectile is set and the cap is reached.
	/// </summary>
	public int minionMax = 6;
	public float minionDelay = 1.0f;

	/// <summary>
	/// One idle, walk and run state, each chosen at random in Start and weighted by UpdateMovement.
	/// </summary>
	private AnimationState idleAnim;
	private AnimationState walkAnim;
	private AnimationState runAnim;
	/// <summary>
	/// Next enter clip to play when playAllEnterAnims is set.
	/// </summary>
	private int animIndex;
	/// <summary>
	/// Name of the clip most recently started; most states poll IsPlaying on it to know when to
	/// advance.
	/// </summary>
	private string curAnim;

	private GameObject playerGO;
	private Transform myTransform;
	private Transform player;
	/// <summary>
	/// Point the boss turns toward and measures distance to; it follows the player except during
	/// DASH, where it stays where the player was when the dash began.
	/// </summary>
	private GameObject targetGO;
	private Transform target;
	private Animation characterAnimation;
	private HealthController healthController;
	private EnemyMoveController moveController;
	/// <summary>
	/// Created on first use and restarted rather than replaced, so each kind of action has at most
	/// one timer.
	/// </summary>
	private Timer stateTimer, stompTimer, fireTimer, minionTimer;
	/// <summary>
	/// Measured to target, so during DASH it is the distance to the dash point, not to the player.
	/// </summary>
	private float playerDistance;
	private List<Enemy> minions;
	/// <summary>
	/// NIKLAS is reset to this position every frame.
	/// </summary>
	private Vector3 spawnPos;

	private LayerMask raycastMask;

	void Start ()  {
		// Sets only the Enemies bit and then inverts the mask, so CanSeeTarget's raycast hits
		// every layer except Enemies.
		raycastMask = raycastMask | 1 << LayerMask.NameToLayer("Enemies");
		raycastMask = ~raycastMask;

		minions = new List<Enemy>();
		minions.Capacity = minionMax;
		
		myTransform = transform;
		// A zero scale would collapse the model and divide the cycle speeds in UpdateMovement by
		// zero, so it falls back to 1.
		if (scale == 0)
			scale = 1;
		myTransform.localScale = new Vector3(scale, scale, scale);
		spawnPos = new Vector3(myTransform.position.x, myTransform.position.y, myTransform.position.z);
		healthController = GetComponent<HealthController>();
		characterAnimation = GetComponentInChildren<Animation>();
		playerGO = GameObject.FindWithTag("Player");
		player = playerGO.transform;
		targetGO = new GameObject("BossTarget");
		target = targetGO.transform;
		
		moveController = GetComponent<EnemyMoveController>();
		if (moveController != null)
			moveController.target = player;

		// Every clip goes on layer 2; idle, walk and run loop, the rest play once, and death clips
		// are slowed by deathAnimSpeed.
		foreach (AnimationClip anim in idleAnims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Loop;
		}

		foreach (AnimationClip anim in walkAnims) {
			anim.wrapMode = WrapMode.Loop;
			characterAnimation[anim.name].layer = 2;
		}

		foreach (AnimationClip anim in runAnims) {
			anim.wrapMode = WrapMode.Loop;
			characterAnimation[anim.name].layer = 2;
		}

		foreach (AnimationClip anim in enterAnims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
		}

		foreach (AnimationClip anim in tauntAnims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
		}

		foreach (AnimationClip anim in prepareAnims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
		}

		foreach (AnimationClip anim in attackType1Anims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
		}

		foreach (AnimationClip anim in attackType2Anims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
		}

		foreach (AnimationClip anim in attackType3Anims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
		}

		foreach (AnimationClip anim in gethitAnims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
		}

		foreach (AnimationClip anim in injuredStartAnims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
		}

		foreach (AnimationClip anim in injuredLoopAnims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
		}

		foreach (AnimationClip anim in injuredEndAnims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
		}

		foreach (AnimationClip anim in deathAnims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
			characterAnimation[anim.name].speed = deathAnimSpeed;
		}

		foreach (AnimationClip anim in deadAnims) {
			characterAnimation[anim.name].layer = 2;
			characterAnimation[anim.name].wrapMode = WrapMode.Once;
		}

		// An empty array leaves the field null, and every later use checks for null before
		// touching it.
		if (idleAnims.Length > 0) idleAnim = characterAnimation[idleAnims[UnityEngine.Random.Range(0, idleAnims.Length)].name];
		if (walkAnims.Length > 0) walkAnim = characterAnimation[walkAnims[UnityEngine.Random.Range(0, walkAnims.Length)].name];
		if (runAnims.Length > 0) runAnim = characterAnimation[runAnims[UnityEngine.Random.Range(0, runAnims.Length)].name];
		
		// Locomotion starts disabled while the boss is hidden and entering.
		EnableAnims(false);
	}

	/// <summary>
	/// Does nothing without a move controller, so a stationary boss never enables locomotion and
	/// animsEnabled stays false.
	/// </summary>
	private void EnableAnims(bool newState) {
		if (moveController != null) {
			animsEnabled = newState;
			
			if (idleAnim != null)
				idleAnim.enabled = newState;
			if (walkAnim != null)
				walkAnim.enabled = newState;
			if (runAnim != null)
				runAnim.enabled = newState;	
		}
	}

	/// <summary>
	/// Runs the one-time entry actions for stateNext and then commits it into state. Update calls
	/// it when stateNext changes, and ATTACK and STOMP polling call it directly to repeat their
	/// state. Resetting the move target to the player undoes the retarget made by DASH.
	/// </summary>
	private void InitState() {
		if (moveController != null)
			moveController.target = player;

		switch (stateNext) {
		// Starts the first enter clip, which Update keeps rewinding, so the model holds its first
		// frame while hidden and off the Enemies layer; enterAnims must not be empty.
		case State.HIDDEN:
			curAnim = enterAnims[0].name;
			characterAnimation.Play(curAnim);
			Show(false);
			Active(false);
			break;
		case State.ENTER:
			Show(true);
			characterAnimation.Stop(curAnim);
			if (playAllEnterAnims) {
				// Update's ENTER case then cross-fades clips 0, 1, 2 and so on as each one
				// finishes.
				animIndex = 0;
			} else {
				CrossFadeRandom(enterAnims);
			}
			SceneManager.Instance.PlayGameplayMusic();
			PlayerController.Instance.IsAiming = false;
			if (bossType == BossType.NIKLAS) {
				DialogBox.Instance.DoDialog(DialogData.dialogNIklasEnterMsg, transform.position, true);
			} else if (bossType == BossType.EDGAR) {
				PathfinderMoveController pmc = GetComponent<PathfinderMoveController>();
				if (pmc != null)
					Destroy(pmc);
				DialogBox.Instance.DoDialog(DialogData.dialogEdgarEnterMsg, transform.position, true);
			} else if (bossType == BossType.CAYHILLE) {
				DialogBox.Instance.DoDialog(DialogData.dialogCayhilleEnterMsg, transform.position, true);
			}
			break;
		case State.PREPARE:
			if (bossType == BossType.NIKLAS) {
				foreach (NiklasTentacle tent in tentacles) {
					tent.OnChangeAnim(NiklasTentacle.State.GROW);
				}
			}
			CrossFadeRandom(prepareAnims);
			break;
		// Picks the next state now but applies it 3 to 5 s later: half the time chase if mobile,
		// otherwise attack if the player is visible, otherwise chase if mobile. A boss without a
		// move controller that cannot see the player schedules nothing here.
		case State.IDLE:
			characterAnimation.Stop();
			if (moveController != null && UnityEngine.Random.Range(0,2) == 0)
				ChangeStateTo(State.CHASE, UnityEngine.Random.Range(3.0f, 5.0f));
			else if (CanSeeTarget(playerGO) > 0)
				ChangeStateTo(State.ATTACK, UnityEngine.Random.Range(3.0f, 5.0f));
			else if (moveController != null)
				ChangeStateTo(State.CHASE, UnityEngine.Random.Range(3.0f, 5.0f));
			break;
		case State.CHASE:
			if (moveController != null)
				moveController.moveSpeed = moveSpeed;
			EnableAnims(true);
			// Update's CHASE case can bring ATTACK sooner, because ChangeStateTo accepts an
			// earlier time for the same state.
			ChangeStateTo(State.ATTACK, UnityEngine.Random.Range(2.0f, 4.0f));
			break;
		case State.ATTACK:
			// CanSeeTarget returns -1 without line of sight, and the boss goes back to chasing
			// almost at once.
			if (CanSeeTarget(playerGO) < 0) {
				ChangeStateTo(State.CHASE, 0.1f);
				break;
			}
			if (moveController != null)
				moveController.moveSpeed = 0;
			EnableAnims(false);

			int index;
			
			// CAYHILLE summons one time in three while below the cap; otherwise the choice goes by
			// distance. With ranges 11 and 18, a distance of 14 gives an attack-2 clip. Past 18,
			// the boss dashes if it has run clips and a move controller; otherwise it plays attack
			// 3 and fires projectiles, or taunts once a projectile is set and the minion cap is
			// reached.
			if (bossType == BossType.CAYHILLE && minions.Count < minionMax && UnityEngine.Random.Range(0, 3) == 0) {
				index = UnityEngine.Random.Range(0, attackType3Anims.Length);
				CrossFadeAnim(attackType3Anims, index);
				if (minionTimer == null) {
					minionTimer = new Timer(minionDelay, SpawnMinion, true);
				} else if (!minionTimer.Running) {
					minionTimer.Start(minionDelay);
				}
			} else if (playerDistance <= attack1Range) {
				index = UnityEngine.Random.Range(0, attackType1Anims.Length);
				CrossFadeAnim(attackType1Anims, index);
			} else if (playerDistance <= attack2Range) {
				index = UnityEngine.Random.Range(0, attackType2Anims.Length);
				CrossFadeAnim(attackType2Anims, index);
				foreach (NiklasTentacle tent in tentacles) {
					// Offsets the tentacle state from ATTACK by the chosen clip index plus one, so
					// the tentacles follow whichever attack-2 clip was picked.
					tent.OnChangeAnim(NiklasTentacle.State.ATTACK + index + 1);
				}
			} else if (projectile == null || minions.Count < minionMax) {
				if (runAnims.Length > 0 && moveController != null) {
					ChangeStateTo(State.DASH, 0.1f);
				} else {
					index = UnityEngine.Random.Range(0, attackType3Anims.Length);
					CrossFadeAnim(attackType3Anims, index);
					if (projectile != null) {
						if (fireTimer == null) {
							fireTimer = new Timer(fireDelay, FireProjectile, true);
						} else if (!fireTimer.Running) {
							fireTimer.Start(fireDelay);
						}
					}
				}
			} else {
				CrossFadeRandom(tauntAnims);
			}
			break;
		// Freezes target at the player's current position and sends the move controller there;
		// only ATTACK schedules DASH, and only when a move controller exists.
		case State.DASH:
			characterAnimation.Stop();
			moveController.moveSpeed = moveSpeed;
			target.position = player.position;
			moveController.target = target;
			break;
		// stompTimer calls StompAttack after stompDelay, timed against the attack-3 clip.
		case State.STOMP:
			index = UnityEngine.Random.Range(0, attackType3Anims.Length);
			CrossFadeAnim(attackType3Anims, index);
			if (stompTimer == null) {
				stompTimer = new Timer(stompDelay, StompAttack, true);
			} else if (!stompTimer.Running) {
				stompTimer.Start(stompDelay);
			}
			break;
		case State.GETHIT:
			CrossFadeRandom(gethitAnims);
			// Rewinding restarts the clip, so a repeated hit replays it from the start.
			characterAnimation.Rewind();
			break;
		case State.DEATH:
			// Clearing moveController stops UpdateMovement and EnableAnims for the rest of the
			// boss's life.
			moveController = null;
			EnableAnims(false);
			if (rigidbody != null)
				Destroy(rigidbody);
			if (collider != null)
				Destroy(collider);
			// Every minion is ordered to die, and the list is emptied.
			foreach (Enemy minion in minions) {
				minion.stateNext = State.DEATH;
			}
			minions.Clear();
			CrossFadeRandom(deathAnims);
			foreach (NiklasTentacle tent in tentacles) {
				tent.OnChangeAnim(NiklasTentacle.State.SHRINK);
			}
			if (bossType == BossType.NIKLAS) {
				DialogBox.Instance.DoDialog(DialogData.dialogNIklasDeathMsg, transform.position, true);
			} else if (bossType == BossType.EDGAR) {
				DialogBox.Instance.DoDialog(DialogData.dialogEdgarDeathMsg, transform.position, true);
			} else if (bossType == BossType.CAYHILLE) {
				DialogBox.Instance.DoDialog(DialogData.dialogCayhilleDeathMsg, transform.position, true);
			}
			break;
		}
		// Entry actions that scheduled a change through ChangeStateTo still commit this state
		// first; the scheduled one arrives later through stateTimer.
		state = stateNext;
	}

	/// <summary>
	/// Each frame it pins NIKLAS, prunes minions, checks for a fall, updates target and distance,
	/// runs any pending InitState, turns, polls the current state and then blends locomotion.
	/// </summary>
	void Update() {
		if (bossType == BossType.NIKLAS)
			myTransform.position = spawnPos;

		// Iterates over a copy because removing from the list inside its own foreach would throw.
		foreach (Enemy minion in new System.Collections.ArrayList(minions)) {
			if ((minion != null && minion.state == State.DEAD) ||  minion.state == State.DEATH)
				minions.Remove(minion);
		}
		
		// Below y = -100 the boss is destroyed together with its timers.
		if (myTransform.position.y < -100) {
			Debug.Log ("Enemy fell off map!");
			Destroy();
			return;
		}
		if (state != State.DASH) {
			target.position = player.position;
		}
		
		playerDistance = (myTransform.position - target.position).magnitude;
		
		if (stateNext != state)
			InitState();
		
		// LookAt then RotateTowards from the previous rotation caps turning at 10 degrees per
		// frame, or 600 degrees per second at 60 fps.
		Quaternion rotationPrev = transform.rotation;
		myTransform.LookAt(target.position);
		Quaternion rotation = Quaternion.RotateTowards(rotationPrev, myTransform.rotation, 10.0f);
		transform.rotation = rotation;
		
		switch (state) {
		case State.HIDDEN:
			// invincibleTimer is set to 100 every frame while hidden, entering or preparing, and
			// set to 0 only when PREPARE ends.
			healthController.invincibleTimer = 100;

			characterAnimation.Rewind(curAnim);
			break;
		case State.ENTER:
			healthController.invincibleTimer = 100;

			if (!characterAnimation.IsPlaying(curAnim)) {
				if (playAllEnterAnims) {
					// Post-increment passes the current index: with three clips, indices 0, 1 and
					// 2 play, and the call with 3 returns false and moves on to PREPARE.
					if (!CrossFadeAnim(enterAnims, animIndex ++)) {
						stateNext = State.PREPARE;
					}
				} else {
					stateNext = State.PREPARE;
				}
			}
			break;
		case State.PREPARE:
			healthController.invincibleTimer = 100;

			// When the prepare clip ends, the boss joins the Enemies layer and starts idling.
			// Non-CAYHILLE bosses with a minion prefab start spawning, the dialog closes and
			// generators turn on.
			if (!characterAnimation.IsPlaying(curAnim)) {
				Active(true);
				healthController.invincibleTimer = 0;
				stateNext = State.IDLE;
				if (minion != null && bossType != BossType.CAYHILLE) {
					if (minionTimer == null) {
						minionTimer = new Timer(minionDelay, SpawnMinion, true);
					} else if (!minionTimer.Running) {
						minionTimer.Start(minionDelay);
					}
				}
				DialogBox.Instance.Close();
				if (EnemyGeneratorManager.Instance != null)
					EnemyGeneratorManager.Instance.EnableGenerators(true);
			}
			break;
		case State.CHASE:
			if (playerDistance <= attack2Range)
				ChangeStateTo(State.ATTACK, 0.1f);
			break;
		case State.ATTACK:
			if (!characterAnimation.IsPlaying(curAnim)) {
				// Within attack2Range, or always for CAYHILLE, the boss returns to IDLE; otherwise
				// InitState re-picks an attack in place, which can lead to a dash.
				if (playerDistance <= attack2Range || bossType == BossType.CAYHILLE) {
					stateNext = State.IDLE;
				} else {
					InitState();
				}
			}
			break;
        case State.DASH:
			// The dash ends within 3 units of the frozen dash point.
			if (playerDistance <= 3) {
				moveController.moveSpeed = 0;
				stateNext = State.STOMP;
			}
			break;
        case State.STOMP:
			if (!characterAnimation.IsPlaying(curAnim)) {
				if (playerDistance >= stompRange) {
					stateNext = State.IDLE;
				} else {
					InitState();
				}
			}
			break;
		case State.GETHIT:
			if (!characterAnimation.IsPlaying(curAnim)) {
				stateNext = State.IDLE;
			}
			break;
		case State.DEATH:
			// After the death clip, input is blocked and the camera fades to 0.75 over 2 s; iTween
			// then calls FadeComplete on this object.
			if (!characterAnimation.IsPlaying(curAnim)) {
				DialogBox.Instance.Close();
				SceneManager.Instance.blockInput = true;
				UIManager.instance.blockInput = true;
				iTween.CameraFadeTo(iTween.Hash("amount", 0.75f, "time", 2, "onComplete", "FadeComplete", "onCompleteTarget", gameObject));
			}
			break;
		}

		if (moveController != null)
			UpdateMovement();
		
		statePrev = state;
	}

	/// <summary>
	/// Locomotion is enabled every frame, but idle is switched off while an action clip named by
	/// curAnim plays. Example with walkSpeed 1, runSpeed 3 and forwardSpeed 2: runWeight is 0.667,
	/// walkWeight is 1 - 0.667 = 0.333, and idle weight is 0. At 0.5, walk and idle each get 0.5.
	/// </summary>
	private void UpdateMovement() {
		EnableAnims(true);
		
		if (idleAnim != null) {
			if (characterAnimation.IsPlaying(curAnim)) {
				idleAnim.enabled = false;
			} else if (animsEnabled) {
				idleAnim.enabled = true;
			}
		}
		
		Vector3 velocity = new Vector3(moveController.movementDirection.x, 0, moveController.movementDirection.z);
		float forward = Vector3.Dot(myTransform.forward, velocity);
		float sideways = Vector3.Dot(myTransform.right, velocity);
		
		// Moving against the facing direction gives a negative sign, so the walk and run clips
		// play backwards.
		float sign = forward >= 0 ? 1 : -1;
		
		float forwardSpeed = Mathf.Abs(forward);
		float sidewaysSpeed = Mathf.Abs(sideways);
		
		// When motion is mostly forward, the sideways part is folded into forward speed.
		if (forwardSpeed >= sidewaysSpeed) {
			forwardSpeed += sidewaysSpeed;
			sidewaysSpeed = 0;
		}
		
		// The direction is clamped to 1 and then scaled by the controller's current speed.
		forwardSpeed = Mathf.Clamp01(forwardSpeed);
		forwardSpeed *= moveController.currentSpeed;
		
		float runWeight;
		if (forwardSpeed > walkSpeed) {
			runWeight = Mathf.Clamp01(forwardSpeed / runSpeed);
		} else {
			runWeight = 0.0f;
		}
		
		float runCycle = (forwardSpeed / runSpeed) / scale;

		float walkWeight = Mathf.Clamp01(forwardSpeed / walkSpeed);
		float walkCycle = (forwardSpeed / walkSpeed) / scale;
		
		if (runAnim != null) {
			walkWeight -= runWeight;
			runAnim.weight = runWeight;
			runAnim.speed = runCycle * sign;
		} else {
			runWeight = 0;
		}
		if (walkAnim != null) {
			walkAnim.weight = walkWeight;
			walkAnim.speed = walkCycle * sign;
		}
		if (idleAnim != null) {
			idleAnim.weight = Mathf.Clamp01(1 - (runWeight + walkWeight));
		}
	}

	/// <summary>
	/// Reschedules only for a different state or an earlier time, so repeated calls with longer
	/// delays never push a pending change back. Because of the short-circuit, TimeLeft is read only
	/// once stateChange already equals newState, after an earlier call created the timer. Any
	/// rescheduling also stops projectile fire.
	/// </summary>
	private void ChangeStateTo(State newState, float time) {
		if (stateChange != newState || time < stateTimer.TimeLeft) {
			stateChange = newState;
			if (fireTimer != null)
				fireTimer.Stop();
			if (stateTimer == null) {
				stateTimer = new Timer(time, ChangeState, true);
			} else {
				stateTimer.Start(time);
			}
		}
	}

	/// <summary>
	/// Resetting stateChange to NONE lets the next ChangeStateTo for the same state schedule again.
	/// </summary>
	private void ChangeState() {
		stateNext = stateChange;
		stateChange = State.NONE;
	}
	
	private void Show(bool state) {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers) {
			// Skips every renderer whose hierarchy root has a NiklasTentacle anywhere beneath it.
			if (r.gameObject.transform.root.GetComponentInChildren<NiklasTentacle>() == null)
				r.enabled = state;
		}
	}
	
	/// <summary>
	/// OnGotHit treats layer 0 as not yet active or already killed.
	/// </summary>
	private void Active(bool state) {
		if (state) {
			gameObject.layer = LayerMask.NameToLayer("Enemies");
			gameObject.tag = "Enemy";
		} else {
			gameObject.layer = 0;
			gameObject.tag = "Untagged";
		}
	}
	
	/// <summary>
	/// Returns false and leaves curAnim unchanged when the index is past the end, which is how the
	/// ENTER sequence detects its last clip.
	/// </summary>
	private bool CrossFadeAnim(AnimationClip[] anims, int value) {
		if (anims.Length > value) {
			curAnim = anims[value].name;
			characterAnimation.CrossFade(curAnim);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// With an empty array, curAnim keeps naming the previous clip, so polling waits on that one.
	/// </summary>
	private bool CrossFadeRandom(AnimationClip[] anims) {
		if (anims.Length > 0) {
			curAnim = anims[UnityEngine.Random.Range(0, anims.Length)].name;
			characterAnimation.CrossFade(curAnim);
			return true;
		}
		return false;
	}

	private void OnGotHit(RayAndHit rayAndHit) {
		// Moving to layer 0 makes this branch run once, so points are awarded only once. Without
		// death clips the boss is destroyed at once; other hits only interrupt IDLE.
		if (healthController.health == 0 && gameObject.layer != 0) {
			GameManager.Instance.points += points;
			gameObject.layer = 0;
			gameObject.tag = "Untagged";
			EnableAnims(true);
			StopTimers();
			if (deathAnims.Length > 0) {
				stateNext = State.DEATH;
			} else {
				this.Destroy();
			}
			if (EnemyGeneratorManager.Instance != null) {
				EnemyGeneratorManager.Instance.EnableGenerators(false);
				EnemyGeneratorManager.Instance.KillEnemies();
			}
		} else if (state == State.IDLE) {
			stateNext = State.GETHIT;
		}
		if (state == State.GETHIT || state == State.DEATH) {
			foreach (NiklasTentacle tent in tentacles) {
				tent.OnChangeAnim(NiklasTentacle.State.IDLE);
			}
		}
	}

	/// <summary>
	/// Stops the timers without destroying them; KillTimers below also destroys them.
	/// </summary>
	private void StopTimers() {
		if (minionTimer != null)
			minionTimer.Stop();
		if (fireTimer != null)
			fireTimer.Stop();
		if (stateTimer != null)
			stateTimer.Stop();
	}

	private void KillTimers() {
		StopTimers();
		if (minionTimer != null)
			minionTimer.Destroy();
		if (fireTimer != null)
			fireTimer.Destroy();
		if (stateTimer != null)
			stateTimer.Destroy();
	}
	
	private void Destroy() {
		KillTimers();
		UnityEngine.Object.Destroy(gameObject);
	}
	
	/// <summary>
	/// Casts from the top of the boss's collider to the middle of the target's, up to 100 units,
	/// ignoring the Enemies layer. It returns the squared distance if the target is hit first and
	/// lies within 45 degrees of forward, so 10 units gives 100; otherwise it returns -1, and
	/// callers only test the sign.
	/// </summary>
	public float CanSeeTarget(GameObject go) {
		RaycastHit hit;
		Vector3 targetPos = go.transform.position;
		targetPos.y += go.collider.bounds.size.y / 2;
		Vector3 myPos = myTransform.position;
		myPos.y += collider.bounds.size.y;
		Vector3 direction = targetPos - myPos;
		if (Physics.Raycast(myPos, direction, out hit, 100f, raycastMask))
			if (hit.transform == go.transform)
				if (Vector3.Angle(direction, myTransform.forward) < 45)
					return direction.sqrMagnitude;
		return -1;
	}

	private void StompAttack() {
		stompHitbox.SendMessage("OnTriggered");
		// Shakes the camera for 1 s, and ResetCamera then zeroes its local position.
		iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 1, "onComplete", "ResetCamera", "onCompleteTarget", gameObject));
		if (stompSound.Length > 0) {
			AudioManager.Instance.PlaySnd(stompSound[UnityEngine.Random.Range(0, stompSound.Length)], myTransform);
		}
	}

	private void ResetCamera() {
		Camera.main.transform.localPosition = Vector3.zero;
	}
	
	private void FireProjectile() {
		Vector3 position = firePoint.position;
		Vector3 target = player.position;
		// Aims at a point raised by the height of the player's collider, and marks the boss as the
		// projectile's owner.
		target.y += player.collider.bounds.size.y;
		Vector3 diff = target - position;
		Quaternion newRot = Quaternion.LookRotation(diff, Vector3.forward);
		GameObject proj = Instantiate(projectile, position, newRot) as GameObject;
		proj.GetComponent<Projectile>().Owner = transform.gameObject;
	}

	/// <summary>
	/// Non-CAYHILLE bosses restart minionTimer here to keep spawning; CAYHILLE spawns only when an
	/// ATTACK restarts the timer, and its minions start ungrounded.
	/// </summary>
	private void SpawnMinion() {
		if (minions.Count < minionMax) {
			GameObject m = Instantiate(minion, minionPoint.position, minionPoint.rotation) as GameObject;
			minions.Add(m.GetComponent<Enemy>());
			if (bossType == BossType.CAYHILLE) {
				EnemyMoveController emc = m.GetComponent<EnemyMoveController>();
				emc.grounded = false;
			}
		}
		if (bossType != BossType.CAYHILLE)
			minionTimer.Start(minionDelay);
	}
	
	/// <summary>
	/// Unlocks map items and saves before showing the loading screen and loading the market level.
	/// </summary>
	private void FadeComplete() {
		GameManager.Instance.UnlockMapItems();
		GameManager.Instance.SaveGame();
		Instantiate(Resources.Load("_LoadingScreen"), Vector3.zero, Quaternion.identity);
		Application.LoadLevel("market");
	}
}
