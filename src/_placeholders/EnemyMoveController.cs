// PLACEHOLDER (delete when the real classes are written)
using UnityEngine;
public class EnemyMoveController : MonoBehaviour {
	public float currentSpeed, moveSpeed;
	public bool grounded, strafeEnabled;
	public Vector3 movementDirection;
	public Transform target;
}
public class PathfinderMoveController : EnemyMoveController {}
public class SimpleMoveController : EnemyMoveController {}
public class PatrolMoveController : EnemyMoveController {}
