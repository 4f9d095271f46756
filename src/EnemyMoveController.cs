using UnityEngine;

public class EnemyMoveController : MonoBehaviour {
	public float moveSpeed;
	public float acceleration = 10.0f;
	public bool strafeEnabled;
	public bool grounded = true;
	public Transform target;
	[HideInInspector]
	public float currentSpeed;
	[HideInInspector]
	public Vector3 movementDirection;

	void FixedUpdate() {
		currentSpeed = Mathf.MoveTowards(currentSpeed, moveSpeed, acceleration * Time.deltaTime);
		Vector3 direction = target.position - transform.position;
		if (grounded)
			direction.y = 0;
		transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z));
		if (strafeEnabled)
			direction = Vector3.Cross(Vector3.up, direction);
		movementDirection = direction.normalized * currentSpeed;
		if (rigidbody != null) {
			Vector3 velocity = movementDirection;
			if (grounded)
				velocity.y = rigidbody.velocity.y;
			rigidbody.velocity = velocity;
		} else {
			transform.position += movementDirection * Time.deltaTime;
		}
	}
}
