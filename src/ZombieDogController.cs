/*
 * Runs an enemy through a per-frame state machine (enter, patrol, alert, chase, strafe, attack,
 * get-hit, death) and blends its walk, run, strafe and idle animations from the move controller's
 * direction and speed. Start finds the player by tag, adds a move controller when no
 * PatrolMoveController exists, and sorts clips into layer 1 for looping locomotion and layer 2 for
 * one-shot actions. Update applies stateNext at the top of each frame, so a transition set during
 * a frame, or by a timer callback such as ChangeState, DoAttack or PlayAmbient, takes effect on
 * the next frame. OnGotHit switches to GETHIT or DEATH and may drop items.
 */
using UnityEngine;

[RequireComponent(typeof(EnemyMoveController))]
public class ZombieDogController : Enemy {
	
	public float moveSpeed = 1;
	/// <summary>
	/// walkSpeed and runSpeed divide the forward speed to get blend weights and playback speeds in
	/// Update.
	/// </summary>
	public float walkSpeed = 1;
	public float runSpeed = 3;
	public float strafeSpeed = 3;
	public float enterRange = 30;
	public float alertRange = 15;
	public float attackRange = 3;
	public float enterAnimSpeed = 1;
	public float strafeAnimSpeed = 4;
	public float attackDelay = 0.5f;
	public bool doStrafe = false;
	public bool doEnter = false;
	public bool isExplosive = false;
	/// <summary>
	/// Set once the enter clip has started; OnEnable uses it to send a re-enabled enemy straight to
	/// PATROL instead of replaying its entry.
	/// </summary>
	bool didEnter = false;

	public float attackSpeed;
	public float attackJump;

	public Renderer myRenderer;

	public RangedWeapon gun;

	public AnimationClip[] idle;
	public AnimationClip[] walk;
	public AnimationClip[] run;
	public AnimationClip[] strafeLeft;
	public AnimationClip[] strafeRight;
	public AnimationClip[] enter;
	public AnimationClip[] alert;
	public AnimationClip[] attack;
	/// <summary>
	/// Indexed by attackNum, so each entry pairs with the attack clip at the same index; DoAttack
	/// falls back to index 0.
	/// </summary>
	public EnemyHitbox[] attackHitbox;
	public AnimationClip[] gethitFront;
	public AnimationClip[] gethitBack;
	public AnimationClip[] deathFront;
	public AnimationClip[] deathBack;
	public AnimationClip[] deadIdleFront;
	public AnimationClip[] deadIdleBack;

	/// <summary>
	/// The chosen layer-1 states, kept so their weight and speed can be set every frame; run and
	/// strafe stay null when their arrays are empty.
	/// </summary>
	AnimationState idleAnim;
	AnimationState walkAnim;
	AnimationState runAnim;
	AnimationState strafeLeftAnim;
	AnimationState strafeRightAnim;

	public AudioClip[] ambientSound;
	public AudioClip[] attackSound;
	Timer ambientTimer;

	public GameObject[] items;

	/// <summary>
	/// Name of the current layer-2 one-shot clip; Update polls it to learn when entry, alert,
	/// attack, hit and death clips finish.
	/// </summary>
	string curAnim;
	
	GameObject playerGO;

	Transform myTransform;
	Transform player;
	float height;
	Animation characterAnimation;

	EnemyMoveController moveController;
	HealthController healthController;
	
	bool playerInRange = false;
	bool animsEnabled = false;
	int attackNum;
	Timer attackTimer;
	Timer stateTimer;
	
	/// <summary>
	/// Pauses the ambient timer while disabled; OnEnable resumes it.
	/// </summary>
	void OnDisable() {
		if (ambientTimer != null) ambientTimer.Stop();
	}
	
	void OnEnable() {
		if (didEnter) stateNext = State.PATROL;
		if (ambientTimer != null) ambientTimer.Start();
	}

	// Use this for initialization
	void Start() {
		myTransform = transform;
		healthController = GetComponent<HealthController>();
		characterAnimation = GetComponentInChildren<Animation>();
		playerGO = GameObject.FindWithTag("Player");
		player = playerGO.transform;
		if (GetComponent<PatrolMoveController>() == null){
			if (AstarPath.active){
				gameObject.AddComponent("PathfinderMoveController");
			}else{
				gameObject.AddComponent("SimpleMoveController");
			}
		}
		moveController = GetComponent<EnemyMoveController>();
		moveController.target = player;
		// Height is later used to lift dropped items to mid-body; the cast throws if the collider
		// is not a CapsuleCollider.
		height = ((CapsuleCollider)collider).height;

		// Looping clips go on layer 1 to blend as locomotion; the one-shot clips below go on layer
		// 2 and override them while playing.
		foreach (AnimationClip clip in idle){
			clip.wrapMode = WrapMode.Loop;
			characterAnimation[clip.name].layer = 1;
		}
		foreach (AnimationClip clip in walk){
			clip.wrapMode = WrapMode.Loop;
			characterAnimation[clip.name].layer = 1;
		}
		foreach (AnimationClip clip in run){
			clip.wrapMode = WrapMode.Loop;
			characterAnimation[clip.name].layer = 1;
		}
		foreach (AnimationClip clip in strafeLeft){
			clip.wrapMode = WrapMode.Loop;
			characterAnimation[clip.name].layer = 1;
		}
		foreach (AnimationClip clip in strafeRight){
			clip.wrapMode = WrapMode.Loop;
			characterAnimation[clip.name].layer = 1;
		}
		foreach (AnimationClip clip in enter){
			characterAnimation[clip.name].layer = 2;
			characterAnimation[clip.name].wrapMode = WrapMode.Once;
			characterAnimation[clip.name].speed = enterAnimSpeed;
		}
		foreach (AnimationClip clip in alert){
			characterAnimation[clip.name].layer = 2;
			characterAnimation[clip.name].wrapMode = WrapMode.Once;
		}
		foreach (AnimationClip clip in attack){
			characterAnimation[clip.name].layer = 2;
			characterAnimation[clip.name].wrapMode = WrapMode.Once;
		}
		foreach (AnimationClip clip in gethitFront){
			characterAnimation[clip.name].layer = 2;
			characterAnimation[clip.name].wrapMode = WrapMode.Once;
		}
		foreach (AnimationClip clip in gethitBack){
			characterAnimation[clip.name].layer = 2;
			characterAnimation[clip.name].wrapMode = WrapMode.Once;
		}
		foreach (AnimationClip clip in deathFront){
			characterAnimation[clip.name].layer = 2;
			characterAnimation[clip.name].wrapMode = WrapMode.Once;
		}
		foreach (AnimationClip clip in deathBack){
			characterAnimation[clip.name].layer = 2;
			characterAnimation[clip.name].wrapMode = WrapMode.Once;
		}
		
		// Keeps the layer-1 clips in step so blended walk and run cycles line up.
		characterAnimation.SyncLayer(1);
		
		// idle and walk must be non-empty: with length 0, Random.Range(0,0) returns 0 and idle[0]
		// throws.
		idleAnim = characterAnimation[idle[Random.Range(0,idle.Length)].name];
		walkAnim = characterAnimation[walk[Random.Range(0,walk.Length)].name];
		if (run.Length>0) runAnim = characterAnimation[run[Random.Range(0,run.Length)].name];
		if (strafeLeft.Length>0) strafeLeftAnim = characterAnimation[strafeLeft[Random.Range(0,strafeLeft.Length)].name];
		if (strafeRight.Length>0) strafeRightAnim = characterAnimation[strafeRight[Random.Range(0,strafeRight.Length)].name];
		
		if (gun != null) gun.Enable();
		
		// A hidden entrant has its renderer off, the default layer and no Enemy tag, and its
		// locomotion disabled until the enter clip ends.
		if (doEnter){
			Show(false);
			myRenderer.enabled = false;
			gameObject.layer = 0;
			gameObject.tag = "Untagged";
			EnableAnims(false);
			stateNext = State.ENTER;
		}else{
			EnableAnims(true);
			stateNext = State.PATROL;
		}
	}
	
	/// <summary>
	/// animsEnabled records the choice so Update knows whether idle may be switched back on.
	/// </summary>
	void EnableAnims(bool state){
		animsEnabled = state;
		idleAnim.enabled = state;
		walkAnim.enabled = state;
		if (runAnim != null) runAnim.enabled = state;
		if (strafeLeftAnim != null) strafeLeftAnim.enabled = state;
		if (strafeRightAnim != null) strafeRightAnim.enabled = state;
	}
	
	void Show(bool state){
		myRenderer.enabled = state;
		if (state){
			gameObject.layer = LayerMask.NameToLayer("Enemies");
			gameObject.tag = "Enemy";
		}else{
			gameObject.layer = 0;
			gameObject.tag = "Untagged";
		}
	}

	// Update is called once per frame
	void Update () {
		// Commit the pending transition first; anything that sets stateNext later in this frame is
		// applied on the next one.
		if (stateNext != state) state = stateNext;
		Vector3 targetDir = myTransform.position - player.position;
		float distToPlayer = targetDir.magnitude;

		if (state == State.ENTER){
			moveController.moveSpeed = 0;
			if (!didEnter){
				// The enemy stays invisible and still until the player comes within enterRange.
				if (distToPlayer<=enterRange){
					didEnter = true;
					Show(true);
					curAnim = enter[Random.Range(0,enter.Length)].name;
					characterAnimation.CrossFade(curAnim);
				}
			}else{
				if (!characterAnimation.IsPlaying(curAnim)) {
					EnableAnims(true);
					stateNext = State.PATROL;
				}
			}
		}else if (state == State.IDLE){
			moveController.moveSpeed = 0;
			// ChangeStateTo arms the timer only once per target, so staying in IDLE does not keep
			// restarting the 1 to 3 second delay back to CHASE.
			ChangeStateTo(State.CHASE, Random.Range(1f, 3f));
		}else if (state == State.PATROL){
			moveController.moveSpeed = 0;
			// CanSeeTarget only compares distance against alertRange.
			if (CanSeeTarget()){
				if (alert.Length>0){
					stateNext = State.ALERT;
					curAnim = alert[Random.Range(0,alert.Length)].name;
					characterAnimation.CrossFade(curAnim);
				}else{
					stateNext = State.CHASE;
				}
			}
		}else if (state == State.ALERT){
			moveController.moveSpeed = 0;
			if (!characterAnimation.IsPlaying(curAnim)) {
				stateNext = State.CHASE;
			}
		}else if (state == State.CHASE){
			moveController.moveSpeed = moveSpeed;
			moveController.strafeEnabled = false;
			EnableAnims(true);
			if (distToPlayer<=attackRange){
				// Without a gun, range alone decides; with one, the gun must also report
				// CanAttack. Explosive enemies self-destruct instead of attacking.
				if (gun == null || (gun != null && gun.CanAttack)){
					if (isExplosive){
						SelfDestruct();
					}else{
						stateNext = State.ATTACK;
					}
				}
			}
		}else if (state == State.STRAFE){
			// The timer is armed toward CHASE, then stateChange is overwritten by range, and
			// ChangeState later copies stateChange into stateNext.
			ChangeStateTo(State.CHASE, Random.Range(1f, 3f));
			moveController.moveSpeed = moveSpeed;
			moveController.strafeEnabled = true;
			EnableAnims(true);
			if (distToPlayer>attackRange){
				stateChange = State.CHASE;
			}else{
				stateChange = State.ATTACK;
			}
		}else if (state == State.ATTACK){
			moveController.strafeEnabled = false;
			// A player on layer 0 ends the attack: the enemy stops and goes to NONE.
			if (player.gameObject.layer == 0) {
				moveController.moveSpeed = 0;
				stateNext = State.NONE;
			}else{
				if (gun != null && (!gun.CanAttack || (attackTimer != null && attackTimer.Running))) {
					state = stateNext;
				}else{
					// statePrev is last frame's state, so on the first ATTACK frame these tests
					// fail and an attack starts; afterwards a strafer leaves for STRAFE at once,
					// and others return to CHASE when the player is out of range.
					if (statePrev==State.ATTACK && doStrafe){
						stateNext = State.STRAFE;
					}else if (statePrev==State.ATTACK && distToPlayer>attackRange){
						stateNext = State.CHASE;
					}else if (attack.Length>0 && !characterAnimation.IsPlaying(curAnim)) {
						//the enemy just attacked, should we keep attacking, go into idle, or go into other mode?
						if (statePrev==State.ATTACK && Random.Range(0,2)==0){
							stateNext = State.IDLE;
						}else{
							attackNum = Random.Range(0,attack.Length);
							curAnim = attack[attackNum].name;
							characterAnimation.CrossFade(curAnim);
							moveController.moveSpeed = 0;
							// The timer pairing attackDelay with DoAttack is built on the first
							// attack and restarted on later ones.
							if (attackTimer == null){
								attackTimer = new Timer(attackDelay, DoAttack, true);
							}else{
								attackTimer.Start();
							}
							if (attackSound.Length>0) AudioSource.PlayClipAtPoint(attackSound[Random.Range(0,attackSound.Length)], myTransform.position, 1);
						}
					}
				}
			}
		}else if (state == State.GETHIT){
			moveController.moveSpeed = 0;
			if (!characterAnimation.IsPlaying(curAnim)) {
				stateNext = State.CHASE;
			}
		}else if (state == State.DEATH){
			moveController.moveSpeed = 0;
			if (!characterAnimation.IsPlaying(curAnim)) {
				if (deadIdleFront.Length>0){
					curAnim = deadIdleFront[Random.Range(0,deadIdleFront.Length)].name;
					characterAnimation.Play(curAnim);
				}else{
					Shader GhostShader = Shader.Find("Transparent/Diffuse");
					Renderer[] rends = GetComponentsInChildren<Renderer>();
					foreach(Renderer r in rends){
						r.material.shader = GhostShader;
						r.material.color = new Color(0.5f,0.5f,0.5f,1.0f);
					}
					iTween.FadeTo(gameObject, iTween.Hash("alpha", 0, "onComplete", "Destroy"));
				}
				stateNext = State.DEAD;
			}
		}
		
		if (state == State.PATROL || state == State.CHASE) {
			if (ambientTimer == null) {
				// Random.Range(2,5) is the int overload, giving 2, 3 or 4.
				ambientTimer = new Timer(Random.Range(2, 5), PlayAmbient, true);
			}else if (!ambientTimer.Running) {
				ambientTimer.Start();
			}
		}else if (ambientTimer!=null && ambientTimer.Running){
			ambientTimer.Stop();
		}
		
		// Idle is muted while a one-shot plays and only comes back if locomotion is enabled, so
		// hidden or dead enemies do not idle.
		if (characterAnimation.IsPlaying(curAnim)){
			idleAnim.enabled = false;
		}else if (animsEnabled){
			idleAnim.enabled = true;
		}

		//find relative direction
		//update animation
		Vector3 movement = new Vector3(moveController.movementDirection.x, 0, moveController.movementDirection.z);
		// Projecting flat movement onto the facing and right axes splits it into forward and
		// sideways parts; their signs set playback direction.
		float forwardAmt = Vector3.Dot(myTransform.forward, movement);
		float strafeAmt = Vector3.Dot(myTransform.right, movement);
		float forwardMult = forwardAmt>=0 ? 1 : -1;
		float strafeMult = strafeAmt>=0 ? 1 : -1;
		float forwardValue = Mathf.Abs(forwardAmt);
		float strafeValue = Mathf.Abs(strafeAmt);
		// When forward dominates, the sideways part is folded in and strafing dropped: forward 0.8
		// and strafe 0.6 become 1.4, clamped to 1, and 0.
		if (forwardValue>=strafeValue){
			forwardValue += strafeValue;
			strafeValue = 0;
		}
		forwardValue = Mathf.Clamp01(forwardValue);
		// Now in speed units. With currentSpeed 2, walkSpeed 1 and runSpeed 3: runValue 0.67,
		// walkValue 1 minus 0.67 = 0.33, run plays at 0.67x and walk at 2x.
		forwardValue *= moveController.currentSpeed;
		float runValue;
		if (forwardValue>walkSpeed) {
			runValue = Mathf.Clamp01(forwardValue/runSpeed);
		}else{
			runValue = 0;
		}
		float runSpeedAmt = forwardValue/runSpeed;
		float walkValue = Mathf.Clamp01(forwardValue/walkSpeed);
		float walkSpeedAmt = forwardValue/walkSpeed;

		if (runAnim!=null) {
			walkValue = walkValue - runValue;
			runAnim.weight = runValue;
			runAnim.speed = runSpeedAmt * forwardMult;
		}else{
			// Zeroed so the idle weight below ignores run.
			runValue = 0;
		}
		walkAnim.weight = walkValue;
		walkAnim.speed = walkSpeedAmt * forwardMult;
		
		float strafeValueClamp = 0;
		if (strafeLeftAnim!=null && strafeRightAnim!=null){
			if (strafeValue>0){
				// Weight starts at a 0.2 floor: strafeValue 1.2 with strafeSpeed 3 gives 0.6,
				// played at 0.6 times strafeAnimSpeed.
				strafeValueClamp = Mathf.Clamp01(0.2f + strafeValue/strafeSpeed);
				if (strafeMult>0){
					strafeLeftAnim.weight = 0;
					strafeRightAnim.weight = strafeValueClamp;
					strafeRightAnim.speed = strafeValueClamp * strafeAnimSpeed;
				}else{
					strafeRightAnim.weight = 0;
					strafeLeftAnim.weight = strafeValueClamp;
					strafeLeftAnim.speed = strafeValueClamp * strafeAnimSpeed;
				}
			}else{
				strafeLeftAnim.weight = 0;
				strafeRightAnim.weight = 0;
			}
		}

		// Idle takes whatever weight is left, for example 0 when walk 0.33 and run 0.67 sum to 1.
		idleAnim.weight = Mathf.Clamp01(1-(runValue + walkValue + strafeValueClamp));
		statePrev = state;
	}
	
	/// <summary>
	/// The ambient timer is destroyed and nulled so Update rebuilds it on demand; the state and
	/// attack timers are only stopped.
	/// </summary>
	void KillTimers(){
		if (ambientTimer != null){
			ambientTimer.Destroy();
			ambientTimer = null;
		}
		if (stateTimer != null) stateTimer.Stop();
		if (attackTimer != null) attackTimer.Stop();
	}

	/// <summary>
	/// Reached by name from iTween and directly from OnGotHit; the one-argument call resolves to
	/// Unity's object Destroy.
	/// </summary>
	void Destroy() {
		KillTimers();
		Destroy(gameObject);
	}

	bool CanSeeTarget() {
		float distToPlayer = Vector3.Distance(player.position, myTransform.position);
		if (distToPlayer > alertRange) {
			return false;
		}
		
		return true;
	}
	
	void PlayAmbient() {
		if (ambientSound.Length>0) AudioSource.PlayClipAtPoint(ambientSound[Random.Range(0,ambientSound.Length)], myTransform.position, 1);
	}
	
	/// <summary>
	/// Arms only when the target differs from the pending stateChange, and never restarts a running
	/// timer; ChangeState resets stateChange to NONE so the same target can be armed again.
	/// </summary>
	void ChangeStateTo(State newState, float time) {
		if (stateChange!=newState){
			stateChange = newState;
			if (stateTimer == null){
				stateTimer = new Timer(time, ChangeState, true);
			}else if (!stateTimer.Running){
				stateTimer.Start(time);
			}
		}
	}
	
	void ChangeState(){
		stateNext = stateChange;
		stateChange = State.NONE;
	}
	
	/// <summary>
	/// A gun aims one unit above the player's origin. Melee instead sets a lunge speed and an
	/// upward velocity change of 2 times gravity times attackJump: gravity 9.81 and attackJump 0.5
	/// give 9.81 units per second.
	/// </summary>
	void DoAttack() {
		if (gun != null){
			Vector3 targetPos = player.position;
			targetPos.y += 1;
			gun.FireWeapon(targetPos);
		}else{
			moveController.moveSpeed = attackSpeed;
			rigidbody.AddRelativeForce(Vector3.up * 2f * Physics.gravity.magnitude * attackJump, ForceMode.VelocityChange);
			if (attackHitbox.Length>attackNum){
				attackHitbox[attackNum].OnAttack();
			}else if (attackHitbox.Length>0){
				attackHitbox[0].OnAttack();
			}
		}
	}
	
	/// <summary>
	/// Sends OnHit to its own root with a hit located at its own position; no receiver is required.
	/// </summary>
	void SelfDestruct() {
		Ray ray = new Ray(myTransform.position, Vector3.forward);
		RaycastHit hitInfo = new RaycastHit();
		hitInfo.point = myTransform.position;
		RayAndHit rayAndHit = new RayAndHit(ray, hitInfo, 1000000f, 0);
		myTransform.root.SendMessage("OnHit", rayAndHit, SendMessageOptions.DontRequireReceiver);
	}

	void OnGotHit(RayAndHit rayAndHit){
		rigidbody.AddForce(rayAndHit.ray.direction * 5, ForceMode.Impulse);
		// Only a health of exactly 0 counts as death; anything else plays a hit reaction.
		if (healthController.health==0){
			gameObject.layer = 0;
			gameObject.tag = "Untagged";
			// Without a dead idle the body will fade away, so physics and collision are removed
			// first.
			if (deadIdleFront.Length==0){
				Destroy(rigidbody);
				Destroy(collider);
			}
			stateNext = State.DEATH;
			moveController.moveSpeed = 0;
			EnableAnims(false);
			KillTimers();
			
			if (deathFront.Length>0){
				curAnim = deathFront[Random.Range(0,deathFront.Length)].name;
				characterAnimation.CrossFade(curAnim);
			}else{
				// With no death clip the enemy is destroyed at once.
				Destroy();
			}
			
			if (items.Length>0) {
				Vector3 pSpot = myTransform.position;
				pSpot.y += height/2;
				pSpot.x += Random.Range(-1,1);
				pSpot.z += Random.Range(-1,1);
				// Random.Range(1,3) is the int overload, so one or two items drop, each pushed up
				// by 500 to 2199 with drag 15.
				int count = Random.Range(1,3);
				while (count-->0){
					GameObject item = (GameObject)Instantiate(items[Random.Range(0,items.Length)],pSpot,myTransform.rotation);
					item.rigidbody.AddForce(new Vector3(0,Random.Range(500,2200),0));
					item.rigidbody.drag = 15;
				}
			}
		}else{
			stateNext = State.GETHIT;
			moveController.moveSpeed = 0;
			if (gethitFront.Length>0){
				curAnim = gethitFront[Random.Range(0,gethitFront.Length)].name;
				characterAnimation.CrossFade(curAnim);
				// Rewinding restarts the hit clip so back-to-back hits replay it from the start.
				characterAnimation.Rewind();
			}
		}
	}
}
