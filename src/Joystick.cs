/*
 * Turns one touch that begins inside area into axisX and axisY from -1 to 1, following that finger
 * until it ends or is cancelled.
 */
using UnityEngine;

public class Joystick : MonoBehaviour
{
	// Screen area in pixels, origin bottom-left.
	public Rect area = new Rect(0f, 0f, 320f, 320f);
	public float axisX;
	public float axisY;

	private int fingerId = -1;

	void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (fingerId == -1 && touch.phase == TouchPhase.Began && area.Contains(touch.position))
				fingerId = touch.fingerId;

			if (touch.fingerId != fingerId)
				continue;

			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				fingerId = -1;
				axisX = 0f;
				axisY = 0f;
			}
			else
			{
				// With area at 0 and 320 wide, x 240 gives 240 / 320 * 2 - 1 = 0.5; a finger
				// dragged outside the area clamps to ±1.
				axisX = Mathf.Clamp((touch.position.x - area.x) / area.width * 2f - 1f, -1f, 1f);
				axisY = Mathf.Clamp((touch.position.y - area.y) / area.height * 2f - 1f, -1f, 1f);
			}
		}
	}
}
