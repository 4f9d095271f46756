/*
 * Owns the player's weapons and tracks which one is active. Awake groups them by type, numbers
 * them by array position, and records per type the index of the weapon whose name matches
 * GameManager's chosen melee, ranged or special name. It then initializes each weapon and lets
 * GameManager restore its state; OnDisable hands each weapon back to GameManager unless doNotStore
 * is set. Every switch goes through EnableWeapon, which disables all weapons, enables one and
 * notifies SceneManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponManager : MonoBehaviour {

    private static WeaponManager _instance = null;

	[SerializeField]
    Weapon[] weapons;
	[SerializeField]
    public Weapon activeWeapon;

    Dictionary<Weapon.WeaponType, ArrayList> weaponsByType = null;
    /// <summary>
    /// Maps each type to the index in weapons of its selected weapon; a type with no matching
    /// weapon has no entry.
    /// </summary>
    Dictionary<Weapon.WeaponType, int> activeWeaponIndexByType = null;

    [HideInInspector]
    public bool doNotStore = false;

    public static WeaponManager Instance {
        get {
            if (_instance == null) {
                // Cached after the first successful lookup; while none exists, each access
                // searches the scene again.
                _instance = (WeaponManager)FindObjectOfType(typeof(WeaponManager));
            }
            return _instance;
        }
    }

    void OnDisable() {
        if (!doNotStore) {
            if (GameManager.Instance != null) {
                foreach (Weapon weapon in weapons) {
                    if (weapon != null) {
                        GameManager.Instance.StoreWeapon(weapon);
                    }
                }
            }
        }
    }

    public Weapon ActiveWeapon {
        get { return activeWeapon; }
    }

    void Awake() {
        activeWeaponIndexByType = new Dictionary<Weapon.WeaponType, int>();
        weaponsByType = new Dictionary<Weapon.WeaponType, ArrayList>();
        int i = 0;
        // Every entry must be non-null and GameManager.Instance must exist, since both are
        // dereferenced without checks.
        foreach (Weapon weapon in weapons) {

            if (!weaponsByType.ContainsKey(weapon.GetWeaponType())) {
                weaponsByType[weapon.GetWeaponType()] = new ArrayList();
            }

            weaponsByType[weapon.GetWeaponType()].Add(weapon);
            // Index equals the weapon's position in weapons, which the next and previous cycling
            // methods rely on.
            weapon.Index = i;
            if (weapon.name == GameManager.Instance.meleeName || weapon.name == GameManager.Instance.rangedName || weapon.name == GameManager.Instance.specialName) {
                // If several weapons of one type match chosen names, the last one wins.
                activeWeaponIndexByType[weapon.GetWeaponType()] = i;
            }

            ++i;
            weapon.Initialize(this);
            GameManager.Instance.RetrieveWeapon(weapon);
        }
        // Unless an active weapon was assigned in the Inspector, every weapon starts disabled.
        if (activeWeapon == null) {
            DisableAllWeapons();
        }
    }

    void DisableAllWeapons() {
        foreach (Weapon weapon in weapons) {
            weapon.Disable();
        }
        // With activeWeapon null, next and previous cycling do nothing, and FireWeapon needs an
        // active weapon set first.
        activeWeapon = null;
    }

    public void ActivateWeapon(string name) {
        // A matching name also becomes the selected weapon for its type; an unknown name disables
        // all weapons.
        for (int i = 0; i < weapons.Length; ++i) {
            if (weapons[i].name == name) {
                activeWeaponIndexByType[weapons[i].GetWeaponType()] = i;
                EnableWeapon(weapons[i]);
                return;
            }
        }
        DisableAllWeapons();
    }

    public void ActivateNextWeapon() {
        if (activeWeapon != null) {
            int newIndex = activeWeapon.Index;
            ++newIndex;
            if (newIndex >= weapons.Length) {
                newIndex = 0;
            }
            // Steps forward with wraparound to the next weapon of the same type: with [melee A,
            // ranged B, melee C] and A active, it skips B and picks C, and with no other match it
            // comes back to the active weapon.
            while (weapons[newIndex].GetWeaponType() != GetCurrentWeaponType() && newIndex != activeWeapon.Index) {
                ++newIndex;
                if (newIndex >= weapons.Length) {
                    newIndex = 0;
                }
            }
            EnableWeapon(weapons[newIndex]);
        }
    }

    public void ActivatePrevWeapon() {
        if (activeWeapon != null) {
            int newIndex = activeWeapon.Index;
            --newIndex;
            if (newIndex < 0) {
                newIndex = weapons.Length - 1;
            }
            // Same search backwards; from index 0 it wraps to the last element.
            while (weapons[newIndex].GetWeaponType() != GetCurrentWeaponType() && newIndex != activeWeapon.Index) {
                --newIndex;
                if (newIndex < 0) {
                    newIndex = weapons.Length - 1;
                }
            }
            EnableWeapon(weapons[newIndex]);
        }
    }

    Weapon.WeaponType GetCurrentWeaponType() {
        return activeWeapon.GetWeaponType();
    }

    public void OnWeaponModeChanged(Weapon.WeaponType newMode) {
        DisableAllWeapons();
        // Reading the dictionary throws KeyNotFoundException if no weapon of that type was
        // selected; any other mode leaves all weapons disabled.
        if (newMode == Weapon.WeaponType.Ranged) {
            int index = activeWeaponIndexByType[Weapon.WeaponType.Ranged];
            EnableWeapon(weapons[index]);
        } else if (newMode == Weapon.WeaponType.Melee) {
            int index = activeWeaponIndexByType[Weapon.WeaponType.Melee];
            EnableWeapon(weapons[index]);
        } else if (newMode == Weapon.WeaponType.Special) {
            int index = activeWeaponIndexByType[Weapon.WeaponType.Special];
            EnableWeapon(weapons[index]);
        }
    }

    void EnableWeapon(Weapon weapon) {
        // Disabling everything first keeps at most one weapon enabled.
        DisableAllWeapons();
        weapon.Enable();
        activeWeapon = weapon;
        if (SceneManager.Instance != null) {
            SceneManager.Instance.OnWeaponChanged();
        }
    }

    public bool FireWeapon(Vector3 targetPosition) {
        // A ranged weapon with less than one unit of ammo refuses to fire; true means the shot was
        // started, though RangedWeapon fires it a few frames later.
        if (activeWeapon.CanAttack) {
            if (activeWeapon.GetWeaponType() == Weapon.WeaponType.Ranged) {
                if (activeWeapon.contents < 1f) {
                    return false;
                }
            }
            SceneManager.Instance.OnWeaponChanged();
            activeWeapon.FireWeapon(targetPosition);
            return true;
        } else {
            return false;
        }
    }
}
