/*
 * Shows one line of dialog in a text sprite at a world position. Update counts showTime down and
 * then hides it, unless the caller asked it to stay, in which case only Close hides it. Each
 * DoDialog restarts the countdown.
 */
using UnityEngine;

public class DialogBox : MonoBehaviour {
	private static DialogBox _instance;

	public SpriteText text;
	public float showTime = 2.0f;
	[HideInInspector]
	public bool isActive;
	private bool stayOpen;
	private float timeLeft;

	public static DialogBox Instance {
		get {
			if (_instance == null)
				_instance = (DialogBox)FindObjectOfType(typeof(DialogBox));
			return _instance;
		}
	}

	void Update() {
		if (isActive && !stayOpen) {
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0)
				Close();
		}
	}

	public void DoDialog(string dialog, Vector3 position, bool stay) {
		text.Text = dialog;
		text.transform.position = position;
		text.gameObject.SetActiveRecursively(true);
		isActive = true;
		stayOpen = stay;
		timeLeft = showTime;
	}

	public void Close() {
		isActive = false;
		text.gameObject.SetActiveRecursively(false);
	}
}
