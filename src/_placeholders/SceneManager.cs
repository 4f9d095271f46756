// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class SceneManager : MonoBehaviour {
	public static SceneManager Instance { get { return null; } }
	public bool blockInput, inChargedAttack, inRageMode, keepCameraActive;
	public Joystick joystickAim, joystickMove;
	public void OnWeaponChanged() {}
	public void PlayGameplayMusic() {}
	public void Resurrect() {}
}
