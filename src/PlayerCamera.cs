/*
 * Drives a third-person camera that follows the object tagged Player, orbits it under joystick
 * input and pulls in along its arm when geometry is in the way. It also tracks an aim point and
 * can lock onto Enemy-tagged objects. Update only animates the auto-target button. LateUpdate does
 * rotation, arm placement, target locking and firePoint, in that order. The button's toggle state,
 * applied by SetAutoTarget, sets autoTargetEnabled and clears lockedTarget for LateUpdate to act
 * on.
 */
using UnityEngine;
using Prime31;

public class PlayerCamera : MonoBehaviour
{
    private static PlayerCamera _instance;
    private bool initialized;

    /// <summary>
    /// Found by scene search on first access and then cached; it stays null while no PlayerCamera
    /// exists.
    /// </summary>
    public static PlayerCamera Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (PlayerCamera)FindObjectOfType(typeof(PlayerCamera));
            }

            return _instance;
        }
    }
    public Transform target;
    public Transform aimTarget;
    public Transform reticle;
    public Vector3 firePoint;
    public float smoothTimeZoom = 20f;
    public float smoothTimeRotateSlow = 40f;
    public float smoothTimeRotateFast = 80f;
    public Vector3 farOffsetNorm = new Vector3(0f, 1.75f, -5.5f);
    public Vector3 farOffsetAim = new Vector3(0.97f, 1.3f, -3.5f);
    public Vector3 closeOffset = new Vector3(0.35f, 1.7f, -0.1f);
    public Vector3 lookOffset = new Vector3(0f, 1.3f, 0f);
    public float lookTime = 1f;
    public Joystick joystickAim;
    public Joystick joystickMove;
    public float horizontalAimingSpeed = 80f;
    public float verticalAimingSpeed = 270f;
    public float maxVerticalAngle = 45f;
    public float minVerticalAngle = -25f;
    public UIStateToggleBtn buttonAutoTarget;
    public bool invertY = false;
    public bool autoTargetLocked;
    private bool autoTargetEnabled;
    private GameObject lockedTarget;
    private Quaternion targetRotationPrev;
    private float angleV;

    private Transform myTransform;
    private Vector3 smoothPlayerPos;
    private float yVelocity;
    private float maxCamDist = 3f;
    private LayerMask raycastMask;
    private bool looking;
    private Timer lookTimer;

    void Start()
    {
        target = GameObject.FindWithTag("Player").transform;

        raycastMask = 1 << target.gameObject.layer;
        raycastMask = raycastMask | 1 << (LayerMask.NameToLayer("Ignore Raycast"));
        raycastMask = raycastMask | 1 << (LayerMask.NameToLayer("PlayerBarrier"));
        // After inversion, the mask excludes the player's own layer and the Ignore Raycast and
        // PlayerBarrier layers, so the arm, sight and fire raycasts pass through them.
        raycastMask = ~raycastMask;

        myTransform = transform;
        smoothPlayerPos = target.position;
        aimTarget.gameObject.SetActiveRecursively(false);
        reticle.gameObject.SetActiveRecursively(false);
        buttonAutoTarget.SetValueChangedDelegate(DoAutoTarget);
        buttonAutoTarget.transform.localPosition = new Vector3(-145f, 560f, 0f);

        invertY = GameManager.Instance.invertY;
    }

    void Update()
    {
        bool foundTarget = false;
        GameObject[] objectArray = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < objectArray.Length; i++)
        {
            GameObject go = objectArray[i];
            if (CanSeeTarget(go) > 0f)
            {
                foundTarget = true;
                break;
            }
        }

        if (foundTarget)
        {
            // The animation starts only while the button is off (state 0) and not already playing.
            // It stops once no enemy is visible.
            if (!buttonAutoTarget.IsAnimating() && buttonAutoTarget.StateNum == 0)
                buttonAutoTarget.PlayAnim(0);
        }
        else if (buttonAutoTarget.IsAnimating())
            buttonAutoTarget.StopAnim();

    }



    void LateUpdate()
    {
        // With keepCameraActive, the input blocks are ignored and every input is zeroed below, so
        // the camera keeps following without reacting to the sticks.
        if(!SceneManager.Instance.keepCameraActive)
        {
            if (UIManager.instance.blockInput || SceneManager.Instance.blockInput)
                return;
        }

        float inputRotX = joystickAim.axisX;
        float inputRotY = joystickAim.axisY * ((invertY) ? -1f : 1f);

        float inputMoveX = joystickMove.axisX;
        float inputMoveY = joystickMove.axisY;

        if (SceneManager.Instance.keepCameraActive)
        {
            inputRotX = 0;
            inputRotY = 0;
            inputMoveX = 0;
            inputMoveY = 0;
            looking = false;
        }

        bool noInput = inputRotX == 0f && inputRotY == 0f && inputMoveX == 0f && inputMoveY == 0f;

        if (PlayerController.Instance.IsAiming)
        {
            // Pitch accumulates from vertical input and is clamped to -25..45. Full deflection at
            // 270 degrees per second over a 0.02 s frame adds 5.4°. While locked on a target,
            // pitch is held at zero.
            if (autoTargetLocked)
            {
                angleV = 0;
            }
            else
            {
                angleV += inputRotY * verticalAimingSpeed * Time.deltaTime;
                angleV = Mathf.Clamp(angleV, minVerticalAngle, maxVerticalAngle);
            }

            Quaternion camRot = Quaternion.Euler(-angleV, target.eulerAngles.y, 0);
            myTransform.rotation = camRot;
        }
        else
        {
            if (inputRotX != 0f)
            {
                looking = true;

                // Each horizontal input restarts the look timer, whose callback OnLookTimerEnd
                // clears looking and hands control back to the follow branch.
                if(lookTimer == null)
                {
                    lookTimer = new Timer(lookTime, OnLookTimerEnd, true);
                }
                else
                {
                    lookTimer.Start();
                }
            }

            if (looking)
            {
                looking = true;
                myTransform.RotateAround(target.position, Vector3.up, inputRotX * horizontalAimingSpeed * Time.deltaTime);
            }
            else
            {
                Vector3 referencePos = target.TransformDirection(Vector3.forward);
                Vector3 currentPos = myTransform.TransformDirection(Vector3.forward);
                float angle = Mathx.AngleSigned(currentPos, referencePos, Vector3.up);

                float smoothTimeRotate;
                if (initialized)
                {
                    // smoothTimeRotate × deltaTime is the SmoothDamp time, so larger values follow
                    // more slowly. At 0.02 s frames, 80 gives 1.6 s when idle and 40 gives 0.8 s
                    // with input. On the first frame it is zero, so the camera snaps behind the
                    // player.
                    if (noInput)
                    {
                        smoothTimeRotate = smoothTimeRotateFast;
                    }
                    else
                    {
                        smoothTimeRotate = smoothTimeRotateSlow;
                    }
                }
                else
                {
                    initialized = true;
                    smoothTimeRotate = 0.0f;
                }

                // While there is input and the player faces more than 140° away from the camera,
                // the target yaw becomes the negated player yaw.
                if (!noInput && Mathf.Abs(angle) > 140f)
                {
                    referencePos = -target.eulerAngles;
                }
                else
                {
                    referencePos = target.eulerAngles;
                }

                float yRotated = Mathf.SmoothDampAngle(transform.eulerAngles.y, referencePos.y, ref yVelocity, smoothTimeRotate * Time.deltaTime);

                Vector3 camPos = target.position;
                camPos.y += farOffsetNorm.y;
                camPos += (Quaternion.Euler(0, yRotated, 0) * new Vector3(0, 0, farOffsetNorm.z));

                // This position is replaced by the arm placement below. Only the rotation set by
                // LookAt carries on.
                myTransform.position = camPos;
                myTransform.LookAt(target.position + lookOffset);
            }
        }

        //Camera arm stuff
        smoothPlayerPos = Vector3.Lerp(smoothPlayerPos, target.position, smoothTimeZoom * Time.deltaTime);
        // Only height is smoothed, by smoothTimeZoom × deltaTime (0.4 at 20 and 0.02 s), while x
        // and z follow the player exactly.
        smoothPlayerPos.x = target.position.x;
        smoothPlayerPos.z = target.position.z;

        Vector3 offset;
        if (PlayerController.Instance.IsAiming || !PlayerController.Instance.IsAiming)
        {
            offset = farOffsetAim;
        }
        else
        {
            offset = farOffsetNorm;
        }

        // The camera sits on the line from a pivot near the player (closeOffset) out to the far
        // position, both rotated with the camera.
        Vector3 farCameraPos = smoothPlayerPos + myTransform.rotation * offset;
        Vector3 closeCameraPos = target.position + myTransform.rotation * closeOffset;
        float distance = Vector3.Distance(farCameraPos, closeCameraPos);
        maxCamDist = Mathf.Lerp(maxCamDist, distance, 5.0f * Time.deltaTime);

        Vector3 camDir = (farCameraPos - closeCameraPos) / distance;
        RaycastHit hit;
        float r = .3f;

        // The ray reaches 0.3 past the arm. On a hit, the arm stops 0.3 short of it, so a wall 2.0
        // away gives 1.7. Afterwards maxCamDist eases back toward full length.
        if (Physics.Raycast(closeCameraPos, camDir, out hit, (maxCamDist + r), raycastMask))
        {
            maxCamDist = (hit.distance) - r;
        }

        myTransform.position = closeCameraPos + camDir * maxCamDist;


        //Auto-Target
        autoTargetLocked = false;

        if (autoTargetEnabled)
        {
            if (lockedTarget == null)
            {
                // With no lock, the visible enemy with the smallest squared distance wins; for
                // enemies at 25 and 9, the one at 9 is chosen.
                GameObject[] enemyArray = GameObject.FindGameObjectsWithTag("Enemy");

                float lowestDistance = float.PositiveInfinity;
                GameObject closestEnemy = null;
                for (int i = 0; i < enemyArray.Length; i++)
                {
                    GameObject go = enemyArray[i];

                    if (go != lockedTarget)
                    {
                        float canSeeDist = CanSeeTarget(go);

                        if (canSeeDist > 0.0f)
                        {
                            if (canSeeDist < lowestDistance)
                            {
                                closestEnemy = go;
                                lowestDistance = canSeeDist;
                            }
                        }
                    }
                }

                if (closestEnemy != null)
                    lockedTarget = closestEnemy;
            }
            else
            {
                RaycastHit touchHit;
                Ray touchRay;
                Debug.LogError("Find is 3       !!!!");
                // With a lock, the first touch beginning this frame that hits an Enemy-tagged
                // collider within 500 units switches the lock to it.
                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (Input.GetTouch(i).phase == TouchPhase.Began)
                    {
                        touchRay = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
                        if (Physics.Raycast(touchRay, out touchHit, 500) && touchHit.collider.transform.tag == "Enemy")
                        {
                            lockedTarget = touchHit.collider.gameObject;
                            break;
                        }
                    }
                }
            }

            // Losing the lock turns auto-targeting off and resets the button to state 0.
            if (lockedTarget == null)
            {
                autoTargetEnabled = false;
                buttonAutoTarget.SetToggleState(0);
            }
            else
            {
                float dist = DistanceToTraget(lockedTarget);

                // DistanceToTraget is negative only when the target has no collider. The lock is
                // then dropped, and SetAutoTarget reapplies whatever state the button still holds.
                if (dist < 0.0f)
                {
                    lockedTarget = null;
                    autoTargetEnabled = false;
                    Debug.Log("hero dies");
                    SetAutoTarget();
                }
                else
                {
                    autoTargetLocked = true;
                }
            }
        }

        if (!autoTargetLocked)
        {
            // Without a lock, firePoint is the first surface within 100 along the view plus 0.05,
            // or 500 ahead if nothing is hit.
            aimTarget.position = myTransform.position + myTransform.forward * 500;

            float fireDist;
            if (Physics.Raycast(
                    myTransform.position,
                    myTransform.forward,
                    out hit,
                    100f,
					raycastMask
            ))
            {
                fireDist = (hit.distance) + 0.05f;
            }
            else
            {
                fireDist = 500f;
            }

            firePoint = myTransform.position + myTransform.forward * fireDist;
        }
        else
        {
            // The collider exists here because DistanceToTraget returned a non-negative value.
            Vector3 lockedPos = lockedTarget.transform.position;
            lockedPos.y += lockedTarget.collider.bounds.size.y / 2f;
            aimTarget.position = lockedPos;
            aimTarget.LookAt(aimTarget.position + myTransform.rotation * Vector3.forward, myTransform.rotation * Vector3.up);
            firePoint = lockedPos;
        }
    }

    void OnLookTimerEnd()
    {
        looking = false;
    }

    /// <summary>
    /// Returns the squared distance to the object's mid-height (36 for an enemy 6 away) when a ray
    /// within 100 hits that object first and it lies under 45° from the camera's forward.
    /// Otherwise, or when there is no collider, it returns -1.
    /// </summary>
    public float CanSeeTarget(GameObject go)
    {
        if (go.collider != null)
        {
            RaycastHit hit;
            Vector3 enemyPos = go.transform.position;
            enemyPos.y += go.collider.bounds.size.y / 2f;

            Vector3 cameraPos = myTransform.position;
            Vector3 camToEnemy = enemyPos - cameraPos;

            if (Physics.Raycast(cameraPos, camToEnemy, out hit, 100, raycastMask) && hit.transform == go.transform
                && Vector3.Angle(camToEnemy, myTransform.forward) < 45f)
            {
                return camToEnemy.sqrMagnitude;
            }
        }

        return -1.0f;
    }

    /// <summary>
    /// Returns -1 only when there is no collider. Otherwise it returns the squared distance whether
    /// or not the sight test passes.
    /// </summary>
    public float DistanceToTraget(GameObject go)
    {
        if (go.collider == null)
            return -1.0f;

        RaycastHit hit;
        Vector3 enemyPos = go.transform.position;
        enemyPos.y += go.collider.bounds.size.y / 2f;

        Vector3 cameraPos = myTransform.position;
        Vector3 camToEnemy = enemyPos - cameraPos;

        if (Physics.Raycast(cameraPos, camToEnemy, out hit, 100, raycastMask) && hit.transform == go.transform
           && Vector3.Angle(camToEnemy, myTransform.forward) < 45f)
        {
            return camToEnemy.sqrMagnitude;
        }

        return camToEnemy.sqrMagnitude;
    }

    void DoAutoTarget(IUIObject obj)
    {
        SetAutoTarget();
    }

    public void ToggleAutoTarget()
    {
        if (buttonAutoTarget.StateNum == 0)
            buttonAutoTarget.SetToggleState(1);
        else
            buttonAutoTarget.SetToggleState(0);
        SetAutoTarget();
    }

    public void SetAutoTarget()
    {
        // State 0 turns auto-targeting off and shows the reticle only while aiming. Any other
        // state turns it on, hides the reticle and clears the lock, so the next LateUpdate picks
        // the closest visible enemy.
        if (buttonAutoTarget.StateNum == 0)
        {
            lockedTarget = null;
            autoTargetEnabled = false;
            aimTarget.gameObject.SetActiveRecursively(false);
            if (PlayerController.Instance.IsAiming)
            {
                reticle.gameObject.SetActiveRecursively(true);
            }
            else
            {
                reticle.gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            lockedTarget = null;
            autoTargetEnabled = true;
            aimTarget.gameObject.SetActiveRecursively(true);
            reticle.gameObject.SetActiveRecursively(false);
        }
    }
}
