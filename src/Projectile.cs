/*
 * Flies along its forward axis at speed, set once on its Rigidbody at Start. It destroys itself
 * after lifetime seconds or at its first contact with a non-trigger collider outside its owner's
 * hierarchy. On that contact it either spawns the explosion and hands damage and owner to its
 * DamageRadius, or sends OnHit to the hit root, counting a player's hit on an Enemy in shotsHit.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
	public float damage;
	public float force;
	public float speed = 40f;
	public float lifetime = 2f;
	public GameObject explosion;

	private GameObject owner;

	public GameObject Owner
	{
		set { owner = value; }
	}

	void Start()
	{
		if (rigidbody != null)
			rigidbody.velocity = transform.forward * speed;
	}

	void Update()
	{
		lifetime -= Time.deltaTime;
		// With the defaults of 40 and 2 s, a projectile travels about 80 units before it expires.
		if (lifetime <= 0f)
			Destroy(gameObject);
	}

	void OnTriggerEnter(Collider other)
	{
		Transform target = other.transform.root;
		// Other triggers, such as melee hitboxes and pickups, are passed through. With no owner
		// set, nothing is skipped as the shooter.
		if (other.isTrigger || (owner != null && target == owner.transform.root))
			return;

		if (explosion != null)
		{
			GameObject clone = Instantiate(explosion, transform.position, transform.rotation) as GameObject;
			// The explosion must carry a DamageRadius, since the result is used without a check.
			DamageRadius damageRadius = clone.GetComponent<DamageRadius>();
			damageRadius.Owner = owner;
			damageRadius.damage = damage;
		}
		else
		{
			if (owner != null && owner.transform.root.tag == "Player" && target.tag == "Enemy")
				GameManager.Instance.shotsHit++;
			Ray ray = new Ray(transform.position, transform.forward);
			RaycastHit hit = new RaycastHit();
			hit.point = transform.position;
			target.SendMessage("OnHit", new RayAndHit(ray, hit, damage, force), SendMessageOptions.DontRequireReceiver);
		}
		Destroy(gameObject);
	}
}
