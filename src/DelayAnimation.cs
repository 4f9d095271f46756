/*
 * Replays the object's default clip once at a time, at a random speed, with a random wait between
 * plays that a Timer repeats.
 */
using UnityEngine;

public class DelayAnimation : MonoBehaviour {
	private float animLength;
	private Timer delayTimer;
	// Use this for initialization
	void Start () {
		animation.Stop();
		animation[animation.clip.name].wrapMode = WrapMode.Once;
		animLength = animation[animation.clip.name].length;
		// Integer Random.Range(0,3) gives 0, 1 or 2, so a 2-second clip waits 2 to 4 seconds.
		delayTimer = new Timer(animLength + Random.Range(0,3),PlayAnimation,true);
	}
	
	void PlayAnimation () {
		animation[animation.clip.name].speed = Random.Range(0.25f,2);
		animation.Play();
		// Restarting the same timer keeps the cycle going.
		delayTimer.Start(animLength + Random.Range(0,3));
	}
}
