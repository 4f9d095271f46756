/*
 * Applies a single area hit when the object starts. It plays one random clip from soundEffect, if
 * there is one. It then sends OnHit with a RayAndHit to each object tagged damageTag that lies
 * within range.
 */
using UnityEngine;

public class DamageRadius : MonoBehaviour {
	public GameObject Owner
	{
		get{
			return owner;
		}
		set{
			owner = value;
		}
	}

	public float damage;
	public float force;
	public string damageTag;
	public float range = 1;
	public AudioClip[] soundEffect;
	private GameObject owner;
	// Use this for initialization
	void Start () {
		// The length check stops Random.Range(0,0) from indexing an empty array.
		if (soundEffect.Length > 0){
			AudioManager.Instance.PlaySnd(soundEffect[Random.Range(0,soundEffect.Length)],transform);
		}
		GameObject[] enemy = GameObject.FindGameObjectsWithTag(damageTag);
		Vector3 dir;
		foreach (GameObject theEnemy in enemy){
			dir = theEnemy.transform.position - transform.position;
			if (dir.magnitude <= range){
				// The ray only supplies the origin: its direction is fixed forward, and the hit
				// point is set to the target's position.
				Ray ray = new Ray(transform.position,Vector3.forward);
				RaycastHit hit = new RaycastHit();
				hit.point = theEnemy.transform.position;

				// The shotsHit counter rises only when the owner's root is tagged Player and the
				// target is tagged Enemy.
				if (owner != null && owner.transform.root.tag == "Player" && theEnemy.tag == "Enemy"){
					GameManager.Instance.shotsHit++;
				}
				RayAndHit myHit = new RayAndHit(ray,hit,damage,force);
				theEnemy.SendMessage("OnHit",myHit,SendMessageOptions.DontRequireReceiver);
				// Disabling the component does not end the loop, so every target in range is still
				// hit during this Start call.
				this.enabled = false;
			}
		}
	}
}
