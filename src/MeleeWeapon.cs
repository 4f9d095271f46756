/*
 * On firing, copies this weapon's current damage and force onto its hitbox and makes the hitbox
 * strike, so each hit uses the weapon's values at that moment.
 */
using UnityEngine;

public class MeleeWeapon : Weapon {

    [SerializeField]
    MeleeHitbox hitbox;

	public override Weapon.WeaponType GetWeaponType() {
		return Weapon.WeaponType.Melee;
	}

    public override void FireWeapon(Vector3 targetPosition) {
        base.FireWeapon(targetPosition);
        hitbox.damage = damage;
        hitbox.force = force;
        hitbox.OnAttack();
    }
}
