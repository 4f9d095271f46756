/*
 * Moves the player's CharacterController each frame from the move joystick, relative to where the
 * camera faces. It turns the player either from the aim joystick while aiming, or toward the
 * movement direction otherwise. Start caches the scene joysticks and the camera, player and
 * animation singletons, and Update depends on all of them. Velocity and InputDirection expose the
 * last frame's results, and rigidbodies the controller bumps into are pushed sideways.
 */
using UnityEngine;

public class PhysicsController : MonoBehaviour
{
	
	PlayerCamera playerCamera;
	PlayerController playerContoller;
	AnimationController animationController;
	
	public float walkSpeed = 3f;
	public float runSpeed = 6f;
	public float backwardSpeed = 6f;
	public float strafeSpeed = 6f;
	public float rotationSpeed = 5f;
	public float turnSpeed = 20f;
	public float pushPower = 2.0f;
	
	public float WalkSpeed { get { return walkSpeed; } }
	public float RunSpeed { get { return runSpeed; } }
	public float StrafeSpeed { get { return strafeSpeed; } }
    public Vector3 Velocity { get { return myVelocity; } }
    public Vector3 InputDirection { get { return inputDirection; } }
	
	private Joystick joystickMove;
	private Joystick joystickAim;
	private float inputMoveX;
	private float inputMoveY;
	private float inputRotX;
	
	private Transform thisTransform;
	private CharacterController characterController;
	private Vector3 myVelocity;
	private Vector3 inputDirection;
	
	void Start () 
	{
		joystickMove = SceneManager.Instance.joystickMove;
        joystickAim = SceneManager.Instance.joystickAim;
		
		thisTransform = GetComponent<Transform>();
		characterController = GetComponent<CharacterController>();
		playerCamera = PlayerCamera.Instance;
		playerContoller = PlayerController.Instance;
		animationController = AnimationController.Instance;
	}
	
    void OnEndGame()
    {
        this.enabled = false;
    }

    void Update () 
	{
		// While either input block is set, the whole update is skipped, so the player neither
		// moves, falls nor turns.
		if( UIManager.instance.blockInput || SceneManager.Instance.blockInput)
			return;

        //Get move axis
		inputMoveX = joystickMove.axisX;
        inputMoveY = joystickMove.axisY;

        //Allow diagonal movement
        float magnitude = (inputMoveX != 0 && inputMoveY != 0) ? 0.7071f : 1;

        //Get camera to player direction
		Vector3 right = playerCamera.transform.TransformDirection(Vector3.right);
        Vector3 forward = playerCamera.transform.TransformDirection(Vector3.forward);
        Vector3 projectedRight = Mathx.ProjectOnPlane(right, Vector3.up).normalized;
        Vector3 projectedForward = Mathx.ProjectOnPlane(forward, Vector3.up).normalized;

        //Calculate desired direction
        inputDirection = (projectedRight * inputMoveX * magnitude) + (projectedForward * inputMoveY * magnitude);

        //Calculate velocity
        Vector3 velocity = inputDirection;
		velocity.y = 0;
		// Normalizing makes speed independent of stick deflection: input (0.5, 0.5) and (1, 1)
		// both move at runSpeed, 6 units per second by default. A zero input stays zero.
		velocity.Normalize();
        velocity *= runSpeed;

        //In charged attack, add forward velocity
        if (animationController.inChargedAttack)
        {
            velocity += transform.forward * 6.0f;
        }

        //Apply gravity
		velocity += Physics.gravity;

        //Set and apply velocity
        myVelocity = velocity;
		velocity *= Time.deltaTime;
        characterController.Move(velocity);

        //Get aiming axis
		inputRotX = joystickAim.axisX;

        //If player is aiming, just rotate player using aim joystick
		if (playerContoller.IsAiming)
		{
			thisTransform.Rotate(0, inputRotX * rotationSpeed * Time.deltaTime, 0);
		}
        else
        {
            //Calculate angle between player forward direction and desired direction
		    float angle;
            if (inputDirection.magnitude > 0.01f)
            {
                angle = Mathx.AngleSigned(inputDirection, transform.TransformDirection(Vector3.forward), Vector3.up);
            }
            else
            {
                angle = 0;
            }

            //Rotate player towards desired direction
		    thisTransform.Rotate(0, -angle * turnSpeed * Time.deltaTime, 0);
        }
		
	}
	
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		Rigidbody body = hit.collider.attachedRigidbody;
		
		if (body == null || body.isKinematic)
			return;
		
		// Hits whose movement points mostly downward, such as standing on a body, do not push it.
		if (hit.moveDirection.y < -0.3f) 
			return;
		
		Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);
				
		body.velocity = pushDir * pushPower;
	}
}
