/*
 * Carries one blow in an OnHit message: the ray it came along, the hit point, and its damage and
 * force.
 */
using UnityEngine;

public class RayAndHit {
	public Ray ray;
	public RaycastHit hit;
	public float damage;
	public float force;

	public RayAndHit(Ray ray, RaycastHit hit, float damage, float force) {
		this.ray = ray;
		this.hit = hit;
		this.damage = damage;
		this.force = force;
	}
}
