// PLACEHOLDER (delete when the real class is written)
public class Timer {
	public delegate void TimerDoneHandler();
	public event TimerDoneHandler OnTimerDone;
	public Timer(float time) {}
	public Timer(float time, TimerDoneHandler handler, bool start) {}
	public bool Running { get { return false; } }
	public float TimeLeft { get { return 0; } }
	public void Destroy() {}
	public void Start() {}
	public void Start(float time) {}
	public void Stop() {}
}
