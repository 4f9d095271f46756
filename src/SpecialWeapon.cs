/*
 * A special weapon that runs the base fire effects and then drives a melee hitbox, doubling the
 * hitbox damage while the scene is in rage mode.
 */
using UnityEngine;

public class SpecialWeapon : Weapon {
    
    [SerializeField]
    MeleeHitbox hitbox;

	public override Weapon.WeaponType GetWeaponType() {
		return Weapon.WeaponType.Special;
	}

    public override void Initialize(WeaponManager _manager) {
        base.Initialize(_manager);
    }

    public override void FireWeapon(Vector3 targetPosition) {
        base.FireWeapon(targetPosition);
		
		// Only an object named chainsaw calls GameManager.retriveDevilMax, and only while an
		// object named "_devil max(Clone)" exists.
		if(GameObject.Find("_devil max(Clone)") != null && transform.name == "chainsaw"){
			GameManager.Instance.retriveDevilMax(GetComponent<SpecialWeapon>());		
		}
		
		
        if (hitbox != null) {
            if (SceneManager.Instance.inRageMode) {
                // For example, damage 5 becomes 10 in rage mode.
                hitbox.damage = damage * 2f;
            } else {
                hitbox.damage = damage;
            }
            hitbox.force = force;
            hitbox.OnAttack();
        }
    }
}
