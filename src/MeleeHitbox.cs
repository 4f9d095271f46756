/*
 * Tracks the roots of Enemy-tagged objects whose colliders are inside its trigger. On OnAttack it
 * sends each distinct root one OnHit with the damage and force set on it just before, as
 * MeleeWeapon does.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeleeHitbox : MonoBehaviour
{
	public float damage;
	public float force;

	// Roots of the enemies inside, once per collider inside.
	private List<Transform> targets = new List<Transform>();

	void OnTriggerEnter(Collider other)
	{
		if (other.transform.root.tag == "Enemy")
			targets.Add(other.transform.root);
	}

	void OnTriggerExit(Collider other)
	{
		// Remove drops one entry, so an enemy with two colliders inside stays listed until both
		// have left.
		targets.Remove(other.transform.root);
	}

	public void OnAttack()
	{
		List<Transform> hit = new List<Transform>();
		foreach (Transform target in targets)
		{
			// An enemy listed more than once is hit only once per attack, and null entries are
			// skipped.
			if (target == null || hit.Contains(target))
				continue;
			hit.Add(target);
			Ray ray = new Ray(transform.position, target.position - transform.position);
			RaycastHit rayHit = new RaycastHit();
			rayHit.point = target.position;
			target.SendMessage("OnHit", new RayAndHit(ray, rayHit, damage, force), SendMessageOptions.DontRequireReceiver);
		}
	}
}
