/*
 * Abstract base for weapons: it holds ammo, damage and force, the visual transforms, and the idle
 * and fire sounds. A WeaponManager calls Initialize once and then switches weapons with Enable and
 * Disable. FireWeapon clears canAttack until the refire timer elapses, shows the fx object for
 * fxDuration, starts the animation object spinning, raises OnWeaponFired and plays a random fire
 * clip. Subclasses report their WeaponType and extend FireWeapon.
 */
using UnityEngine;

public abstract class Weapon : MonoBehaviour {
    
    public delegate void WeaponAttackHandler(Weapon weapon);
    
    public enum WeaponType {
        None,
        Melee,
        Ranged,
        Special,
        Init,
    };

    public event WeaponAttackHandler OnWeaponFired;
    
    WeaponManager manager = null;

    /// <summary>
    /// RangedWeapon decrements contents per shot, and subclasses pass damage and force on to
    /// projectiles or hitboxes.
    /// </summary>
    [SerializeField]
    public float contents = 100f, capacity = 100f, damage = 1f, force = 0f;

    [SerializeField]
    float refireDelay = 0.5f, fxDuration = 0.5f;

	[SerializeField]
    Transform weaponObject;

	[SerializeField]
    public Transform weaponObjectLeft, fxObject, animObject;

    [SerializeField]
    Vector3 animObjectRotate;

    Vector3 animRotate;

    [SerializeField]
    AudioClip sfxIdle;

    [SerializeField]
    AudioClip[] sfxFire;

    AudioManager audioManager;

    AudioSource sfxIdleHandle;
    AudioSource sfxFireHandle;

    int _index;
    protected Timer attackDelayTimer;
    protected Timer fxTimer;

    protected bool canAttack = true;

    protected Vector3 lookDirection = Vector3.zero;

	public abstract WeaponType GetWeaponType();

    public int Index {
        get { return _index; }
        set { _index = value; }
    }

    public bool CanAttack {
        get { return canAttack; }
    }

    // Setup
    public virtual void Initialize(WeaponManager _manager) {
        manager = _manager;
        // The left-hand model is reparented onto the player's left weapon transform only when all
        // three references exist.
        if (weaponObjectLeft != null && PlayerController.Instance != null && PlayerController.Instance.weaponTransformLeft != null) {
            weaponObjectLeft.parent = PlayerController.Instance.weaponTransformLeft;
        }
        if (manager == null) {
            Debug.LogError("No Manager assigned to Weapon: " + name);
        }
        if (weaponObject == null) {
            Debug.LogError("No transform assigned to Weapon: " + name);
        }
    }

    void Awake() {
        audioManager = AudioManager.Instance;
    }

    void Start() {
        // FireWeapon restarts this timer, so it must not be called before Start has run.
        attackDelayTimer = new Timer(refireDelay);
        attackDelayTimer.OnTimerDone += OnRefireTimer;

        // Tried again here in case AudioManager.Instance was not yet available during Awake.
        if (audioManager == null) {
            audioManager = AudioManager.Instance;
        }
    }

    void Update() {
        if (animObject != null) {
            // The spin decays by 5% per frame, for example 10 to 9.5 to 9.025 degrees.
            if (animRotate.magnitude > 0) {
                animObject.Rotate(animRotate);
                animRotate *= 0.95f;
            }
        }
    }

    void OnRefireTimer() {
        canAttack = true;
    }

    public virtual void Disable() {
        if (weaponObject != null) {
            weaponObject.gameObject.SetActiveRecursively(false);
        }
        if (weaponObjectLeft != null) {
            weaponObjectLeft.gameObject.SetActiveRecursively(false);
        }
        // A sound is stopped and its object destroyed only while it is still playing.
        if (sfxFireHandle != null) {
            if (sfxFireHandle.isPlaying) {
                sfxFireHandle.Stop();
                Destroy(sfxFireHandle.gameObject);
            }
        }
        if (sfxIdleHandle != null) {
            if (sfxIdleHandle.isPlaying) {
                sfxIdleHandle.Stop();
                Destroy(sfxIdleHandle.gameObject);
            }
        }
    }

    public virtual void Enable() {
        if (weaponObject != null) {
            weaponObject.gameObject.SetActiveRecursively(true);
        }
        if (weaponObjectLeft != null) {
            weaponObjectLeft.gameObject.SetActiveRecursively(true);
        }
        // Enabling always starts with the fx object hidden, then starts the idle sound if one is
        // set.
        SetFxEnabled(false);
        if (sfxIdle != null) {
            sfxIdleHandle = audioManager.PlaySnd(sfxIdle, true);
        }
    }

    void OnFxDisabled() {
        SetFxEnabled(false);
    }

    void SetFxEnabled(bool enabled) {
        if (fxObject != null) {
            fxObject.gameObject.SetActiveRecursively(enabled);
        }
    }

    public virtual void FireWeapon(Vector3 targetPosition) {

        animRotate = animObjectRotate;

        canAttack = false;
        attackDelayTimer.Start();

        SetFxEnabled(true);
        // The fx timer is created on the first shot with OnFxDisabled as its callback and
        // restarted on later shots.
        if (fxTimer == null) {
            fxTimer = new Timer(fxDuration, OnFxDisabled, true);
        } else {
            fxTimer.Start();
        }
        
        if(OnWeaponFired != null)
            OnWeaponFired(this);
        // A random clip is chosen; its handle is kept only if the clip lasts 1.5 s or more, so
        // Disable can stop long sounds while short ones simply finish.
        if (sfxFire.Length > 0) {
            sfxFireHandle = audioManager.PlaySnd(sfxFire[Random.Range(0, sfxFire.Length)]);
            if (sfxFireHandle.clip.length < 1.5f) {
                sfxFireHandle = null;
            }
        }
    }
}
