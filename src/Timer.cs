/*
 * Counts down timers that each add themselves to the one TimerUpdater when built. Its Update
 * passes every timer the frame's Time.deltaTime via Tick, and a timer that reaches zero stops and
 * raises OnTimerDone. Timers stay listed until Destroy removes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Timer {
	public delegate void TimerDoneHandler();
	public event TimerDoneHandler OnTimerDone;

	private float time;
	private float timeLeft;
	private bool running;

	public Timer(float time) : this(time, null, false) {
	}

	public Timer(float time, TimerDoneHandler handler, bool start) {
		this.time = time;
		OnTimerDone += handler;
		TimerUpdater.Instance.timers.Add(this);
		if (start) {
			Start();
		}
	}

	public bool Running {
		get { return running; }
	}

	public float TimeLeft {
		get { return timeLeft; }
	}

	public void Start() {
		Start(time);
	}

	public void Start(float time) {
		this.time = time;
		timeLeft = time;
		running = true;
	}

	public void Stop() {
		running = false;
	}

	public void Destroy() {
		running = false;
		TimerUpdater.Instance.timers.Remove(this);
	}

	public void Tick(float deltaTime) {
		if (!running) return;
		// Clamping makes the zero test exact: 0.1 s left and a 0.25 s frame give 0, not -0.15.
		timeLeft = Mathf.Max(0f, timeLeft - deltaTime);
		if (timeLeft == 0f) {
			running = false;
			if (OnTimerDone != null) {
				OnTimerDone();
			}
		}
	}
}

// Ticks every Timer once a frame; made on first use and kept across levels.
public class TimerUpdater : MonoBehaviour {
	private static TimerUpdater instance;
	public List<Timer> timers = new List<Timer>();

	public static TimerUpdater Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("_Timers");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<TimerUpdater>();
			}
			return instance;
		}
	}

	void Update() {
		// Iterating a copy lets a done-handler create or destroy timers mid-loop without
		// invalidating the enumerator of the live list.
		foreach (Timer timer in timers.ToArray()) {
			timer.Tick(Time.deltaTime);
		}
	}
}
