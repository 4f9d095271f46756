using UnityEngine;

public class PopupPanel : MonoBehaviour {

	public enum PRESSED { LEFT, RIGHT }

	public delegate void ButtonPressedHandler(PopupPanel.PRESSED value);
	public event ButtonPressedHandler OnButtonPressed;

	//PopupPanel is a singleton, so this is where we keep the static version of it
	private static PopupPanel _instance = null;

	public SpriteText messageText;
	public UIButton leftButton, rightButton;

	// found while hidden too: the panel registers itself when the scene wakes
	public static PopupPanel Instance {
		get { return _instance; }
	}

	void Awake() {
		_instance = this;
		leftButton.SetValueChangedDelegate(OnLeftButton);
		rightButton.SetValueChangedDelegate(OnRightButton);
		Close();
	}

	public void DoPopup(PopupData.PopupForm form) {
		string[] texts = PopupData.forms[(int)form];
		messageText.Text = texts[0];
		leftButton.Text = texts[1];
		rightButton.Text = texts[2];
		gameObject.SetActiveRecursively(true);
	}

	public void Close() {
		gameObject.SetActiveRecursively(false);
	}

	void OnLeftButton(IUIObject obj) {
		Pressed(PRESSED.LEFT);
	}

	void OnRightButton(IUIObject obj) {
		Pressed(PRESSED.RIGHT);
	}

	// closes first: a handler may open the next popup
	void Pressed(PRESSED value) {
		Close();
		if (OnButtonPressed != null) {
			OnButtonPressed(value);
		}
	}
}
