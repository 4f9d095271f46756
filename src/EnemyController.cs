/*
 * Drives one enemy with a frame-by-frame state machine inherited from Enemy, and blends its
 * looping walk, run, strafe and idle clips from the movement reported by EnemyMoveController.
 * Start scales the enemy, sets clip layers and wrap modes, and picks the first state. Update then
 * applies the pending state, runs the current state's branch, mixes the locomotion weights and
 * handles water effects. ChangeState sets stateNext right away, while ChangeStateTo does it later
 * through a Timer. OnGotHit is the entry point for damage: it sends the enemy to GETHIT, or to
 * DEATH with item drops, a pieces model or a self-destruct.
 */
using UnityEngine;

[RequireComponent(typeof(EnemyMoveController))]
public class EnemyController : Enemy
{
    public float moveSpeed = 1.0f;
    public float walkSpeed = 1.0f;
    public float runSpeed = 3.0f;
    public float strafeSpeed = 3.0f;
    public bool doStrafe = false;
    public bool doEnter = false;
    public bool doExplode = false;
    private bool didEnter = false;
    private bool dead = false;
	public float enterRange = 30.0f;
	public float alertRange = 15.0f;
	public float attackRange = 3.0f;
	public float attack2Range = 6.0f;
    public float enterAnimSpeed = 1.0f;
	public float strafeAnimSpeed = 4.0f;
	public float attackDelay = 0.5f;
	public float attackSpeed = 0.0f;
    public float attackJump = 0.0f;

    public Animation characterAnimation;
    public Animation piecesAnimation;
    public AnimationClip[] piecesDeathAnims;
    /// <summary>
    /// Picked from piecesDeathAnims by how much damage was taken, only when the pieces model
    /// replaces the character at death.
    /// </summary>
    private AnimationClip piecesDeathAnim;

    public Renderer myRenderer;
    /// <summary>
    /// Set by Show, and directly by the ENTER branch. Update re-enables the hidden renderers
    /// whenever this is true and myRenderer is disabled.
    /// </summary>
    private bool showState = false;

    public RangedWeapon gun;
    public Transform retreatPoint;
    public Transform retreatObject;
    public GameObject explosion;
    public AnimationClip[] idle;
    public AnimationClip[] walk;
    public AnimationClip[] run;
    public AnimationClip[] strafeLeft;
    public AnimationClip[] strafeRight;
    public AnimationClip[] enter;
    public AnimationClip[] alert;
    public AnimationClip[] attack;
    public AnimationClip[] attack2;
    public EnemyHitbox[] attackHitbox;
    public AnimationClip[] gethitFront;
    public AnimationClip[] gethitBack;
    public AnimationClip[] deathFront;
    public AnimationClip[] deathBack;
    public AnimationClip[] deadIdleFront;
    public AnimationClip[] deadIdleBack;
    public AnimationClip[] intro;
    private AnimationState idleAnim;
    private AnimationState walkAnim;
    private AnimationState runAnim;
    private AnimationState strafeLeftAnim;
    private AnimationState strafeRightAnim;

    public AudioClip[] ambientSound;
    private Timer ambientTimer;
    private AudioSource ambientSource;
	public bool ambientLoop;
    public AudioClip[] attackSound;
    public GameObject[] enterFX;
    public GameObject[] items;
    public float enterFXScale = 1;
    /// <summary>
    /// Name of the current one-shot clip (enter, alert, attack, hit, death or intro). Several
    /// states stay until characterAnimation.IsPlaying(curAnim) turns false.
    /// </summary>
    private string curAnim;
    private GameObject playerGO;
    private Transform myTransform;
    private Transform player;
    private float height;
    private EnemyMoveController moveController;
    private HealthController healthController;
    private bool playerInRange;
    private bool animsEnabled;
    /// <summary>
    /// Index of the last attack clip chosen. DoAttack reuses it to pick the matching entry in
    /// attackHitbox, for both attack and attack2.
    /// </summary>
    private int attackNum;
    private Timer attackTimer;
    private Timer stateTimer;
    private Transform waterPlane;
    private GameObject waterWaves;
    private GameObject waterSplash;
    private Timer splashTimer;
    /// <summary>
    /// Counts seconds once dead is set. Update destroys the object at 5 seconds, whatever state it
    /// is in by then.
    /// </summary>
    private float deathTimer;
    public ExplodingMachine machine;
    
    void Start()
    {
        // Each object carrying a Water component gets its own pair of wave and splash instances,
        // and the fields keep the last pair. The waves are parented to the enemy, but the splash
        // is not, so Update repositions it every frame.
        GameObject[] goArray = FindSceneObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject goEach in goArray)
        {
            if (goEach.GetComponent<Water>() != null)
            {
                waterPlane = goEach.transform;
                waterWaves = Instantiate(Resources.Load("WaterWaves"), transform.position, transform.rotation) as GameObject;
                waterWaves.transform.parent = transform;
                waterSplash = Instantiate(Resources.Load("WaterSplash"), transform.position, transform.rotation) as GameObject;
            }
        }

        if (waterPlane != null)
        {
            splashTimer = new Timer(0.5f, DoSplash, false);
        }
        
        myTransform = transform;
        // A scale of 0 is treated as 1, so the enemy is never collapsed to zero size and health is
        // never multiplied by zero.
        if (scale == 0)
        {
            scale = 1;
        }
        Vector3 newScale = new Vector3(scale, scale, scale);
        myTransform.localScale = newScale;

        // Only the first EnemyHitbox found in the children is scaled by scale. The attackHitbox
        // array is scaled separately, by damage, and only for spawned enemies.
        EnemyHitbox hitbox = GetComponentInChildren<EnemyHitbox>();
        if (hitbox != null)
        {
            hitbox.damage *= scale;
        }
        if (piecesAnimation != null)
        {
            piecesAnimation.gameObject.SetActiveRecursively(false);
        }
        healthController = GetComponent<HealthController>();
        healthController.maxHealth *= scale;
        healthController.health = healthController.maxHealth;
        if (characterAnimation == null)
        {
            characterAnimation = GetComponentInChildren<Animation>();
        }
        playerGO = GameObject.FindWithTag("Player");
        player = playerGO.transform;
        moveController = GetComponent<EnemyMoveController>();
        moveController.target = player;
        // Assumes the collider is a CapsuleCollider. Its height is later used to lift dropped
        // items to mid-body.
        height = ((CapsuleCollider)collider).height;
        // Looping locomotion clips go on layer 1, which is blended by weight in Update. One-shot
        // clips (enter, alert, attack, hit, death and intro) go on layer 2, which plays above
        // them.
        foreach (AnimationClip idleClip in idle)
        {
            idleClip.wrapMode = WrapMode.Loop;
            characterAnimation[idleClip.name].layer = 1;
        }
        foreach (AnimationClip walkClip in walk)
        {
           walkClip.wrapMode = WrapMode.Loop;
           characterAnimation[walkClip.name].layer = 1;
        }
        foreach (AnimationClip runClip in run)
        {
           runClip.wrapMode = WrapMode.Loop;
           characterAnimation[runClip.name].layer = 1;
        }
        foreach (AnimationClip strafeLeftClip in strafeLeft)
        {
           strafeLeftClip.wrapMode = WrapMode.Loop;
           characterAnimation[strafeLeftClip.name].layer = 1;
        }
        foreach (AnimationClip strafeRightClip in strafeRight)
        {
           strafeRightClip.wrapMode = WrapMode.Loop;
           characterAnimation[strafeRightClip.name].layer = 1;
        }
        foreach (AnimationClip enterClip in enter)
        {
            characterAnimation[enterClip.name].layer = 2;
            characterAnimation[enterClip.name].wrapMode = WrapMode.Once;
            characterAnimation[enterClip.name].speed = enterAnimSpeed;
        }
        foreach (AnimationClip alertClip in alert)
        {
            characterAnimation[alertClip.name].layer = 2;
            characterAnimation[alertClip.name].wrapMode = WrapMode.Once;
        }
        foreach (AnimationClip attackClip in attack)
        {
            characterAnimation[attackClip.name].layer = 2;
            characterAnimation[attackClip.name].wrapMode = WrapMode.Once;
        }
        foreach (AnimationClip attackClip in attack2)
        {
            characterAnimation[attackClip.name].layer = 2;
            characterAnimation[attackClip.name].wrapMode = WrapMode.Once;
        }
        foreach (AnimationClip gethitClip in gethitFront)
        {
            characterAnimation[gethitClip.name].layer = 2;
            characterAnimation[gethitClip.name].wrapMode = WrapMode.Once;
        }
        foreach (AnimationClip gethitClip in gethitBack)
        {
            characterAnimation[gethitClip.name].layer = 2;
            characterAnimation[gethitClip.name].wrapMode = WrapMode.ClampForever;
        }
        foreach (AnimationClip deathClip in deathFront)
        {
            characterAnimation[deathClip.name].layer = 2;
            characterAnimation[deathClip.name].wrapMode = WrapMode.Once;
        }
        foreach (AnimationClip deathClip in deathBack)
        {
            characterAnimation[deathClip.name].layer = 2;
            characterAnimation[deathClip.name].wrapMode = WrapMode.ClampForever;
        }
        foreach (AnimationClip deadIdleFrontClip in deadIdleFront)
        {
            characterAnimation[deadIdleFrontClip.name].layer = 2;
            characterAnimation[deadIdleFrontClip.name].wrapMode = WrapMode.Loop;
        }
        foreach (AnimationClip deadIdleBackClip in deadIdleBack)
        {
            characterAnimation[deadIdleBackClip.name].layer = 2;
            characterAnimation[deadIdleBackClip.name].wrapMode = WrapMode.Loop;
        }
        foreach (AnimationClip introClip in intro)
        {
            introClip.wrapMode = WrapMode.Loop;
            characterAnimation[introClip.name].layer = 2;
        }

        // Keeps the layer-1 loops in step in normalized time, so walk and run cycles line up when
        // Update blends their weights.
        characterAnimation.SyncLayer(1);
        // idle and walk must each hold at least one clip: Random.Range(0, 0) returns 0, and
        // indexing an empty array would throw. The run and strafe clips are optional and are
        // guarded below.
        idleAnim = characterAnimation[idle[Random.Range(0, idle.Length)].name];
        walkAnim = characterAnimation[walk[Random.Range(0, walk.Length)].name];
        if (run.Length > 0)
        {
            runAnim = characterAnimation[run[Random.Range(0, run.Length)].name];
        }
        if (strafeLeft.Length > 0)
        {
            strafeLeftAnim = characterAnimation[strafeLeft[Random.Range(0, strafeLeft.Length)].name];
        }
        if (strafeRight.Length > 0)
        {
            strafeRightAnim = characterAnimation[strafeRight[Random.Range(0, strafeRight.Length)].name];
        }
        if (gun != null)
        {
            gun.Enable();
        }
        Show(true);
        // A spawned enemy gets huge enter and alert ranges, so it enters or chases at any
        // distance. Its speed and hitbox damage are multiplied by the Enemy fields speed and
        // damage.
        if (spawned)
        {
            enterRange = 100000.0f;
            alertRange = 100000.0f;
            moveSpeed *= speed;
            for (int i=0; i<attackHitbox.Length; i++)
            {
                attackHitbox[i].damage *= damage;
            }
            EnableAnims(true);
            if (enter.Length > 0)
            {
                // Enemies that play an enter clip start hidden, with their loops disabled, until
                // the ENTER branch reveals them.
                Show(false);
                EnableAnims(false);
                stateNext = State.ENTER;
            }
            else
            {
                stateNext = State.CHASE;
            }
        }
        else
        {
            if (doEnter)
            {
                Show(false);
                EnableAnims(false);
                stateNext = State.ENTER;
            }
            else
            {
                EnableAnims(true);
                // A state set on stateNext before Start runs is kept. PATROL is only the default.
                if (stateNext == State.NONE)
                {
                    stateNext = State.PATROL;
                }
            }
        }
        if (retreatObject != null)
        {
            retreatObject.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Enables or disables every chosen layer-1 loop together. animsEnabled also controls whether
    /// Update may re-enable idle after a one-shot clip ends.
    /// </summary>
    void EnableAnims(bool newState)
    {
        animsEnabled = newState;
        idleAnim.enabled = newState;
        walkAnim.enabled = newState;
        if (runAnim != null)
        {
            runAnim.enabled = newState;
        }
        if (strafeLeftAnim != null)
        {
            strafeLeftAnim.enabled = newState;
        }
        if (strafeRightAnim != null)
        {
            strafeRightAnim.enabled = newState;
        }
    }

    /// <summary>
    /// Showing only restores the Enemies layer and the Enemy tag; renderers come back in Update.
    /// Hiding clears the layer and tag and disables every child renderer except the one named
    /// "_HealthBar".
    /// </summary>
    void Show(bool newState)
    {
        showState = newState;
        if (showState)
        {
            gameObject.layer = LayerMask.NameToLayer("Enemies");
            gameObject.tag = "Enemy";
        }
        else
        {
            gameObject.layer = 0;
            gameObject.tag = "Untagged";
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                if (renderer.name != "_HealthBar")
                {
                    renderer.enabled = false;
                }
            }
        }
    }

	void Update()
    {
        if (dead)
        {
            deathTimer += Time.deltaTime;

            if (deathTimer >= 5.0f)
            {
                DestroyMe();
                return;
            }
        }
        // For this one prefab, the retreat object follows the enemy's pose every frame while it is
        // inactive, so it appears in the same spot when activated.
        if (retreatObject != null && name == "Prefab_Tiny_Cayhille")
        {
            retreatObject.position = myTransform.position;
            retreatObject.rotation = myTransform.rotation;
        }
        if (showState && !myRenderer.enabled)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                if (renderer.name != "_HealthBar")
                {
                    renderer.enabled = true;
                }
            }
        }
        
        // An enemy below y = -100 is treated as lost. Its timers are cleared first so no callback
        // fires on a destroyed object.
        Vector3 pos = myTransform.position;
        if (pos.y < -100.0f)
        {
            Debug.Log("Enemy fell off map!");
            KillTimers();
            DestroyMe();
            return;
        }

        // ChangeState only writes stateNext, so a new state takes effect at the start of the
        // following frame. statePrev is set at the end of each frame, so "statePrev != state" is
        // true only on the first frame spent in a state.
        if (stateNext != state)
        {
            state = stateNext;
        }
    	float dist = (myTransform.position - player.position).magnitude;

        // A player on layer 0 freezes every enemy into NONE. The NONE branch waits until the
        // player's layer is nonzero again, then shows the enemy and goes to IDLE.
        if (player.gameObject.layer == 0)
        {
            moveController.moveSpeed = 0.0f;
            ChangeState(State.NONE);
        }
        if (state == State.NONE)
        {
            if (player.gameObject.layer != 0)
            {
                Show(true);
                ChangeState(State.IDLE);
            }
        }
        else if (state == State.INTRO)
        {
            if (statePrev != state)
            {
                // Steps 2 units along local x to take the dialog anchor, then steps back, so the
                // enemy's net position is unchanged.
                transform.Translate(-2.0f, 0.0f, 0.0f);
                Vector3 dialogPosition = transform.position;
                transform.Translate(2.0f, 0.0f, 0.0f);
                
                if (intro.Length > 0)
                {
                    curAnim = intro[Random.Range(0, intro.Length)].name;
                    characterAnimation.CrossFade(curAnim);
                }
                if (name == "Prefab_Tiny_Niklas")
                {
                    DialogBox.Instance.DoDialog(DialogData.dialogTinyNiklasStartMsg, dialogPosition, false);
                }
                else if (name == "Prefab_Tiny_Edgar")
                {
                    DialogBox.Instance.DoDialog(DialogData.dialogTinyEdgarStartMsg, dialogPosition, false);
                }
                else if (name == "Prefab_Tiny_Cayhille")
                {
                    DialogBox.Instance.DoDialog(DialogData.dialogTinyCayhilleStartMsg, dialogPosition, false);
                }
            }
            else if (!DialogBox.Instance.isActive)
            {
                if (intro.Length > 0)
                {
                    characterAnimation.Stop(curAnim);
                }
                ChangeState(State.IDLE);
            }
        }
        else if (state == State.DEFEATED)
        {
            if (statePrev != state)
            {
                transform.Translate(-2.0f, 0.0f, 0.0f);
                Vector3 dialogPosition = transform.position;
                transform.Translate(2.0f, 0.0f, 0.0f);

                if (name == "Prefab_Tiny_Niklas")
                {
                    DialogBox.Instance.DoDialog(DialogData.dialogTinyNiklasEndMsg, dialogPosition, false);
                }
                else if (name == "Prefab_Tiny_Edgar")
                {
                    DialogBox.Instance.DoDialog(DialogData.dialogTinyEdgarEndMsg, dialogPosition, false);
                }
                else if (name == "Prefab_Tiny_Cayhille")
                {
                    DialogBox.Instance.DoDialog(DialogData.dialogTinyCayhilleEndMsg, dialogPosition, true);
                }
            }
            else if (!DialogBox.Instance.isActive)
            {
                ChangeState(State.RETREAT);
            }
            // This prefab skips RETREAT: once its death clip ends, it closes the dialog, activates
            // the retreat object in ENTER and destroys itself in the same frame.
            if (name == "Prefab_Tiny_Cayhille" && !characterAnimation.IsPlaying(curAnim))
            {
                DialogBox.Instance.Close();
                Enemy retreatEnemy = (Enemy)retreatObject.GetComponent(typeof(Enemy));
                retreatEnemy.stateNext = State.ENTER;

                retreatObject.gameObject.SetActiveRecursively(true);
                DestroyMe();
                return;
            }
        }
        else if (state == State.RETREAT)
        {
            // On entering RETREAT, the mover is retargeted from the player to retreatPoint at a
            // fixed speed of 10, with strafing off.
            if (statePrev != state)
            {
                characterAnimation.Stop(curAnim);
                moveController.target = retreatPoint;
                moveController.moveSpeed = 10.0f;
                moveController.strafeEnabled = false;
                EnableAnims(true);
            }
            float distToRetreat = Vector3.Distance(retreatPoint.position, myTransform.position);

            // Within 1 unit of the retreat point, the retreat object is activated in ENTER, an
            // explosion is spawned, the optional machine is told to explode, and this enemy is
            // removed.
            if (distToRetreat < 1.0f)
            {
                Enemy retreatEnemy = (Enemy)retreatObject.GetComponent(typeof(Enemy));
                retreatEnemy.stateNext = State.ENTER;

                retreatObject.gameObject.SetActiveRecursively(true);
                Instantiate(explosion, myTransform.position, myTransform.rotation);
                if (machine != null)
                {
                    machine.explode = true;
                }
                DestroyMe();
                return;
            }
        }
        else if (state == State.ENTER)
        {
			moveController.moveSpeed = 0.0f;
            // ENTER has two phases. Until the player is within enterRange nothing plays. Then the
            // enter clip and optional effect start, and showState is set so Update re-enables
            // renderers, but the layer and tag wait for Show(true) when the clip ends.
            if (!didEnter)
            {
                if (dist <= enterRange)
                {
                    didEnter = true;
                    showState = true;
                    curAnim = enter[Random.Range(0, enter.Length)].name;
                    characterAnimation.CrossFade(curAnim);
                    if (enterFX.Length > 0)
                    {
                        GameObject go = Instantiate(enterFX[Random.Range(0, enterFX.Length)], myTransform.position, myTransform.rotation) as GameObject;
                        go.transform.localScale = new Vector3(enterFXScale, enterFXScale, enterFXScale);
                    }
                }
            }
            else if (!characterAnimation.IsPlaying(curAnim))
            {
                Show(true);
                EnableAnims(true);
                if (spawned)
                {
                    ChangeState(State.CHASE);
                }
                else
                {
                    ChangeState(State.PATROL);
                }
            }
        }
        else if (state == State.IDLE)
        {
            moveController.moveSpeed = 0.0f;
            // ChangeStateTo arms the state timer only when its target changes. Calling it every
            // frame here schedules one move to CHASE, 1 to 3 seconds later, instead of restarting
            // the timer each frame.
            ChangeStateTo(State.CHASE, Random.Range(1.0f, 3.0f));
        }
        else if (state == State.PATROL)
        {
            moveController.moveSpeed = 0.0f;
            // With no alert clips, CanSeeTarget is always true, so a patrolling enemy goes
            // straight to CHASE whatever the distance.
            if (CanSeeTarget())
            {
                if (alert.Length > 0)
                {
                    ChangeState(State.ALERT);
                    curAnim = alert[Random.Range(0, alert.Length)].name;
                    characterAnimation.CrossFade(curAnim);
                }
                else
                {
                    ChangeState(State.CHASE);
                }
            }
        }
        else if (state == State.ALERT)
        {
            moveController.moveSpeed = 0.0f;

            if (!characterAnimation.IsPlaying(curAnim))
            {
                ChangeState(State.CHASE);
            }
        }
        else if (state == State.CHASE)
        {
			moveController.moveSpeed = moveSpeed;
			moveController.strafeEnabled = false;
			EnableAnims(true);

			if (dist <= attackRange)
			{
			    // A gun-less enemy may attack as soon as it is in range. An armed one also waits
			    // for gun.CanAttack. doExplode with an explosion set replaces the melee attack
			    // with SelfDestruct.
			    if (gun == null || (gun != null && gun.CanAttack))
			    {
                    if (doExplode && explosion != null)
                    {
                        SelfDestruct();
                    }
                    else
                    {
			            ChangeState(State.ATTACK);
			        }
				}
			}
            else if (attack2.Length > 0)
            {
                if (dist <= attack2Range)
				{
					// Random.Range(0, 100) returns 0 to 99, so while in attack2 range the
					// secondary attack starts with a 1-in-100 chance per frame.
					int rndAttack = Random.Range(0, 100);
					if (rndAttack == 0)
					{
						ChangeState(State.ATTACK2);
					}
				}
            }
        }
        else if (state == State.STRAFE)
        {
            // The timer's callback copies whatever stateChange holds when it fires, so the
            // distance check below, which runs every frame, decides whether strafing ends in CHASE
            // or ATTACK.
            ChangeStateTo(State.CHASE, Random.Range(1.0f, 3.0f));
            moveController.moveSpeed = moveSpeed;
            moveController.strafeEnabled = true;
            EnableAnims(true);
            if (dist > attackRange)
			{
                stateChange = State.CHASE;
            }
            else
            {
                stateChange = State.ATTACK;
            }
        }
        else if (state == State.ATTACK)
        {
            moveController.strafeEnabled = false;
            // While the gun is not ready or a delayed attack is still pending, state is set
            // straight to stateNext. No new attack is started and stateChange is left as it is.
            if (gun != null && (!gun.CanAttack || (attackTimer != null && attackTimer.Running)))
            {
                state = stateNext;
            }
            else if (statePrev == State.ATTACK && doStrafe)
            {
                ChangeState(State.STRAFE);
			}
            else if (statePrev == State.ATTACK && dist > attackRange)
            {
                ChangeState(State.CHASE);
            }
            else
            {
				if (attack.Length > 0)
                {
					if (!characterAnimation.IsPlaying(curAnim))
					{
						// After the first attack, each finished clip gives an even chance of
						// dropping to IDLE instead of attacking again.
						if (statePrev == State.ATTACK && Random.Range(0, 2) == 0)
						{
							ChangeState(State.IDLE);
						}
						else
						{
							attackNum = Random.Range(0, attack.Length);
							curAnim = attack[attackNum].name;
							characterAnimation.CrossFade(curAnim);
							moveController.moveSpeed = 0.0f;
							// The Timer is built once with attackDelay and DoAttack and then
							// restarted for each attack, so the hit or shot lands attackDelay
							// seconds after the clip starts.
							if (attackTimer == null)
							{
								attackTimer = new Timer(attackDelay, DoAttack, true);
							}
							else
							{
								attackTimer.Start();
							}
                            if (attackSound.Length > 0)
                            {
                                AudioManager.Instance.PlaySnd(attackSound[Random.Range(0, attackSound.Length)], myTransform);
                            }
						}
					}
				}
			}
        }
        else if (state == State.ATTACK2)
        {
            moveController.strafeEnabled = false;
            // Mirrors ATTACK for the secondary clips, using attack2Range, without the
            // gun-readiness or strafe checks.
            if (statePrev == State.ATTACK2 && dist > attack2Range)
            {
                ChangeState(State.CHASE);
            }
            else
            {
				if (attack2.Length > 0)
                {
					if (!characterAnimation.IsPlaying(curAnim))
					{
						if (statePrev == State.ATTACK2 && Random.Range(0, 2) == 0)
						{
							ChangeState(State.IDLE);
						}
						else
						{
							attackNum = Random.Range(0, attack2.Length);
							curAnim = attack2[attackNum].name;
							characterAnimation.CrossFade(curAnim);
							moveController.moveSpeed = 0.0f;
							if (attackTimer == null)
							{
								attackTimer = new Timer(attackDelay, DoAttack, true);
							}
							else
							{
								attackTimer.Start();
							}
                            if (attackSound.Length > 0)
                            {
                                AudioManager.Instance.PlaySnd(attackSound[Random.Range(0, attackSound.Length)], myTransform);
                            }
						}
					}
				}
			}
        }
        else if (state == State.GETHIT)
        {
            moveController.moveSpeed = 0.0f;

            if (!characterAnimation.IsPlaying(curAnim))
            {
                ChangeState(State.CHASE);
            }
        }
        else if (state == State.DEATH)
        {
            moveController.moveSpeed = 0.0f;

            // While the pieces death clip is running, Update returns here, which also skips the
            // ambient, blending, statePrev and water steps below for that frame.
            if (piecesAnimation != null && piecesDeathAnim != null && piecesAnimation.IsPlaying(piecesDeathAnim.name))
            {
                return;
            }
            // With a pieces clip assigned, it has finished by this point. Otherwise the code waits
            // for the character's death clip. Then it either loops a dead idle clip or fades the
            // body out, ending in DestroyMe.
            if ((piecesAnimation != null && piecesDeathAnim != null) || !characterAnimation.IsPlaying(curAnim))
            {
                if (deadIdleFront.Length > 0)
                {
                    curAnim = deadIdleFront[Random.Range(0, deadIdleFront.Length)].name;
                    characterAnimation.Play(curAnim);
                }
                else
				{
                    // Switching every child material to a transparent shader with opaque grey lets
                    // iTween fade alpha to 0. Its onComplete calls DestroyMe on this object.
                    Shader myShader = Shader.Find("Transparent/Diffuse");
                    Renderer[] renderers = GetComponentsInChildren<Renderer>();
                    foreach (Renderer renderer in renderers)
                    {
                        renderer.material.shader = myShader;
                        renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                    }
                    iTween.FadeTo(gameObject, iTween.Hash("alpha", 0, "onComplete", "DestroyMe"));
                }
                // An enemy that has an explosion but does not explode itself moves on to the
                // DEFEATED dialog and retreat sequence; every other enemy goes to DEAD.
                if (explosion != null && !doExplode)
                {
                    ChangeState(State.DEFEATED);
                }
                else
                {
                	ChangeState(State.DEAD);
                }
            }
        }

        // Ambient sounds run only while patrolling or chasing. Random.Range(2, 5) with ints gives
        // a period of 2, 3 or 4 seconds, chosen once when the timer is first created.
        if (state == State.PATROL || state == State.CHASE)
        {
            if (ambientTimer == null)
            {
                ambientTimer = new Timer(Random.Range(2, 5), PlayAmbient, true);
            }
            else if (!ambientTimer.Running)
            {
                ambientTimer.Start();
            }
        }
        else
        {
            if (ambientTimer != null && ambientTimer.Running)
            {
                ambientTimer.Stop();
            }
        }

        // Idle is turned off while a one-shot clip plays, and turned back on only if the loops are
        // enabled, so a hidden or dead enemy keeps idle off.
        if (characterAnimation.IsPlaying(curAnim))
        {
            idleAnim.enabled = false;
        }
        else
        {
            if (animsEnabled)
            {
                idleAnim.enabled = true;
            }
        }

        // Projects the mover's horizontal direction onto the enemy's forward and right axes. The
        // signs pick forward or backward playback and which strafe side to use.
        Vector3 speedDirection = new Vector3(moveController.movementDirection.x, 0.0f, moveController.movementDirection.z);
        float forwardAmt = Vector3.Dot(myTransform.forward, speedDirection);
        float strafeAmt = Vector3.Dot(myTransform.right, speedDirection);
        float forwardMult = forwardAmt >= 0.0f ? 1 : -1;
        float strafeMult = strafeAmt >= 0.0f ? 1 : -1;
        float forwardValue = Mathf.Abs(forwardAmt);
        float strafeValue = Mathf.Abs(strafeAmt);
        // When forward motion is at least as large as sideways motion, the sideways part is folded
        // into forward and strafe is zeroed. Strafe clips therefore play only when sideways motion
        // dominates.
        if (forwardValue >= strafeValue)
        {
            forwardValue += strafeValue;
            strafeValue = 0.0f;
        }
        forwardValue = Mathf.Clamp01(forwardValue);
        // Example: straight forward motion, currentSpeed 2, walkSpeed 1, runSpeed 3, scale 1.
        // forwardValue is 2 and runWeight is 0.67. walkWeight clamps to 1, then drops to 0.33
        // after run is subtracted. Idle ends at weight 0.
        forwardValue *= moveController.currentSpeed;
        float runWeight;
        // At or below walkSpeed, run gets no weight and walk alone carries the motion. Playback
        // speed is divided by scale, so larger enemies step more slowly.
        if (forwardValue > walkSpeed)
        {
            runWeight = Mathf.Clamp01(forwardValue / runSpeed);
        }
        else
        {
            runWeight = 0.0f;
        }
        float runTime = forwardValue / runSpeed / scale;
        float walkWeight = Mathf.Clamp01(forwardValue / walkSpeed);
		float walkTime = forwardValue / walkSpeed / scale;
        if (runAnim != null)
        {
            walkWeight -= runWeight;
            runAnim.weight = runWeight;
            // A negative forwardMult plays the clip backwards for backward movement.
            runAnim.speed = runTime * forwardMult;
        }
        else
        {
            runWeight = 0.0f;
        }
        walkAnim.weight = walkWeight;
        walkAnim.speed = walkTime * forwardMult;
        float strafeWeight = 0.0f;
        if (strafeLeftAnim != null && strafeRightAnim != null)
        {
            if (strafeValue > 0.0f)
            {
                // The 0.2 floor makes any sideways motion visible. For example, strafeValue 0.8
                // with strafeSpeed 3 gives a weight of 0.2 + 0.27 = 0.47, and that weight times
                // strafeAnimSpeed / scale sets the clip's playback speed.
                strafeWeight = Mathf.Clamp01(0.2f + strafeValue / strafeSpeed);
                if (strafeMult > 0.0f)
                {
                    strafeLeftAnim.weight = 0.0f;
                    strafeRightAnim.weight = strafeWeight;
                    strafeRightAnim.speed = strafeWeight * strafeAnimSpeed / scale;
                }
                else
                {
                    strafeRightAnim.weight = 0.0f;
                    strafeLeftAnim.weight = strafeWeight;
                    strafeLeftAnim.speed = strafeWeight * strafeAnimSpeed / scale;
                }
            }
            else
            {
                strafeLeftAnim.weight = 0.0f;
                strafeRightAnim.weight = 0.0f;
            }
        }
        // Idle takes whatever weight the movement clips leave, clamped so it never goes negative.
        idleAnim.weight = Mathf.Clamp01(1.0f - (runWeight + walkWeight + strafeWeight));
        
        // Recorded only when Update runs this far. The early returns above leave statePrev
        // unchanged for that frame.
        statePrev = state;

        if (waterPlane != null && waterWaves != null)
        {
            Vector3 newPos = myTransform.position;
            // The water effects sit just above the water surface, under the enemy.
            newPos.y = waterPlane.position.y + 0.01f;
            waterWaves.transform.position = newPos;
            waterSplash.transform.position = newPos;
            waterSplash.transform.rotation = myTransform.rotation;
            
            if (GameManager.Instance.enableExtras)
            {
                // When extras are on and the enemy is at or below water level, a moving enemy
                // shows splashes and a still one shows waves. The return skips both the
                // deactivation below and the rest of Update.
                if (myTransform.position.y <= waterPlane.position.y)
                {
                    if (moveController.moveSpeed > 0.0f)
                    {
                        if (waterWaves.active)
                        {
                            waterWaves.SetActiveRecursively(false);
                        }
                        if (!waterSplash.active)
                        {
                            waterSplash.SetActiveRecursively(true);
                        }
                        if (!splashTimer.Running)
                        {
                            splashTimer.Start();
                            // DoSplash is also called directly, so a splash appears at once
                            // instead of only after the first timer interval.
                            DoSplash();
                        }
                    }
                    else
                    {
                        if (!waterWaves.active)
                        {
                            waterWaves.SetActiveRecursively(true);
                        }
                        if (waterSplash.active)
                        {
                            waterSplash.SetActiveRecursively(false);
                        }
                        if (splashTimer.Running)
                        {
                            splashTimer.Stop();
                        }
                    }
                    return;
                }
            }
            if (waterWaves.active)
            {
                waterWaves.SetActiveRecursively(false);
            }
            if (waterSplash.active)
            {
                waterSplash.SetActiveRecursively(false);
            }
            if (splashTimer.Running)
            {
                splashTimer.Stop();
            }
        }
    }

    /// <summary>
    /// Spawns a one-shot splash just above the water surface, only while extras are enabled.
    /// </summary>
    void DoSplash()
    {
        Vector3 pos = myTransform.position;
        pos.y = waterPlane.position.y + 0.025f;
        if (GameManager.Instance.enableExtras)
        {
            Instantiate(Resources.Load("WaterSplashOnce"), pos, Quaternion.identity);
        }
    }

    /// <summary>
    /// Stops and disposes of every timer that exists, so no callback reaches this enemy after it is
    /// gone. The ambient source is stopped and dropped only if it is still playing.
    /// </summary>
    void KillTimers()
    {
        if (splashTimer != null)
        {
            splashTimer.Stop();
            splashTimer.Destroy();
        }
        if (ambientTimer != null)
        {
            ambientTimer.Stop();
            ambientTimer.Destroy();
        }
        if (stateTimer != null)
        {
            stateTimer.Stop();
            stateTimer.Destroy();
        }
        if (attackTimer != null)
        {
        	attackTimer.Stop();
            attackTimer.Destroy();
        }
        if (ambientSource != null)
        {
            if (ambientSource.isPlaying)
            {
                ambientSource.Stop();
                ambientSource = null;
            }
        }
    }

    void DestroyMe()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// The player counts as seen when within alertRange, or at any distance when the enemy has no
    /// alert clips.
    /// </summary>
    bool CanSeeTarget()
    {
        float dist = Vector3.Distance(player.position, myTransform.position);
		if (dist > alertRange)
		{
		    if (alert.Length > 0)
		    {
		        return false;
		    }
		}
        return true;
    }
    
    /// <summary>
    /// Starts a new ambient clip only when none is playing, so a looping ambient sound set by
    /// ambientLoop is not stacked.
    /// </summary>
    void PlayAmbient()
    {
        if (ambientSound.Length > 0)
        {
	        if (ambientSource == null || !ambientSource.isPlaying)
	        {
	            ambientSource = AudioManager.Instance.PlaySnd(ambientSound[Random.Range(0, ambientSound.Length)], myTransform, ambientLoop);
	        }
        }
    }

    /// <summary>
    /// Records a delayed target state and starts the state timer only when the target is new. If
    /// the timer is already running, the new target replaces the old one and the running timer
    /// applies it.
    /// </summary>
    void ChangeStateTo(State newState, float time)
    {
        if (stateChange != newState)
        {
            stateChange = newState;

            if (stateTimer == null)
            {
                stateTimer = new Timer(time, ChangeState, true);
            }
            else if (!stateTimer.Running)
            {
                stateTimer.Start(time);
            }
        }
    }
    
    /// <summary>
    /// Timer callback for ChangeStateTo. It applies the pending delayed state, then clears
    /// stateChange so the same target can be scheduled again.
    /// </summary>
    void ChangeState()
    {
    	stateNext = stateChange;
    	stateChange = State.NONE;
    }
    
    /// <summary>
    /// Sets the next state right away and cancels any pending delayed change, because the timer's
    /// callback would copy NONE.
    /// </summary>
    void ChangeState(State stateNew)
    {
    	stateNext = stateNew;
    	stateChange = State.NONE;
    }
    
    void DoAttack()
    {
        // A gun fires at a point 1 unit above the player's origin. Without a gun, the enemy lunges
        // at attackSpeed with an upward push scaled by attackJump and twice gravity, and triggers
        // the hitbox matching attackNum, or hitbox 0 when there are fewer hitboxes than clips.
        if (gun != null)
        {
            Vector3 target = player.position;
            target.y += 1;
            gun.FireWeapon(target);
        }
        else
        {
            moveController.moveSpeed = attackSpeed;
            rigidbody.AddRelativeForce(Vector3.up * 2 * Physics.gravity.magnitude * attackJump, ForceMode.Acceleration);
            if (attackHitbox.Length > attackNum)
            {
                attackHitbox[attackNum].OnAttack();
            }
            else if (attackHitbox.Length > 0)
            {
                attackHitbox[0].OnAttack();
            }
        }
    }

    public void SelfDestruct()
    {
        // Builds a hit at the enemy's own position, passing 1000000 and 0 to RayAndHit, and sends
        // it as OnHit to the root object without requiring a receiver.
        Ray ray = new Ray(myTransform.position, Vector3.zero);
        RaycastHit rayHit = new RaycastHit();
        rayHit.point = myTransform.position;
        RayAndHit rayAndHit = new RayAndHit(ray, rayHit, 1000000, 0);
        myTransform.root.SendMessage("OnHit", rayAndHit, SendMessageOptions.DontRequireReceiver);
        if (explosion != null)
        {
            GameObject clone = Instantiate(explosion, myTransform.position, myTransform.rotation) as GameObject;
            DamageRadius damageRadius = clone.GetComponent<DamageRadius>();
            if (damageRadius != null)
            {
                // attackHitbox must hold at least one entry whenever the explosion carries a
                // DamageRadius, because its damage is copied from hitbox 0 and aimed at objects
                // tagged Player.
                damageRadius.damage = attackHitbox[0].damage;
                damageRadius.damageTag = "Player";
            }
        }
    }

    void OnGotHit(RayAndHit rayAndHit)
    {
        // Death is processed only once. Later hits on a dead enemy are ignored.
        if (dead)
        {
            return;
        }
        // Death needs health to be exactly 0; any other value, including a negative one, takes the
        // get-hit branch below.
        if (healthController.health == 0.0f)
        {
            KillTimers();
            GameManager.Instance.points += points;
            dead = true;
            // Clearing the layer and tag stops the corpse from being treated as an active enemy.
            // Without a dead idle clip, its physics body and collider are removed as well.
            gameObject.layer = 0;
            gameObject.tag = "Untagged";
            if (deadIdleFront.Length == 0)
            {
                Destroy(rigidbody);
                Destroy(collider);
            }
            ChangeState(State.DEATH);
            moveController.moveSpeed = 0.0f;
			EnableAnims(false);
            if (items.Length > 0)
            {
                Vector3 pos = myTransform.position;
                pos.y += height / 2;
                // Random.Range with ints excludes the upper bound, so each offset is -1 or 0, and
                // Random.Range(1, 3) drops one or two items.
                pos.x += Random.Range(-1, 1);
                pos.z += Random.Range(-1, 1);
                
                int count = Random.Range(1, 3);
                while (count-- > 0)
                {
                    GameObject item = Instantiate(items[Random.Range(0, items.Length)], pos, myTransform.rotation) as GameObject;
                    item.rigidbody.AddForce(new Vector3(0.0f, Random.Range(500, 2200), 0.0f));
                    item.rigidbody.drag = 15.0f;
                }
            }
            if (doExplode && explosion != null)
            {
                SelfDestruct();
            }
            // Heavy damage swaps in the pieces model. The index is 4 × damage − 1, clamped to the
            // array: damage 0.3 gives index 0, damage 0.5 gives index 1, and large values use the
            // last clip.
            if (piecesAnimation != null && healthController.damage > 0.25f)
            {
                characterAnimation.Stop();
                characterAnimation.gameObject.SetActiveRecursively(false);

                int index = (int)Mathf.Clamp((4.0f * healthController.damage - 1), 0.0f, piecesDeathAnims.Length - 1);
                piecesDeathAnim = piecesDeathAnims[index];
                piecesAnimation.gameObject.SetActiveRecursively(true);
                
                Renderer[] renderers = GetComponentsInChildren<Renderer>();
                foreach (Renderer renderer in renderers)
                {
                    if (renderer.name != "_HealthBar")
                    {
                        renderer.enabled = true;
                    }
                }
                // Rewind restarts the clip from its first frame, and the DEATH branch waits on
                // this clip.
                piecesAnimation.Play(piecesDeathAnim.name);
                piecesAnimation.Rewind();
            }
            else if (deathFront.Length > 0)
            {
                curAnim = deathFront[Random.Range(0, deathFront.Length)].name;
                characterAnimation.CrossFade(curAnim);
                if (name == "Prefab_Tiny_Cayhille")
                {
                    ChangeState(State.DEFEATED);
                }
            }
            else
            {
                // With neither a pieces model nor a death clip, the enemy is destroyed at once.
                DestroyMe();
            }
        }
        else
        {
            // A surviving enemy stops moving and restarts its hit reaction from the first frame.
            // GETHIT returns to CHASE when that clip ends.
            ChangeState(State.GETHIT);
            moveController.moveSpeed = 0.0f;            
            if (gethitFront.Length > 0)
            {
	            curAnim = gethitFront[Random.Range(0, gethitFront.Length)].name;
                characterAnimation.CrossFade(curAnim);
                characterAnimation.Rewind();
            }
        }
    }
}
