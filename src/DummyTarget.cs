/*
 * Training dummy that sets GameManager.gotTarget when hit, but only while the player's current
 * weapon mode has not yet led to the next unlock: melee before ranged, ranged before special, and
 * special before the gates open.
 */
using UnityEngine;

public class DummyTarget : MonoBehaviour {
	GameObject playerGO;
	PlayerController playerController;

	void Start() {
		playerGO = GameObject.FindWithTag("Player");
		playerController = playerGO.GetComponent<PlayerController>();
	}

	void OnGotHit(RayAndHit rayAndHit) {
		if (playerController.CurrentMode == Weapon.WeaponType.Melee && !GameManager.Instance.gotRanged) {
			GameManager.Instance.gotTarget = true;
		} else if (playerController.CurrentMode == Weapon.WeaponType.Ranged && !GameManager.Instance.gotSpecial) {
			GameManager.Instance.gotTarget = true;
		} else if (playerController.CurrentMode == Weapon.WeaponType.Special && !GameManager.Instance.gatesUnlocked) {
			GameManager.Instance.gotTarget = true;
		}
	}
}
