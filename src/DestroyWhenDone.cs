/*
 * Destroys the object once its animation has stopped playing. If fadeTime is positive, it first
 * fades all child renderers to transparent with iTween and destroys the object when the fade
 * completes.
 */
using UnityEngine;

public class DestroyWhenDone : MonoBehaviour {
	public float fadeTime;
	private bool doFinish;

	// Use this for initialization
	void Start () {
		animation.wrapMode = WrapMode.Once;
	}
	
	// Update is called once per frame
	void Update () {
		// doFinish is set once the clip time is non-negative; destruction also waits until the
		// animation is no longer playing.
		if (animation[animation.clip.name].time >= 0){
			doFinish = true;			
		}
		if (doFinish && !animation.isPlaying){
			if (fadeTime > 0){
				// Switching to a transparent shader with full alpha lets iTween.FadeTo animate the
				// alpha down to zero.
				Shader diffuseShader = Shader.Find("Transparent/Diffuse");
				Renderer[] rendererList = GetComponentsInChildren<Renderer>();
				foreach (Renderer r in rendererList){
					r.material.shader = diffuseShader;
					r.material.color = new Color(0.5f,0.5f,0.5f,1);
				}
				
				iTween.FadeTo(gameObject,iTween.Hash("time",fadeTime,"alpha",0,
											"onComplete","DestroyIt",
											"onCompleteTarget",gameObject
											));
				// Disabling stops Update from starting another fade; iTween calls DestroyIt on
				// completion.
				enabled = false;
			}else{
				DestroyIt();
			}
		}
	}
	private void DestroyIt(){
		Destroy(gameObject);
	}
}
