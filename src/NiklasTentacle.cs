using UnityEngine;

public class NiklasTentacle : MonoBehaviour {
	public enum State { IDLE, GROW, SHRINK, ATTACK, ATTACK1, ATTACK2, ATTACK3 }

	// One clip per State, in the order above.
	public AnimationClip[] stateAnims;

	public void OnChangeAnim(NiklasTentacle.State s) {
		animation.CrossFade(stateAnims[(int)s].name);
	}
}
