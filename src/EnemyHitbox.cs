/*
 * Remembers the Player-tagged root inside its trigger. When OnAttack runs, directly or through an
 * OnTriggered message, it sends that root OnHit with this hitbox's damage and zero force. Only one
 * root is held, and leaving the trigger clears it.
 */
using UnityEngine;

public class EnemyHitbox : MonoBehaviour {
	public float damage = 1.0f;
	private Transform player;

	void OnTriggerEnter(Collider other) {
		if (other.transform.root.tag == "Player")
			player = other.transform.root;
	}

	void OnTriggerExit(Collider other) {
		if (other.transform.root == player)
			player = null;
	}

	void OnTriggered() {
		OnAttack();
	}

	public void OnAttack() {
		if (player != null) {
			Ray ray = new Ray(transform.position, player.position - transform.position);
			RaycastHit hit = new RaycastHit();
			hit.point = player.position;
			player.SendMessage("OnHit", new RayAndHit(ray, hit, damage, 0), SendMessageOptions.DontRequireReceiver);
		}
	}
}
