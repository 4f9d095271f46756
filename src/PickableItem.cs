using UnityEngine;

/// <summary>
/// A pickup that spins, moves toward the player, and expires after lifetime. On contact it sends
/// onCollectedMethod with msgParameter to the collector's root. Subclasses set parentObject, the
/// object that is destroyed.
/// </summary>
public class PickableItem : MonoBehaviour {

	public string pickedByTag = "Player"; // Tag of the object who can pick this
	public float rotationPerSecond = 90f; // rotation speed
	public float floatingSpeed = 2.0f; // float speed, sinusoidal
	public float floatingDistance = 0f; // float distance !! <= 0 to desactivate
	public float collectDistance = 10.0f; // distance for the body of the hero to be attracted
	public float collectVelocity = 2.0f; // speed of attraction
	public float lifetime = 30.0f; // max lifetime of the orb, <= 0 to desactivate
	public GameObject pickupParticles = null; // particles instantiated when picked by the hero
	public GameObject expireParticles = null; // particles instantiated when timeout
	public bool emitParticle = true;
	public AudioClip[] pickupSound = null; // sound played when object is picked up
	public string onCollectedMethod = string.Empty; // method called for the hero when picked
	protected GameObject parentObject = null; // root object (activated, desactivated when the object is instantiated and destroyed)
	protected object msgParameter = 1; // optional additional message to be passed with onCollectedMethod
	private Renderer rn = null; // renderer used for some movements
	protected GameObject playerObject = null;
	private Transform myTransform = null; // our transform
	private Transform player = null;
	private bool collected = false;

	protected void Awake() {
		myTransform = this.transform;
		// An object tagged "Player" must exist at Awake, whatever pickedByTag says.
		player = GameObject.FindWithTag("Player").transform;
		rn = this.renderer;
		
		/*
		 * The hierarchy system can give us a way to move the orb in total freedom
		 * In this case, the orb should be composed of a main object containing at least 1 renderer, with colliders
		 * Then from the main orb, we would add the child objects composing the orb
		*/
		if (rn == null) {
			// With no renderer on the root, the child renderer with the tallest bounds is used for
			// the float height.
			int childCount = myTransform.GetChildCount();
			Transform biggest = null;
			for (int c = 0 ; c < childCount ; ++c){
				biggest = myTransform.GetChild(c);
				if (biggest.renderer != null){
					break;
				}
			}
			if (biggest == null || biggest.renderer == null){
				Debug.LogError("The object has no renderer!");
			}
			// Children without a renderer are skipped when comparing vertical extents.
			for ( int c = 0 ; c < childCount ; ++c){
				if (myTransform.GetChild(c).renderer == null){
					continue;
				}
				if (myTransform.GetChild(c).renderer.bounds.extents.y > biggest.renderer.bounds.extents.y){
					biggest = myTransform.GetChild(c);
				}
			}
			rn = biggest.renderer;
		}
	}
	
	protected virtual void Update () {
		// expires is read before the countdown, so a lifetime of 0 or less never expires. A
		// lifetime of 0.01 with a frame of 0.02 clamps to 0 and is destroyed that frame.
		bool expires = lifetime > 0f;
		lifetime = Mathf.Max(0f,  lifetime - Time.deltaTime );
		// Destroy the orb if the lifetime expired
		if (expires && lifetime == 0f) {
			if (expireParticles != null && emitParticle)
				Instantiate (expireParticles, myTransform.position, Quaternion.identity);
			Destroy (parentObject);
		} else {
			
			// Make an attraction to the player if inside the radius
			rigidbody.drag = Mathf.Max(rigidbody.drag - 1f, 1f);
			
			myTransform.Rotate (new Vector3(rotationPerSecond, rotationPerSecond, rotationPerSecond) * Time.deltaTime);
			
			// if inside the collectDistance, attraction
			Vector3 distanceToPlayer = player.transform.position - myTransform.position;
			if (distanceToPlayer.magnitude < collectDistance){
				// Pull speed rises as the player gets closer. With collectDistance 10 and
				// collectVelocity 2, a gap of 4 gives (10-4)*2 = 12.
				float speed = (collectDistance - Mathf.Abs(distanceToPlayer.magnitude)) * collectVelocity;
				distanceToPlayer.Normalize();
				distanceToPlayer *= speed;
				myTransform.Translate (distanceToPlayer.normalized * speed * Time.deltaTime, Space.World);
			}
			
			// Y is set outright, ranging from extents.y to extents.y + floatingDistance, which
			// replaces any vertical movement from the pull.
			if (floatingDistance > 0f) {
				// Get the extents of the object to scale floating Distance depending on the object size
				Vector3 extBounds = rn.bounds.extents;
				// Sin is using time to make a smooth sinusoidal movement from floatingDistance to -floatingDistance
				myTransform.position = new Vector3(myTransform.position.x,
				                                   extBounds.y + Mathf.Abs(floatingDistance * Mathf.Sin(Time.time * floatingSpeed)),
				                                   this.transform.position.z);
			}
		}
	}
	
	protected virtual void OnTriggerEnter(Collider other) {
		// If the orb hit the hero, send the method stated by onCollectedMethod, instantiate a particle and destroy this object
		// Important: the hero must have a radius scaled > 0 to hit the orb
		if (other.transform.root.tag == pickedByTag) {
			// collected stops a second trigger from sending the message again before Destroy takes
			// effect.
			if (!collected){
				playerObject = other.transform.root.gameObject;
				if (playerObject != null){
					if (pickupParticles != null && emitParticle)
						Instantiate(pickupParticles, myTransform.position, Quaternion.identity);
					if (pickupSound.Length > 0) {
						AudioManager.Instance.PlaySnd(pickupSound[Random.Range(0, pickupSound.Length)]);
					}
					// A null payload is replaced by 1.
					if (msgParameter == null) {
						msgParameter = 1;
					}
					// DontRequireReceiver means no error if the player has no such method.
					playerObject.SendMessage(onCollectedMethod, msgParameter, SendMessageOptions.DontRequireReceiver);
					
					collected = true;
					Destroy (parentObject);
				}
			} else {
				// 防叠帧， 防止下次进入的时候还没删除掉
				Destroy (parentObject);
			}

		}
	}
}
