/*
 * A ranged weapon that defers its shot: FireWeapon only records a target and arms a frame
 * countdown, and LateUpdate performs the shot when the countdown reaches one. The shot spends
 * ammo, counts player shots, notifies SceneManager and runs the base fire effects. It then spawns
 * a projectile at the fx transform, aims it at the target and hands it damage, force and an owner.
 */
using UnityEngine;

public class RangedWeapon : Weapon {
    
    [SerializeField]
    RangedWeaponHoldType holdType = RangedWeaponHoldType.None;

    [SerializeField]
    GameObject projectile;

    /// <summary>
    /// Frame countdown: 0 means idle, FireWeapon sets 3, and the shot happens when LateUpdate
    /// brings it down to 1.
    /// </summary>
    int fireProjectile = 0;

    Vector3 targetPosition;

    LayerMask mask;
    
    GameManager gameManager;
    SceneManager sceneManager;

    public RangedWeaponHoldType HoldType {
        get { return holdType; }
    }

	public override Weapon.WeaponType GetWeaponType() {
		return Weapon.WeaponType.Ranged;
	}

    public override void Initialize(WeaponManager _manager) {
        base.Initialize(_manager);
        if (projectile == null) {
            Debug.LogError("No projectile assigned to Weapon");
        }
    }
    
	void Awake () {
        gameManager = GameManager.Instance;
        sceneManager = SceneManager.Instance;
        // Builds a raycast mask of every layer except this object's own, Ignore Raycast,
        // PlayerBarrier and EnemyBarrier.
        mask = 1 << gameObject.layer;
        mask |= 1 << LayerMask.NameToLayer("Ignore Raycast");
        mask |= 1 << LayerMask.NameToLayer("PlayerBarrier");
        mask |= 1 << LayerMask.NameToLayer("EnemyBarrier");
        mask = ~mask;
    }

    public override void FireWeapon(Vector3 position) {
        // Calls made while a shot is pending are ignored, so the first target wins.
        if (fireProjectile == 0) {
            fireProjectile = 3;
            targetPosition = position;
        }
    }

    void LateUpdate() {
        if (fireProjectile > 0) {
            --fireProjectile;
        }
        // The counter goes 3, 2, 1 over successive LateUpdates and the shot fires at 1; the next
        // LateUpdate returns it to 0 so FireWeapon can arm again.
        if (fireProjectile == 1) {
            // Ammo is not spent when it is already zero or when GameManager.disableAmmo is set.
            if (contents > 0 && !gameManager.disableAmmo) {
                --contents;
            }
            if (transform.root.tag == "Player") {
                ++gameManager.shotsFired;
            }
            sceneManager.OnWeaponChanged();
            base.FireWeapon(targetPosition);
            
            if (fxObject != null) {
                Vector3 pos = fxObject.position;
                lookDirection = targetPosition - pos;

                // Vector3.forward serves as the up hint for the projectile's facing.
                Quaternion rotation = Quaternion.LookRotation(lookDirection, Vector3.forward);

                GameObject obj = Instantiate(projectile, pos, rotation) as GameObject;

                Projectile proj = obj.GetComponent<Projectile>();
                proj.damage = damage;
                proj.force = force;

                if (transform.parent != null) {
                    proj.Owner = transform.parent.gameObject;
                } else {
                    proj.Owner = transform.root.gameObject;
                }

                // A projectile without a rigidbody is parented to the fx transform so it follows
                // the weapon.
                if (proj.rigidbody == null) {
                    proj.transform.parent = fxObject;
                }
            } 
        }
    }

    public enum RangedWeaponHoldType {
        None,
        OneHanded,
        TwoHanded, 
    }
}
