/*
 * Holds state shared by enemies: the State enum, the current, next, previous and scheduled states
 * that subclasses drive, points awarded on a kill, and a visible flag kept in step with renderer
 * visibility callbacks.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {
	public enum State { NONE, HIDDEN, ENTER, IDLE, PATROL, ALERT, CHASE, STRAFE, DASH, STOMP, PREPARE, ATTACK, ATTACK2, GETHIT, DEATH, DEAD, INTRO, DEFEATED, RETREAT }

	public State state;
	public State stateNext;
	protected State statePrev;
	protected State stateChange;
	public int points;

	// Internal Vars
	[HideInInspector]
	public bool visible;
	[HideInInspector]
	public float damage;
	[HideInInspector]
	public float speed;
	[HideInInspector]
	public float scale;
	[HideInInspector]
	public bool spawned;

	void OnBecameVisible() {
		visible = true;
	}

	void OnBecameInvisible() {
		visible = false;
	}
}
