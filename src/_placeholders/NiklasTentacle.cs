// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class NiklasTentacle : MonoBehaviour {
	public enum State { IDLE, GROW, SHRINK, ATTACK, ATTACK1, ATTACK2, ATTACK3 }
	public void OnChangeAnim(NiklasTentacle.State s) {}
}
