// Stand-in for the EZ GUI plug-in (Above and Beyond Software): only the members the game's scripts call,
// written from those callers. Controls are components; Tap() is the stand-in's way of tapping one.
using UnityEngine;

public delegate void EZValueChangedDelegate(IUIObject obj);

public interface IUIObject {
	GameObject gameObject { get; }
}

public class UIManager : MonoBehaviour {
	public bool blockInput;

	// The scene's UIManager; if there is none, one is made, as EZ GUI does.
	public static UIManager instance {
		get {
			UIManager manager = (UIManager)FindObjectOfType(typeof(UIManager));
			if (manager == null)
				manager = new GameObject("UIManager").AddComponent<UIManager>();
			return manager;
		}
	}
}

public class AutoSpriteControlBase : MonoBehaviour, IUIObject {
	public bool controlIsEnabled = true;
	EZValueChangedDelegate changeDelegate;

	public void SetValueChangedDelegate(EZValueChangedDelegate del) {
		changeDelegate = del;
	}

	// A tap on the control: ignored while input is blocked or the control is disabled or inactive.
	public void Tap() {
		if (UIManager.instance.blockInput || !controlIsEnabled || !gameObject.active)
			return;
		OnTap();
		if (changeDelegate != null)
			changeDelegate(this);
	}

	protected virtual void OnTap() {}
}

public class UIButton : AutoSpriteControlBase {
	public string Text { get; set; }
}

public class UIRadioBtn : AutoSpriteControlBase {
	public string text;
	public bool Value { get; set; }
}

public class UIProgressBar : AutoSpriteControlBase {
	public float Value { get; set; }
}

public class UIStateToggleBtn : AutoSpriteControlBase {
	public int stateCount = 2;
	bool animating;

	public int StateNum { get; private set; }

	public void SetToggleState(int s) {
		StateNum = s;
	}

	protected override void OnTap() {
		StateNum = (StateNum + 1) % stateCount;
	}

	public void PlayAnim(int index) {
		animating = true;
	}

	public void StopAnim() {
		animating = false;
	}

	public bool IsAnimating() {
		return animating;
	}
}

public class SpriteText : MonoBehaviour {
	public string Text { get; set; }
}

public class PackedSprite : MonoBehaviour {
	public string AnimName { get; private set; }

	public void PlayAnim(string name) {
		AnimName = name;
	}
}

public class SuperSprite : MonoBehaviour {
	public string AnimName { get; private set; }

	public void PlayAnim(string name) {
		AnimName = name;
	}
}
