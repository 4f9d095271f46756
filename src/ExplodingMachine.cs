/*
 * Once explode is set, the next Update spawns the explosion at this object's position and
 * rotation, then destroys the object.
 */
using UnityEngine;

public class ExplodingMachine : MonoBehaviour {
	public bool explode;
	public GameObject explosion;

	void Update() {
		if (explode) {
			Instantiate(explosion, transform.position, transform.rotation);
			Destroy(gameObject);
		}
	}
}
