/*
 * Keeps the parent object deactivated until a Player-tagged collider enters this trigger sphere.
 * To do this it swaps the hierarchy: while disabled, the trigger sits above the target, so the
 * trigger stays active while the target is inactive.
 */
using UnityEngine;

[RequireComponent (typeof (SphereCollider))]
public class DisableOutsideRadius : MonoBehaviour {
	private GameObject target;
	private float activeRadius = 80;
	private SphereCollider sphereCollider;
	[HideInInspector]
	public bool disabled;
	void OnEnable(){
		Awake();
	}
	// Use this for initialization
	void Awake () {
		// A non-null sphereCollider means setup has already run, since OnEnable calls Awake again.
		if (disabled || sphereCollider != null)return;
		if (transform.parent != null){
			target = transform.parent.gameObject;
		}
		sphereCollider = GetComponent<SphereCollider>();
		activeRadius = sphereCollider.radius;
		Disable();
	}
	
  void OnTriggerEnter(Collider other)
  {
		// The parent check makes sure the target currently hangs under this trigger, meaning it is
		// disabled.
		if (!disabled && other.tag == "Player" && target.transform.parent == transform){
			Enable();
		}
  }
  void OnTriggerExit(Collider other)
  {
		if (!disabled && other.tag == "Player"){
			Disable();
		}
  }
	
	private void Disable(){
		// Moves up to the target's former parent, then places the target below it, so deactivating
		// the target leaves this trigger running.
		transform.parent = target.transform.parent;
		target.transform.parent = transform;
		target.SetActiveRecursively(false);
		sphereCollider.radius = activeRadius;
	}
	
	private void Enable(){		
		target.transform.parent = transform.parent;
		target.SetActiveRecursively(true);
		transform.parent = target.transform;
		// A radius of 80 grows to 88 while enabled, so a player near the edge does not toggle the
		// target on and off repeatedly.
		sphereCollider.radius = activeRadius * 1.1f;
	}
}
