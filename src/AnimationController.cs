using UnityEngine;

/// <summary>
/// Singleton class that handles animations.
/// Listens to criticalEvents and acts when defined events are received.
/// </summary>
public class AnimationController : MonoBehaviour {
	
	// Singleton instance of this class.
	private static AnimationController _instance;
	/// <summary>
	/// A destroyed Unity object compares equal to null, so the lookup runs again after destruction;
	/// it yields null when no instance exists in the scene.
	/// </summary>
	public static AnimationController Instance {
		get {
			// If this is the first time the class has been accessed,
			if ( _instance == null ) {
				// Find an instance of the class among the game objects.
				// (This only happens at the first access.)
				_instance = (AnimationController)FindObjectOfType( 
					typeof (AnimationController)
				);
			}
			return _instance;
		}
	}

	// Player animation.
	public Animation playerAnimation = null;

	// Component references
	private PlayerController playerController = null;
	private PhysicsController physController = null;
	private HealthController healthController = null;
	private CharacterController characterController = null;
	private PlayerCamera playerCamera = null;
    private SceneManager sceneManager = null;
    private UIManager uiManager = null;

	// Common references
	private Transform myTransform = null;
	
	// Player bone handling:

	// Bone with only the lower body rotation (constant).
	[SerializeField] private Transform upperBodyBone = null;
	
	// Bone with only the upper body rotation (changes with weapon type).
	[SerializeField] private Transform lowerBodyBone = null;
	
	// Bone with only the aiming rotation (changes with weapon type).
	[SerializeField] private Transform aimingBone = null;
	
	// Extra offsets to adjust the "heading" effect for different aiming modes.
	[SerializeField] private float oneHandedAimingOffsetH = -70f;
	[SerializeField] private float oneHandedAimingOffsetV = -95f;
	[SerializeField] private float twoHandedAimingOffsetH = -80f;
	[SerializeField] private float twoHandedAimingOffsetV = -85f;

	// Ground movement animations:
	
	// References for external blending.
	private AnimationState idleAnim;
	private AnimationState walkAnim;
	private AnimationState runAnim;
	private AnimationState strafeLeftAnim;
	private AnimationState strafeRightAnim;
	
	// Ground movement animation names.
	[SerializeField] private string idle = "idleNormal";
	[SerializeField] private string walk = "walkNormal";
	[SerializeField] private string run = "runNormal";
	[SerializeField] private string strafeLeft = "strafeL";
	[SerializeField] private string strafeRight = "strafeR";

	// Weapon animation names.
	[SerializeField] private string idleMelee = "idleMelee";
	[SerializeField] private string idleSpecial = "idleChainsaw";
	[SerializeField] private string chargedMelee = "concentratedMeleeAttack";
	[SerializeField] private string chargedSpecial = "concentratedChainsawAttack";
	[SerializeField] private string oneHandWeaponDraw = "get1HandWeapon";
	[SerializeField] private string oneHandWeaponAimLoop = "idleAiming1Hand";
	[SerializeField] private string oneHandWeaponShoot = "shoot1Hand";
	[SerializeField] private string twoHandWeaponDraw = "get2HandsWeapon";
	[SerializeField] private string twoHandWeaponAimLoop = "idleAiming2Hands";
	[SerializeField] private string twoHandWeaponShoot = "shoot2Hands";
	[SerializeField] private string meleeWeaponDraw = "get1HandWeapon";
	[SerializeField] private string specialWeaponDraw = "getChainsaw";

	// Get hit and death animation names.
	[SerializeField] private string getHitLightNormal = "getHitLightNormal";
	[SerializeField] private string getHitLightChainsaw = "getHitLightChainsaw";
	[SerializeField] private string deathNormal = "deathNormal";
	[SerializeField] private string deathChainsaw = "deathChainsaw";

	// Attack animations & effects handling:
	
	// Flag for when an attack is initiated and when it ends.
	private bool attackRequested = false;
	[HideInInspector] public bool inChargedAttack = false;
	[HideInInspector] public bool inAttack = false;
	
	// Index of the current attack on meleeAttacks.
	[HideInInspector] public int currentAttackIndex = 0;
	
	// Index of the current attack on currentFxList;
	private int currentAttackFxIndex = 0;
	
	// The fx opacity, for fade in / out effects.
	private float fxColor = 0f;
	
	// Name of the current attack animation string.
	private string currentAttackAnimName = null;
	
	// List of attack animations and effects.
	private string[] currentAttackList = null;
	[SerializeField] private string[] meleeAttacks = null;
	[SerializeField] private Transform[] meleeAttacksFx = null;
	[SerializeField] private string[] specialAttacks = null;
	[SerializeField] private Transform[] specialAttacksFx = null;
	
	// String for the current attack reset animation.
	[SerializeField] private string meleeAttackReset = "attackMeleeToIdleMelee";
	[SerializeField] private string specialAttackReset = "attackChainsawToIdleChainsaw";
	private string currentAttackReset = null;
	
	// List of effects for the current attack animation.
	private Transform[] currentFxList = null;
	
	// Timers for the attack animations:
	private Timer attackResetTimer = null;	// Timer to reset current attack animation.
	private Timer fxTimer = null;		// Timer to start the attack fx.
	private Timer footstepTimer = null;
		
	// AudioManager reference.
	private AudioManager audioManager = null;
	
	// SFX (footstep) list for floor types.
	[SerializeField] private AudioClip[] sfxStepDirt = null;
	
	// Animation VS Upper Body Rotation interaction:
	private Quaternion targetRotationPrev = new Quaternion();
	private Quaternion targetAimRotationPrev = new Quaternion();
	
	// Weapon hold type for aming reference.
	private RangedWeapon.RangedWeaponHoldType currentWeaponHoldType;
	
	// References to charging effects.
	private GameObject chargeFxObj = null;
	
	// Reference to the water plane in the current scene (if any).
	private Transform waterPlane = null;
	
	// References to water fx.
	private GameObject waterWaves = null;
	private GameObject waterSplash = null;
	
	// Water splashes timer.
	private Timer splashTimer = null;
	
	void Awake () {

		// Setup water fx and locate water plane.
		GameObject[] list = FindSceneObjectsOfType( typeof(GameObject) ) as GameObject[];
		foreach ( GameObject o in list ) {
			if ( o.GetComponent<Water>() != null ) {

				// Found a water plane, get transform reference.
				waterPlane = o.transform;
				
				// Instantiate waves fx.
				waterWaves = Instantiate( Resources.Load( "WaterWaves" ), transform.position, transform.rotation ) as GameObject;
				waterWaves.transform.parent = transform;
				
				// Instantiate water splash fx.
				waterSplash = Instantiate( Resources.Load( "WaterSplash" ), transform.position, transform.rotation ) as GameObject;
				waterSplash.transform.parent = transform;
			}
		}

		// Setup references.
		myTransform = transform;
		if ( playerAnimation == null ) {
			// Used only when no Animation was assigned in the inspector; every later
			// playerAnimation access depends on it.
			playerAnimation = GetComponentInChildren<Animation>();
		}
		// PlayerController must be on this same GameObject, since the delegate subscriptions below
		// dereference it.
		playerController	= GetComponent<PlayerController>();
		physController 		= GetComponent<PhysicsController>();
        healthController	= GetComponent<HealthController>();
        characterController = GetComponent<CharacterController>();
		playerCamera		= PlayerCamera.Instance;
		audioManager		= AudioManager.Instance;
		sceneManager		= SceneManager.Instance;
        uiManager           = UIManager.instance;

		// Add delegates.
        playerController.OnMeleeAttack              += OnMeleeAttack;
        playerController.OnSpecialAttack            += OnSpecialAttack;
        playerController.OnWeaponChanged            += OnWeaponChanged;
        playerController.OnRangedWeaponFired        += OnRangedWeaponFired;
        playerController.OnChargedAttack            += OnChargedAttack;

		// Setup ground movement animation references.
        idleAnim            = playerAnimation[idle];
        walkAnim            = playerAnimation[walk];
        runAnim             = playerAnimation[run];
        strafeLeftAnim      = playerAnimation[strafeLeft];
        strafeRightAnim     = playerAnimation[strafeRight];
		
		// Hide all effects.
		foreach ( Transform fx in specialAttacksFx ) {
			// All attack effects start hidden; StartAttackFx shows them one at a time.
			fx.gameObject.SetActiveRecursively( false );
		}
		foreach ( Transform fx in meleeAttacksFx ) {
			fx.gameObject.SetActiveRecursively( false );
		}

		// Setup animations.
		playerAnimation.Stop();
		
		// Set ground movement animations.
		playerAnimation[idle].layer = 1;
		// Layers: 0 for charged attacks and death, 1 for ground movement, 2 for weapon idle and
		// aim loops, 3 for draws, shots, hits and attacks. Higher layers take weight first, so
		// layer 0 clips show only once the loops above are disabled, as OnChargedAttack and
		// OnGotHit do.
		playerAnimation[idle].wrapMode = WrapMode.Loop;
		playerAnimation[idle].enabled = true;
		playerAnimation[walk].layer = 1;
		playerAnimation[walk].wrapMode = WrapMode.Loop;
		playerAnimation[walk].enabled = true;
		playerAnimation[run].layer = 1;
		playerAnimation[run].wrapMode = WrapMode.Loop;
		playerAnimation[run].enabled = true;
		playerAnimation[strafeLeft].layer = 1;
		playerAnimation[strafeLeft].wrapMode = WrapMode.Loop;
		playerAnimation[strafeLeft].enabled = true;
		playerAnimation[strafeRight].layer = 1;
		playerAnimation[strafeRight].wrapMode = WrapMode.Loop;
		playerAnimation[strafeRight].enabled = true;
		
		// Set 1-Handed aim animations.
		playerAnimation[oneHandWeaponAimLoop].layer = 2;
		playerAnimation[oneHandWeaponAimLoop].weight = 1f;
		playerAnimation[oneHandWeaponAimLoop].wrapMode = WrapMode.Loop;
		playerAnimation[oneHandWeaponAimLoop].blendMode = AnimationBlendMode.Blend;
		// Ranged aim, draw, shoot and hit clips drive only upperBodyBone and its children, leaving
		// the legs to layer 1 movement.
		playerAnimation[oneHandWeaponAimLoop].AddMixingTransform( upperBodyBone );

		// Set 1-Handed draw animations.
		playerAnimation[oneHandWeaponDraw].layer = 3;
		playerAnimation[oneHandWeaponDraw].wrapMode = WrapMode.Once;
		playerAnimation[oneHandWeaponDraw].AddMixingTransform( upperBodyBone );
		
		// Set 1-Handed shoot animations.
		playerAnimation[oneHandWeaponShoot].layer = 3;
		playerAnimation[oneHandWeaponShoot].wrapMode = WrapMode.Once;
		playerAnimation[oneHandWeaponShoot].AddMixingTransform( upperBodyBone );
		
		// Set 2-Handed aim animations.
		playerAnimation[twoHandWeaponAimLoop].layer = 2;
		playerAnimation[twoHandWeaponAimLoop].weight = 1f;
		playerAnimation[twoHandWeaponAimLoop].wrapMode = WrapMode.Loop;
		playerAnimation[twoHandWeaponAimLoop].blendMode = AnimationBlendMode.Blend;
		playerAnimation[twoHandWeaponAimLoop].AddMixingTransform( upperBodyBone );

		// Set 2-Handed draw animations.
		playerAnimation[twoHandWeaponDraw].layer = 3;
		playerAnimation[twoHandWeaponDraw].wrapMode = WrapMode.Once;
		playerAnimation[twoHandWeaponDraw].AddMixingTransform( upperBodyBone );
		
		// Set 2-Handed shoot animations.
		playerAnimation[twoHandWeaponShoot].layer = 3;
		playerAnimation[twoHandWeaponShoot].wrapMode = WrapMode.Once;
		playerAnimation[twoHandWeaponShoot].AddMixingTransform( upperBodyBone );

		// Set melee idle animation.
		playerAnimation[idleMelee].layer = 2;
		playerAnimation[idleMelee].weight = 1f;
		playerAnimation[idleMelee].wrapMode = WrapMode.Loop;
		playerAnimation[idleMelee].blendMode = AnimationBlendMode.Blend;
		// Melee and special clips mix from the parent of upperBodyBone, one level higher than the
		// ranged clips.
		playerAnimation[idleMelee].AddMixingTransform( upperBodyBone.parent );

		// Set melee animations.
		playerAnimation[meleeWeaponDraw].layer = 3;
		playerAnimation[meleeWeaponDraw].wrapMode = WrapMode.Once;
		playerAnimation[meleeWeaponDraw].AddMixingTransform( upperBodyBone.parent );

		// Set special weapon idle animation.
		playerAnimation[idleSpecial].layer = 2;
		playerAnimation[idleSpecial].weight = 1f;
		playerAnimation[idleSpecial].wrapMode = WrapMode.Loop;
		playerAnimation[idleSpecial].blendMode = AnimationBlendMode.Blend;
		playerAnimation[idleSpecial].AddMixingTransform( upperBodyBone.parent );

		// Set special weapon animations.
		playerAnimation[specialWeaponDraw].layer = 3;
		playerAnimation[specialWeaponDraw].wrapMode = WrapMode.Once;
		playerAnimation[specialWeaponDraw].AddMixingTransform( upperBodyBone.parent );
		
		// Set charged melee attack animation.
		playerAnimation[chargedMelee].layer = 0;
		playerAnimation[chargedMelee].wrapMode = WrapMode.Once;
		// Speed 2 halves the clip's length. Its end is detected by IsPlaying turning false, which
		// WrapMode.Once provides.
		playerAnimation[chargedMelee].speed = 2f;
		
		// Set charged special attack animation.
		playerAnimation[chargedSpecial].layer = 0;
		playerAnimation[chargedSpecial].wrapMode = WrapMode.Once;
		playerAnimation[chargedSpecial].speed = 2f;
        
        // Normal damage
        playerAnimation[getHitLightNormal].layer = 3;
        playerAnimation[getHitLightNormal].wrapMode = WrapMode.Once;
        playerAnimation[getHitLightNormal].AddMixingTransform(upperBodyBone);

        // Chainsaw damage
        playerAnimation[getHitLightChainsaw].layer = 3;
        playerAnimation[getHitLightChainsaw].wrapMode = WrapMode.Once;
        playerAnimation[getHitLightChainsaw].AddMixingTransform(upperBodyBone);

        // Deaths
        playerAnimation[deathNormal].layer = 0;
        playerAnimation[deathNormal].wrapMode = WrapMode.Once;
        playerAnimation[deathChainsaw].layer = 0;
        playerAnimation[deathChainsaw].wrapMode = WrapMode.Once;

		// Make sure ground movement animations are synced.
		playerAnimation.SyncLayer(1);
		
		// Setup attack animations.
		foreach ( string anim in specialAttacks ) {
			// ClampForever holds the last frame, so normalizedTime reaches 1 and stays there for
			// HandleAttackUpdate to poll, and the pose holds until AttackReset or the next attack
			// replaces it.
			playerAnimation[anim].wrapMode = WrapMode.ClampForever;
			playerAnimation[anim].layer = 3;
			playerAnimation[anim].AddMixingTransform( upperBodyBone.parent );
		}
		playerAnimation[specialAttackReset].wrapMode = WrapMode.Once;
		playerAnimation[specialAttackReset].layer = 3;
		playerAnimation[specialAttackReset].AddMixingTransform( upperBodyBone.parent );
		
		foreach ( string anim in meleeAttacks ) {
			playerAnimation[anim].wrapMode = WrapMode.ClampForever;
			playerAnimation[anim].layer = 3;
			playerAnimation[anim].AddMixingTransform( upperBodyBone.parent );
		}
		playerAnimation[meleeAttackReset].wrapMode = WrapMode.Once;
		playerAnimation[meleeAttackReset].layer = 3;
		playerAnimation[meleeAttackReset].AddMixingTransform( upperBodyBone.parent );
	}

	// Use this for initialization
	void Start () {

		// Setup timers.
		if ( waterPlane != null ) {
			// The splash timer exists only with a water plane, the same condition under which
			// Update uses it.
			splashTimer = new Timer( 0.25f, DoSplash, false );
		}
		// This timer has no callback; Update only checks Running, so it acts as a footstep
		// cooldown. It starts stopped so the first step sounds at once.
		footstepTimer = new Timer( 1f, null, true );
		footstepTimer.Stop();
	}
	
	void Update () {

		// Get movement velocity and directions.
		Vector3 moveVel = new Vector3( physController.Velocity.x, 0f, physController.Velocity.z );
		float dirFront = Vector3.Dot( myTransform.forward, moveVel );
		float dirRight = Vector3.Dot( myTransform.right, moveVel );

		// Don't move the character if the player's health is 0.
		if ( healthController.health == 0f ||
			sceneManager.blockInput ) {
			// Zeroed directions also zero overallSpeed, so a dead or input-blocked player gets
			// only idle, with no footsteps and no splashes.
			dirFront = 0f;
			dirRight = 0f;
		}
		
		// Get signs for each movement direction.
		float dirFrontSign = dirFront >= 0f ? 1 : -1;
		float dirRightSign = dirRight >= 0f ? 1 : -1;
		
		// Get the absolute values of each direction to "simplify" movement calculations.
		float dirFrontAbs = Mathf.Abs( dirFront );
		float dirRightAbs = Mathf.Abs( dirRight );
		
		// Handle diagonal movement.
		if ( dirFrontAbs >= dirRightAbs ) {
			// When the forward part dominates, the sideways part is folded into it so diagonals
			// play walk or run rather than strafe. Example: forward 3, right 2 becomes forward 5,
			// right 0. Strafing plays only when sideways motion is larger.
			dirFrontAbs += dirRightAbs; 
			dirRightAbs  = 0f;
		}
			
		// Get top speed for each direction.
		float topSpeedRun = physController.RunSpeed;
		float topSpeedWalk = physController.WalkSpeed;
		float topSpeedStrafe = physController.StrafeSpeed;
		
		// Clamp this because of diagonal elimination.
		float overallSpeed = Mathf.Clamp( dirFrontAbs + dirRightAbs, 0f, topSpeedRun );
		
		// Clamp speeds for front/back movement only range: [0, topSpeedSprint].
		dirFrontAbs = Mathf.Clamp01( dirFrontAbs );
		// The clamp turns the forward component into a 0..1 factor, so any forward component of 1
		// or more counts as the whole velocity. Example: dirFrontAbs 0.5 at speed 0.5 gives 0.25;
		// dirFrontAbs 3 at speed 3.6 gives 3.6.
		dirFrontAbs *= physController.Velocity.magnitude;
		
		// Compute ground movement weights.
        float runWeight = (runAnim != null) ? Mathf.Clamp01( dirFrontAbs / topSpeedRun ) : 0;
		// Left unclamped, so the run clip plays faster than normal above top run speed while its
		// weight stays capped at 1.
		float runSpeed = dirFrontAbs / topSpeedRun;
        float walkWeight = Mathf.Clamp01( dirFrontAbs / topSpeedWalk );
		float walkSpeed = dirFrontAbs / topSpeedWalk;
		
		// Stop sprint animation if walking is too slow.
		if ( runAnim != null ) { 
			// Walk fades out as run fades in, so the two never add past 1. Example: walk speed 2,
			// run speed 6, forward 4: walk weight 1 minus run weight 0.67 leaves 0.33, and idle
			// gets 0.
			walkWeight -= runWeight;
			runAnim.weight = runWeight;
			runAnim.speed = runSpeed * dirFrontSign;
		}
		else {
			runWeight = 0f;
		}
		
        // Tweak walkWeight based on runWeight.
        walkAnim.weight = walkWeight;
		// Multiplying by the sign plays walk, and run above, backwards when moving back.
		walkAnim.speed = walkSpeed * dirFrontSign;
		
		// Set idle animation weight.
		// Clamp is necessary due to the sprint animation lockout, which is needed to interpolate two-handed running and walking.
        idleAnim.weight = Mathf.Clamp01( 1f - ( runWeight + walkWeight ) );
		
		// Handle strafing animations.
		float strafeWeight = 0f;
		if ( strafeLeftAnim != null &&
			strafeRightAnim != null ) {
			// Any sideways motion gives at least 0.2 weight, and playback speed is four times the
			// weight, from 0.8 up to 4.
			if ( dirRightAbs > 0f ) {
				
				// Compute weight.
				strafeWeight = Mathf.Clamp01( 0.2f + (dirRightAbs / topSpeedStrafe ) );
				
				// Determine the direction of the strafe movement.
				if ( dirRightSign > 0f ) {
					
					// There's no left strafe to move.
					strafeLeftAnim.weight = 0f;
					
					// Apply aimation weight.
					strafeRightAnim.weight = strafeWeight;
					strafeRightAnim.speed = strafeWeight * 4;
				}
				else {
					
					// There's no right strafe to move.
					strafeRightAnim.weight = 0f;
					
					// Apply aimation weight.
					strafeLeftAnim.weight = strafeWeight;
					strafeLeftAnim.speed = strafeWeight * 4;
				}
			}
			else {
				
				// Stop either strafe animation.
				strafeLeftAnim.weight = 0f;
				strafeRightAnim.weight = 0f;
			}
		}

		// Adjust idle animation weight considering strafing.
        idleAnim.weight = Mathf.Clamp01(1f - (runWeight + walkWeight + strafeWeight));

		// Handle attack animation & fx.
		HandleAttackUpdate();
		
		// Produce footsteps sounds.
		if ( overallSpeed > 0.2f &&
			footstepTimer != null &&
			!footstepTimer.Running ) {
			
			// Play a footstep sound.
			float footstepSpeed = 0.2f + Mathf.Clamp01( 1f - Mathf.Clamp01( overallSpeed / topSpeedRun ) );
			
			// Select a footstep sound depending on the floor type.
				audioManager.PlaySnd( sfxStepDirt[ Random.Range( 0, sfxStepDirt.Length ) ] );

			// The step interval shrinks with speed: 0.2 + (1 - speed / run speed) seconds, giving
			// 0.2 s at full run and 0.7 s at half run speed.
			footstepTimer.Start( footstepSpeed );
		}
		
		// Handle water.
		if ( waterPlane != null &&
			waterWaves != null ) {
			Vector3 waterPos = myTransform.position;
			// Waves and splash follow the player each frame, held just above the water height;
			// DoSplash uses a slightly higher offset of 0.025.
			waterPos.y = waterPlane.position.y + 0.01f;
			waterWaves.transform.position = waterPos;
			waterSplash.transform.position = waterPos;
		
			// Effects show only with extras enabled and while the player is at or below the water
			// height. Moving faster than 0.2 swaps waves for the splash and spawns one splash
			// right away, besides starting the timer.
			if ( GameManager.Instance.enableExtras &&
				(myTransform.position.y <= waterPlane.position.y) ) {
				
				// Show water effects.
				if ( overallSpeed > 0.2f ) {
					
					// Show splash.
					if ( waterWaves.active ) { waterWaves.SetActiveRecursively( false ); }
					if ( !waterSplash.active ) { waterSplash.SetActiveRecursively( true ); }
					
					// Start spawning splashes if necessary.
					if ( !splashTimer.Running ) {
						
						// Start timer.
						splashTimer.Start();
						
						// Spawn splash.
						DoSplash();
					}
				}
				else {
					
					// Show waves.
					if ( !waterWaves.active ) { waterWaves.SetActiveRecursively( true ); }
					if ( waterSplash.active ) { waterSplash.SetActiveRecursively( false ); }
					
					// Stop spawning splashes if necessary.
					if ( splashTimer.Running ) {
						splashTimer.Stop();
					}
				}
			}
			else {
				
				// Stop water fx generation.
				if ( waterWaves.active ) { waterWaves.SetActiveRecursively( false ); }
				if ( waterSplash.active ) { waterSplash.SetActiveRecursively( false ); }
				if ( splashTimer.Running ) {
					splashTimer.Stop();
				}
			}
		}
	}
	
	/// <summary>
	/// Instantiates a single splash of water.
	/// </summary>
	private void DoSplash () {
		
		// Determine splash position.
		Vector3 splashPos = myTransform.position;
		splashPos.y = waterPlane.position.y + 0.025f;
		
		// Instantiate splash.
		if ( GameManager.Instance.enableExtras ) {
			Instantiate( Resources.Load( "WaterSplashOnce" ), splashPos, Quaternion.identity );
		}
	}
	
	void LateUpdate() {

        // Nothing turns the body or the aiming bone while input is blocked, which death sets and
        // Revive clears.
        if (uiManager.blockInput)
        {
            return;
        }

		// Determine what is the aim target for the upper body when not aiming.
		// Aim target will be used to rotate and face the player towards the aiming direction.
		Vector3 aimTargetPos;
		if ( playerCamera.autoTargetLocked ) {
			aimTargetPos = playerCamera.aimTarget.position;
			// The target is flattened to the player's height so the body turns only around the
			// vertical axis; the full 3D offset is taken again below for the aiming bone.
			aimTargetPos.y = myTransform.position.y;
			Vector3 lookDir = aimTargetPos - myTransform.position;
			Quaternion lookRot = Quaternion.LookRotation( lookDir );
			// Slerp starts from the rotation kept from last frame. t = deltaTime * 20 is about
			// 0.33 at 60 fps; above 0.05 s per frame t reaches 1 and the turn snaps.
			myTransform.rotation = Quaternion.Slerp( targetRotationPrev, lookRot, Time.deltaTime * 20f );
			targetRotationPrev = myTransform.rotation;

			aimTargetPos = playerCamera.aimTarget.position;
			aimTargetPos -= myTransform.position;
		}
		else {
			
			// Retrieve information from the camera.
			aimTargetPos = playerCamera.aimTarget.position - myTransform.position;
		}
		
		// Local variable definition.
		Quaternion aimTargetRot = Quaternion.LookRotation( aimTargetPos );

		// Check to see if the player is aiming.
		if ( playerController.IsAiming ) {

			// Factor in the hold type of the weapon when aiming.
			if ( currentWeaponHoldType == RangedWeapon.RangedWeaponHoldType.OneHanded ) {
				// Multiplying on the right applies the offsets in the target's own frame, first
				// around up, then around forward. LateUpdate runs after animation has posed the
				// rig, so the rotation written to the bone overrides the aim clip for this frame.
				aimTargetRot *= Quaternion.AngleAxis( oneHandedAimingOffsetH, Vector3.up );
				aimTargetRot *= Quaternion.AngleAxis( oneHandedAimingOffsetV, Vector3.forward );
			}
			else {
				aimTargetRot *= Quaternion.AngleAxis( twoHandedAimingOffsetH, Vector3.up );
				aimTargetRot *= Quaternion.AngleAxis( twoHandedAimingOffsetV, Vector3.forward );
			}

			// Only sync the aiming bone to rotation when fully aiming.
			aimingBone.rotation = Quaternion.Slerp( targetAimRotationPrev, aimTargetRot, Time.deltaTime * 20f );
			targetAimRotationPrev = aimingBone.rotation;
		}
	}

	// Delegates //////////////////////////////////////////////////////////////
	
	/// <summary>
	/// Handles weapon mode changed event.
	/// </summary>
	/// <param name="newMode">The new weapon mode</param>
	private void OnWeaponModeChanged ( Weapon.WeaponType newMode ) {

		// Store the new weapon mode.
		playerController.weaponMode = newMode;
	}

	/// <summary>
	/// Handles weapon changed event.
	/// </summary>
	/// <param name="newWeapon">New weapon.</param>
	private void OnWeaponChanged ( Weapon newWeapon ) {
		
		// Make sure there is an actual weapon here.
		if ( newWeapon == null ) {
			// A null weapon leaves animations and attack state untouched. Non-ranged weapons get
			// hold type None, which LateUpdate's aiming branch handles with the two-handed
			// offsets.
			return;
		} else if ( newWeapon != null && newWeapon.GetWeaponType () == Weapon.WeaponType.Ranged )
			currentWeaponHoldType = ( newWeapon as RangedWeapon ).HoldType;
        else
            currentWeaponHoldType = RangedWeapon.RangedWeaponHoldType.None;

		// Reset weapon state flags.
		playerAnimation[idleMelee].enabled = false;
		playerAnimation[idleSpecial].enabled = false;
		playerAnimation[oneHandWeaponAimLoop].enabled = false;
		playerAnimation[twoHandWeaponAimLoop].enabled = false;
		StopAttack();
		
		// Reset fx that flashes when attacking.
		fxColor = 0f;
		// Zeroing alpha hides the last effect shown; it still targets the previous fx list, which
		// only HandleAttackUpdate replaces.
		SetFxColor();

		// Reset current attack index.
		currentAttackIndex = -1;

		// Setup animations according to the new weapon.
		if ( newWeapon.GetWeaponType () == Weapon.WeaponType.Ranged ) {

			// Decide which animation to play, depending on the weapon hold type.
			if ( currentWeaponHoldType == RangedWeapon.RangedWeaponHoldType.TwoHanded ) {
				playerAnimation[twoHandWeaponAimLoop].enabled = true;
				playerAnimation.CrossFade( twoHandWeaponDraw );
			}
			else {
				playerAnimation[oneHandWeaponAimLoop].enabled = true;
				playerAnimation.CrossFade( oneHandWeaponDraw );
			}
		}
		else if ( newWeapon.GetWeaponType () == Weapon.WeaponType.Melee ) {
			playerAnimation[idleMelee].enabled = true;
			playerAnimation.CrossFade( meleeWeaponDraw );
		}
		else if ( newWeapon.GetWeaponType () == Weapon.WeaponType.Special ) {
			playerAnimation[idleSpecial].enabled = true;
			playerAnimation.CrossFade( specialWeaponDraw );
		}
	}

	/// <summary>
	/// Handles ranged weapon fired event.
	/// </summary>
	/// <param name="weapon">Reference to the ranged weapon.</param>
	private void OnRangedWeaponFired ( RangedWeapon weapon ) {

		// Decice which animation to use depending on the weapon hold type.
		if ( weapon.HoldType == RangedWeapon.RangedWeaponHoldType.OneHanded ) {
			playerAnimation.Play( oneHandWeaponShoot );
            // Rewind restarts the clip when a shot is fired while the previous one still plays.
            // Hold type None plays no shot.
            playerAnimation.Rewind( oneHandWeaponShoot );
            playerAnimation[oneHandWeaponShoot].time = -0.15f;
		}
		else if ( weapon.HoldType == RangedWeapon.RangedWeaponHoldType.TwoHanded ) {
			playerAnimation.Play( twoHandWeaponShoot );
			playerAnimation.Rewind( twoHandWeaponShoot );
			playerAnimation[twoHandWeaponShoot].time = -0.1f;
		}
	}
	
	/// <summary>
	/// Handles melee attack event.
	/// </summary>
	private void OnMeleeAttack () {
		
		// Set flag to start a new attack.
		attackRequested = true;
	}
	
	/// <summary>
	/// Handles special attack event.
	/// </summary>
	private void OnSpecialAttack () {
		
		// Set flag to start a new attack.
		attackRequested = true;
	}
	
	/// <summary>
	/// Handles attack animation and fx.
	/// </summary>
	private void HandleAttackUpdate () {
		
		// Handle attack effects.
		if ( fxColor > 0f ) {
			// Alpha drops by 0.05 per frame, so a full effect fades in 20 frames whatever the
			// frame rate; Min keeps it from going below 0.
			fxColor -= Mathf.Min( fxColor, 0.05f );
			SetFxColor();
		}
		
		// Check if there's a charged attack animation playing.
		if ( inChargedAttack ) {
			
			// Check if the charged attack animation has ended.
			if ( !playerAnimation.IsPlaying( currentAttackAnimName ) ) {
				// The charged clip uses WrapMode.Once, so IsPlaying turns false once it ends.
				StopChargedAttack();
			}
		}
		else {

			// Check if there's an attack animation playing.
			if ( inAttack ) {

				// Check if the animation has ended.
				if ( playerAnimation[currentAttackAnimName].normalizedTime >= 1 ) {
					inAttack = false;

					// Check if it's time to reset to the current idle pose.
					if ( attackResetTimer == null ) {
						// An attack that reached its end opens a 0.5 s window; a request within it
						// stops the timer and continues the combo with the next attack, otherwise
						// AttackReset ends the combo.
						attackResetTimer = new Timer( 0.5f, AttackReset, true );
					}
					else {
						attackResetTimer.Start();
					}
				}
			}
			else {

				// Check if an attack has been requested.
				if ( attackRequested ) {

					// Reset attack request flag.
					attackRequested = false;

					// Stop attack reset timer if it exists.
					if ( attackResetTimer != null ) {
						attackResetTimer.Stop();
					}

					// Set the current attack list.
					if ( playerController.weaponMode == Weapon.WeaponType.Melee ) {
						// A request is a single flag, so presses during an attack collapse into
						// one follow-up taken when the current attack ends. In other weapon modes
						// the request is consumed and nothing plays.
						currentAttackList = meleeAttacks;
						currentFxList = meleeAttacksFx;
						currentAttackReset = meleeAttackReset;
						OnAttack();
					}
					else if ( playerController.weaponMode == Weapon.WeaponType.Special ) {
						currentAttackList = specialAttacks;
						currentFxList = specialAttacksFx;
						currentAttackReset = specialAttackReset;
						OnAttack();
					}
				}
			}
		}
	}

	/// <summary>
	/// Resets the animation to the initial idle pose, after the attack time has ended.
	/// </summary>
	private void AttackReset () {

		// Stop current attack animation.
		if ( currentAttackIndex >= 0 &&
			currentAttackIndex < currentAttackList.Length ) {
			playerAnimation.Stop( currentAttackList[currentAttackIndex] );
		}

		// Player reset animation if needed.
		if ( currentAttackIndex % 2 == 0 ) {
			// Only even indices (first, third, ...) play the reset clip. In C# -1 % 2 is -1, so no
			// reset plays when no attack is current.
			playerAnimation.Play( currentAttackReset );
		}

		// Reset current attack index.
		currentAttackIndex = -1;
	}
	
	/// <summary>
	/// Handles attack event, preparing the animation and fx for it.
	/// </summary>
	private void OnAttack () {
		
		// Trigger the attack animation.
		inAttack = true;
		// The index wraps through the list: with three attacks it goes -1, 0, 1, 2, 0. The attack
		// list must hold at least one name. The -1 set by OnWeaponChanged or AttackReset restarts
		// the combo at the first attack.
		if ( currentAttackIndex < currentAttackList.Length - 1 ) {
			currentAttackIndex += 1;
		}
		else {
			currentAttackIndex = 0;
		}
		currentAttackAnimName = currentAttackList[currentAttackIndex];
		playerAnimation.CrossFade( currentAttackList[currentAttackIndex], 0.1f );
		
		// Handle attack effect fade in timer.
		if ( fxTimer == null ) {
			// The effect appears 0.1 s after the cross-fade starts. StartAttackFx returns when the
			// index is -1, so an effect scheduled before a weapon change does not show.
			fxTimer = new Timer( 0.1f, StartAttackFx, true );
		}
		else {
			fxTimer.Start();
		}
	}

	/// <summary>
	/// Starts attack fx.
	/// </summary>
	private void StartAttackFx () {

		// Check for errors.
		if ( currentFxList == null ||
			currentAttackIndex == -1 ) {
			return;
		}
		
		// Enable and show fx.
		fxColor = 0f;
		// SetFxColor always targets the current fx index, so the previous effect's alpha is zeroed
		// here before the index moves on.
		SetFxColor();
		if ( currentFxList.Length > 1 ) {
			// With one fx entry every attack shares it; otherwise the fx index follows the attack
			// index, so the fx array must be at least as long as the attack array.
			currentAttackFxIndex = currentAttackIndex;
		}
		else {
			currentAttackFxIndex = 0;
		}
		currentFxList[currentAttackFxIndex].gameObject.SetActiveRecursively( true );
		fxColor = 1f;
		SetFxColor();
	}
	
	/// <summary>
	/// Sets the fx color.
	/// </summary>
	private void SetFxColor () {
		
		if ( currentFxList != null ) {
			// renderer.material gives this renderer its own material instance, so only this
			// effect's alpha changes. The shader must expose "_Color".
			Color fxColorFinal = currentFxList[currentAttackFxIndex].gameObject.renderer.material.GetColor( "_Color" );
			fxColorFinal.a = fxColor;
			currentFxList[currentAttackFxIndex].gameObject.renderer.material.SetColor( "_Color", fxColorFinal );
		}
	}
	
	/// <summary>
	/// Stops any attack animation currently trigered.
	/// </summary>
	private void StopAttack () {

		// Make sure there is an attack happening.
		if ( inAttack ) {
			inAttack = false;

			// Stop attack reset timer if it exists.
			if ( attackResetTimer != null ) {
				attackResetTimer.Stop();
			}

			// Stop attack (new attacks override previous ones so in
			// this scenario stop the attack and reset attack flag).
			attackRequested = false;
			playerAnimation.Stop( currentAttackAnimName );
			currentFxList[currentAttackFxIndex].gameObject.SetActiveRecursively( false );
		}
	}

	/// <summary>
	/// Processes charged attacks.
	/// </summary>
	private void OnChargedAttack () {
		
		// Setup the state machine.
		sceneManager.inChargedAttack = true;
		
		// Set inChargedAttack flag.
		inChargedAttack = true;
		
		// Cancel any other animation.
		playerAnimation[idle].enabled = false;
		playerAnimation[walk].enabled = false;
		playerAnimation[run].enabled = false;
		playerAnimation[idleMelee].enabled = false;
		playerAnimation[idleSpecial].enabled = false;
		
		// Play animation.
	 	if ( playerController.weaponMode == Weapon.WeaponType.Special ) {
			// Charged clips sit on layer 0, below every other layer, which is why the movement and
			// weapon idle loops are disabled first; StopChargedAttack enables them again.
			currentAttackAnimName = chargedSpecial;
		}
		else {
			currentAttackAnimName = chargedMelee;
		}
		playerAnimation.CrossFade( currentAttackAnimName );
		
		// Instantiate charge up fx.
		chargeFxObj = Instantiate( Resources.Load( "SuperMeleeFx" ), transform.position, transform.rotation ) as GameObject;
		// Parented so the charge fx follows the player; StopChargedAttack destroys it.
		chargeFxObj.transform.parent = transform;
	}

	/// <summary>
	/// Processes the end of charged attacks.
	/// </summary>
	private void StopChargedAttack () {
		
		// Pre-check.
		if ( !inChargedAttack ) {
			// The early return keeps OnGotHit from re-enabling movement animations when no charged
			// attack is running.
			return;
		}
		
		// Setup the state machine.
		sceneManager.inChargedAttack = false;
		
		// Reset inChargedAttack flag.
		inChargedAttack = false;
		
		// Stop animation.
		playerAnimation.Stop( currentAttackAnimName );
		
		// Re-apply previous animations.
		playerAnimation[idle].enabled = true;
		playerAnimation[walk].enabled = true;
		playerAnimation[run].enabled = true;
		if ( playerController.weaponMode == Weapon.WeaponType.Special ) {
			playerAnimation[idleSpecial].enabled = true;
		}
		else {
			playerAnimation[idleMelee].enabled = true;
		}
		
		// Destroy charge up fx.
		Destroy( chargeFxObj );
	}
	
	/// <summary>
	/// Processes stuff that happens when the player gets hit.
	/// </summary>
	/// <param name='rayAndHit'>The ray and hit information of the hit the player has received.</param>
	private void OnGotHit ( RayAndHit rayAndHit ) {
		
		// Stop attacks animations (if any) to avoid animation conflicts.
		StopAttack();
		
		// Stop charged attacks (if any) to avoid animation conflicts.
		StopChargedAttack();
		
		// Stop charging shot if any.
		playerController.StopCharging();
		
		// Check if the player is dead.
		if ( healthController.health == 0f ) {

			// Check if the mode has already being set to dead before the play revives.
			if ( gameObject.layer != 0 ) {
                // Layer 0 marks the player as already dead, so further hits while dead do not
                // replay the death; Revive restores the "Player" layer.
                uiManager.blockInput = true;
				gameObject.layer = 0;

				// Cancel any animation.
				playerAnimation[idle].enabled = false;
				playerAnimation[walk].enabled = false;
				playerAnimation[run].enabled = false;
				playerAnimation[idleMelee].enabled = false;
				playerAnimation[idleSpecial].enabled = false;
				playerAnimation[oneHandWeaponAimLoop].enabled = false;
				playerAnimation[twoHandWeaponAimLoop].enabled = false;
				
				// Play animations.
				if ( playerController.weaponMode == Weapon.WeaponType.Special ) {
					playerAnimation.Play( deathChainsaw );
				}
				else {
					playerAnimation.Play( deathNormal );
				}
				
				// Show revive prompt.
				sceneManager.Resurrect();
			}
		}
		else {

			// Knock the player back in the opposite direction he got hit.
			characterController.Move( rayAndHit.ray.direction * 0.25f );
			
			// It hurts, play get hit animation.
			if ( playerController.weaponMode == Weapon.WeaponType.Special ) {
				playerAnimation.Play( getHitLightChainsaw );
			}
			else {
				playerAnimation.Play( getHitLightNormal );
			}
			// Rewind restarts the hit clip if a previous hit is still playing.
			playerAnimation.Rewind(playerController.weaponMode == Weapon.WeaponType.Special ? getHitLightChainsaw : getHitLightNormal);
		}
	}
	
	/// <summary>
	/// Revives the player.
	/// </summary>
	public void Revive () {
		
		// Stop death animations.
		if ( playerController.weaponMode == Weapon.WeaponType.Special ) {
			playerAnimation.Stop( deathChainsaw );
		}
		else {
			playerAnimation.Stop( deathNormal );
		}
		
		// Stop blocking input.
        uiManager.blockInput = false;
		
		// Reset the player's health.
		healthController.health = healthController.maxHealth;
		// Health is restored in both HealthController and GameManager so the two stay equal.
		GameManager.Instance.health = healthController.maxHealth;

		// Re-set idle layer.
		gameObject.layer = LayerMask.NameToLayer( "Player" );

		// Reset animations.
		playerAnimation[idle].enabled = true;
		playerAnimation[walk].enabled = true;
		playerAnimation[run].enabled = true;

		// Reset life bar.
		healthController.lifeBar.gameObject.SetActiveRecursively( true );

		// Set weapon.
		OnWeaponChanged( WeaponManager.Instance.activeWeapon );
	}
}
