// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class PopupPanel : MonoBehaviour {
	public enum PRESSED { LEFT, RIGHT }
	public delegate void ButtonPressedHandler(PopupPanel.PRESSED value);
	public event ButtonPressedHandler OnButtonPressed;
	public static PopupPanel Instance { get { return null; } }
	public void Close() {}
	public void DoPopup(PopupData.PopupForm form) {}
}
public class PopupData {
	public enum PopupForm { ZONE_LOCKED, INSUFFICENT_BONES }
}
