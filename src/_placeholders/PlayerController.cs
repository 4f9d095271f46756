// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class PlayerController : MonoBehaviour {
	public delegate void AttackHandler();
	public delegate void RangedHandler(RangedWeapon w);
	public delegate void WeaponHandler(Weapon w);
	public static PlayerController Instance { get { return null; } }
	public Weapon.WeaponType weaponMode;
	public Transform weaponTransformLeft;
	public Weapon.WeaponType CurrentMode { get { return weaponMode; } }
	public bool IsAiming { get; set; }
	public event AttackHandler OnChargedAttack, OnMeleeAttack, OnSpecialAttack;
	public event RangedHandler OnRangedWeaponFired;
	public event WeaponHandler OnWeaponChanged;
	public void StopCharging() {}
}
